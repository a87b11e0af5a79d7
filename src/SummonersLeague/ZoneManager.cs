/*
 * Keeps a set of board zones, each a collider with a child mesh renderer, and shows or hides them
 * by enabling those renderers. Each show or hide rebuilds the list of colliders whose renderers
 * are enabled, and that list drives a cast indicator. While the indicator is shown, a per-frame
 * coroutine raycasts the pointer onto the ground, clamps the hit to the nearest active zone's
 * bounds and pushes it out of a circular middle divider. Zones come in as flag sets, which can be
 * mirrored for the remote player or parsed from names, with friendly and hostile names mapped to
 * east and west.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SummonersLeague.Utils;
using UnityEngine;

namespace SummonersLeague
{
    public class ZoneManager : MonoBehaviour
    {
        /// <summary>
        /// This event is raised with true or false whenever the indicator is shown or hidden,
        /// including the hides and re-shows the positioning routine does on its own.
        /// </summary>
        public static event Action<bool> OnCastIndicatorActiveUpdate;

        /// <summary>
        /// Each zone is a single bit, so zones combine into sets; None is zero and has no renderer.
        /// </summary>
        public enum Zone
        {
            None = 0,
            Mid_NorthWest = 1,
            Mid_SouthWest = 1 << 1,
            Mid_NorthEast = 1 << 2,
            Mid_SouthEast = 1 << 3,
            East_Area = 1 << 4,
            West_Area = 1 << 5,
        }

        [SerializeField, Header("Mid")]
        protected Collider Mid_NorthWest;
        [SerializeField]
        protected Collider Mid_NorthEast;
        [SerializeField]
        protected Collider Mid_SouthWest;
        [SerializeField]
        protected Collider Mid_SouthEast;

        [SerializeField, Header("East")]
        protected Collider East_Area;

        [SerializeField, Header("West")]
        protected Collider West_Area;

        [SerializeField, Header("Other")]
        protected Transform castIndicator;

        /// <summary>
        /// Its bounds test, and its radius scaled by the transform's local Z scale, define the
        /// circle the indicator is pushed out of.
        /// </summary>
        [SerializeField]
        protected CapsuleCollider Middle_Divider;

        /// <summary>
        /// Start fills this with one entry per zone except None; a missing key in ShowZones or
        /// GetBounds throws.
        /// </summary>
        protected Dictionary<Zone, MeshRenderer> zoneRenderers = new Dictionary<Zone, MeshRenderer>();
        /// <summary>
        /// These are the colliders of zones whose renderer is currently enabled;
        /// StoreActiveColliders rebuilds them on every show or hide, and the indicator code reads
        /// them.
        /// </summary>
        protected List<Collider> zoneColliders = new List<Collider>();
        protected List<ZoneBorder> zoneBorders = new List<ZoneBorder>();
        Coroutine castIndicatorRoutine;
        /// <summary>
        /// This is the zone collider the indicator last clamped to, reused while the pointer stays
        /// inside its bounds and cleared on hide.
        /// </summary>
        Collider closestCollider;

        
        void Start()
        {
            AddMeshRendererToCollider(Zone.Mid_NorthWest, Mid_NorthWest);
            AddMeshRendererToCollider(Zone.Mid_SouthWest, Mid_SouthWest);
            AddMeshRendererToCollider(Zone.Mid_NorthEast, Mid_NorthEast);
            AddMeshRendererToCollider(Zone.Mid_SouthEast, Mid_SouthEast);
            AddMeshRendererToCollider(Zone.East_Area, East_Area);
            AddMeshRendererToCollider(Zone.West_Area, West_Area);
            // Borders are collected only here, so borders added as children later are not updated.
            zoneBorders = GetComponentsInChildren<ZoneBorder>().ToList();
            // Hiding everything at Start leaves no active colliders until ShowZones runs.
            HideZones();
            castIndicator.gameObject.SetActive(false);
        }

        public void ShowZones(FlagEnumContainer<Zone> zones, bool remote)
        {
            if (remote)
            {
                // Remote sets are mirrored through ConvertZonesToRemote before renderers are
                // switched; the collider list is then rebuilt from the renderers' new state.
                zones = ConvertZonesToRemote(zones);
            }
            for (int i =0; i < zones.Count;i++)
            {
                // GetEnumAtIndex and the indexer use the same index, pairing each zone with its
                // flag.
                zoneRenderers[zones.GetEnumAtIndex(i)].enabled = zones[i];
            }
            StoreActiveColliders();
            UpdateBorders();
        }

        public void HideZones()
        {
            foreach(KeyValuePair<Zone, MeshRenderer> renderer in zoneRenderers)
            {
                renderer.Value.enabled = false;
            }
            StoreActiveColliders();
            UpdateBorders();
        }

        protected void UpdateBorders()
        {
            foreach (ZoneBorder border in zoneBorders)
            {
                border.UpdateBorderStatus();
            }
        }

        protected void AddMeshRendererToCollider(Zone zone, Collider area)
        {
            MeshRenderer rend = null;
            // The renderer is looked up among the collider object's children; StoreActiveColliders
            // and GetBounds walk back up from it to the collider.
            General.GetComponentInChildren(ref rend, area.gameObject);
            zoneRenderers[zone] = rend;
        }

        protected FlagEnumContainer<Zone> ConvertZonesToRemote(FlagEnumContainer<Zone> zones)
        {
            // Each zone maps to its point reflection across the board: the mid quarters swap both
            // north/south and east/west, and East_Area swaps with West_Area, so a set holding
            // Mid_NorthWest and East_Area becomes Mid_SouthEast and West_Area.
            FlagEnumContainer<Zone> remoteZones = new FlagEnumContainer<Zone>();
            // Each test asks whether that zone is in the set, so every zone of the set is mirrored.
            if (zones == Zone.Mid_NorthWest)
            {
                remoteZones.SetFlag(Zone.Mid_SouthEast);
            }
            if (zones == Zone.Mid_SouthWest)
            {
                remoteZones.SetFlag(Zone.Mid_NorthEast);
            }
            if (zones == Zone.Mid_NorthEast)
            {
                remoteZones.SetFlag(Zone.Mid_SouthWest);
            }
            if (zones == Zone.Mid_SouthEast)
            {
                remoteZones.SetFlag(Zone.Mid_NorthWest);
            }
            if (zones == Zone.East_Area)
            {
                remoteZones.SetFlag(Zone.West_Area);
            }
            if (zones == Zone.West_Area)
            {
                remoteZones.SetFlag(Zone.East_Area);
            }
            return remoteZones;
        }

        protected void StoreActiveColliders()
        {
            zoneColliders.Clear();
            foreach (KeyValuePair<Zone, MeshRenderer> zoneRenderer in zoneRenderers)
            {
                if (zoneRenderer.Value.enabled)
                {
                    // GetComponentInParent also checks the renderer's own object, so a collider
                    // there is found before one on the zone object.
                    Collider zoneCollider = zoneRenderer.Value.GetComponentInParent<Collider>();
                    if (zoneCollider != null)
                        zoneColliders.Add(zoneCollider);
                }
            }
        }

        /// <summary>
        /// Matching ignores case, and any unknown name gives an empty set; "east" and "eastarea"
        /// give the same zone, as do "west" and "westarea".
        /// </summary>
        static public FlagEnumContainer<Zone> StringToZone(string str)
        {
            FlagEnumContainer<Zone> zone = new FlagEnumContainer<Zone>();
            str = str.ToLower();
            switch (str)
            {
                case "all":
                    zone.SetFlags(Zone.Mid_SouthEast, Zone.Mid_SouthWest, Zone.Mid_NorthEast, Zone.Mid_NorthWest, Zone.East_Area, Zone.West_Area);
                    break;
                case "mid":
                    zone.SetFlags(Zone.Mid_NorthEast, Zone.Mid_NorthWest, Zone.Mid_SouthEast, Zone.Mid_SouthWest);
                    break;
                case "easthalf":
                    zone.SetFlags(Zone.East_Area, Zone.Mid_NorthEast, Zone.Mid_SouthEast);
                    break;
                case "westhalf":
                    zone.SetFlags(Zone.West_Area, Zone.Mid_NorthWest, Zone.Mid_SouthWest);
                    break;
                case "midsouth":
                    zone.SetFlags(Zone.Mid_SouthWest, Zone.Mid_SouthEast);
                    break;
                case "midnorth":
                    zone.SetFlags(Zone.Mid_NorthWest, Zone.Mid_NorthEast);
                    break;
                case "mideast":
                    zone.SetFlags(Zone.Mid_NorthEast, Zone.Mid_SouthEast);
                    break;
                case "midwest":
                    zone.SetFlags(Zone.Mid_NorthWest, Zone.Mid_SouthWest);
                    break;
                case "east":
                    zone.SetFlag(Zone.East_Area);
                    break;
                case "west":
                    zone.SetFlag(Zone.West_Area);
                    break;
                case "midsoutheast":
                    zone.SetFlag(Zone.Mid_SouthEast);
                    break;
                case "midsouthwest":
                    zone.SetFlag(Zone.Mid_SouthWest);
                    break;
                case "midnortheast":
                    zone.SetFlag(Zone.Mid_NorthEast);
                    break;
                case "midnorthwest":
                    zone.SetFlag(Zone.Mid_NorthWest);
                    break;
                case "eastarea":
                    zone.SetFlag(Zone.East_Area);
                    break;
                case "westarea":
                    zone.SetFlag(Zone.West_Area);
                    break;
                default: break;
            }

            return zone;
        }

        /// <summary>
        /// Friendly names map to east and hostile names to west; names not listed, including ones
        /// already absolute, are returned unchanged in their original case.
        /// </summary>
        static public string RelativeToAbsoluteString(string relativeString)
        {
            string absoluteString = string.Empty;
            switch(relativeString.ToLower())
            {
                case "friendlyhalf":
                    absoluteString = "easthalf";
                    break;
                case "hostilehalf":
                    absoluteString = "westhalf";
                    break;
                case "friendlymid":
                    absoluteString = "mideast";
                    break;
                case "hostilemid":
                    absoluteString = "midwest";
                    break;
                case "friendlyside":
                    absoluteString = "east";
                    break;
                case "hostileside":
                    absoluteString = "west";
                    break;
                case "friendlysouthmid":
                    absoluteString = "midsoutheast";
                    break;
                case "hostilesouthmid":
                    absoluteString = "midsouthwest";
                    break;
                case "friendlynorthmid":
                    absoluteString = "midnortheast";
                    break;
                case "hostilenorthmid":
                    absoluteString = "midnorthwest";
                    break;
                case "friendlycircle":
                    absoluteString = "eastcircle";
                    break;
                case "friendlyarea":
                    absoluteString = "eastarea";
                    break;
                case "hostilecircle":
                    absoluteString = "westcircle";
                    break;
                case "hostilearea":
                    absoluteString = "westarea";
                    break;
                default:
                    absoluteString = relativeString;
                    break;
            }
            return absoluteString;
        }

        #region CastingIndicator
        public void ShowCastIndicator()
        {
            // Stopping any running routine first keeps at most one positioning coroutine alive.
            if(castIndicatorRoutine != null)
            {
                StopCoroutine(castIndicatorRoutine);
                castIndicatorRoutine = null;
            }
            // The indicator is shown and the event raised before the routine's first frame, so
            // listeners hear true even if the first raycast misses and hides it again.
            castIndicator.gameObject.SetActive(true);
            if(OnCastIndicatorActiveUpdate != null)
            {
                OnCastIndicatorActiveUpdate(true);
            }
            castIndicatorRoutine = StartCoroutine(MoveIndicatorRoutine());
        }

        public void HideCastIndicator()
        {
            if (castIndicatorRoutine != null)
            {
                StopCoroutine(castIndicatorRoutine);
                castIndicatorRoutine = null;
            }
            castIndicator.gameObject.SetActive(false);
            if (OnCastIndicatorActiveUpdate != null)
            {
                OnCastIndicatorActiveUpdate(false);
            }
            // Clearing the cache makes the next show pick its collider fresh.
            closestCollider = null;
        }

        IEnumerator MoveIndicatorRoutine()
        {
            // This loops until stopped; each frame after rendering it reads the first touch, or
            // else the mouse, raycasts into the Ground layer, and either hides the indicator on a
            // miss or places it.
            string[] layerMask = { "Ground" };
            Vector3 point = Vector3.zero;
            while (true)
            {
                yield return new WaitForEndOfFrame();
                if (zoneColliders.Count == 0)
                    yield return null;
                // While PointerAboveChecker reports true, the indicator is hidden and placement is
                // skipped; it reappears on the next ground hit.
                if (PointerAboveChecker.PointerAbove)
                {
                    if (castIndicator.gameObject.activeSelf)
                    {
                        castIndicator.gameObject.SetActive(false);
                        if (OnCastIndicatorActiveUpdate != null)
                        {
                            OnCastIndicatorActiveUpdate(false);
                        }
                    }
                    continue;
                }
                point = Vector3.zero;
                if (Input.touchCount > 0)
                {
                    point = Input.GetTouch(0).position;
                }
                else
                {
                    point = Input.mousePosition;
                }
                Ray ray = Camera.main.ScreenPointToRay(point);

                if (Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, LayerMask.GetMask(layerMask)))
                {
                    //show indicator if it's inactive
                    if (!castIndicator.gameObject.activeSelf)
                    {
                        castIndicator.gameObject.SetActive(true);
                        if (OnCastIndicatorActiveUpdate != null)
                        {
                            OnCastIndicatorActiveUpdate(true);
                        }
                    }
                    Vector3 mousePos = hit.point;
                    // ClosestPoint on bounds returns the point itself when it lies inside, so
                    // equality below means the hit is still within the cached zone's bounds, and
                    // the indicator sits exactly on the hit.
                    if (closestCollider == null)
                    {
                        closestCollider = GetClosestCollider(mousePos);
                    }
                    Vector3 closestPos = closestCollider != null ? closestCollider.bounds.ClosestPoint(mousePos) : mousePos;
                    if (closestPos == mousePos)
                    {
                        castIndicator.position = closestPos;
                    }
                    else
                    {
                        // Outside the cached bounds, the nearest zone is searched again and the
                        // hit is clamped to it; the indicator's final height is then 0, since only
                        // X and Z of the clamped point are kept.
                        closestCollider = GetClosestCollider(mousePos);
                        if (closestCollider != null)
                        {
                            closestPos = closestCollider.bounds.ClosestPoint(mousePos);
                        }
                        else
                        {
                            closestPos = mousePos;
                        }
                        closestPos.y += 0.5f;
                        Vector3 horizontalClosestPos = new Vector3(closestPos.x, 0, closestPos.z);

                        //Handle the Middle Divider
                        if (Middle_Divider.bounds.Contains(horizontalClosestPos))
                        {
                            // The clamped point lies inside the divider's box, so it is pushed
                            // outward toward the divider's circle along the line from the pointer
                            // through it.
                            Vector3 horizontalMousePos = new Vector3(mousePos.x, 0, mousePos.z);
                            float mdRadius = Middle_Divider.radius * Middle_Divider.transform.localScale.z;
                            Vector3 mouse_to_closest = horizontalClosestPos - horizontalMousePos;
                            //if the direction vector isnt close to 0
                            if (mouse_to_closest.magnitude > 0.000001)
                            {
                                Vector3 direction = mouse_to_closest.normalized;
                                float distFromCenter = (horizontalClosestPos - Middle_Divider.bounds.center).magnitude;
                                if (distFromCenter < mdRadius)
                                {
                                    // The step is √(r² − d²) for a point at distance d from the
                                    // centre: r = 2 and d = 1.2 give √(4 − 1.44) = 1.6.
                                    float length = Mathf.Sqrt(Mathf.Pow(mdRadius, 2) - Mathf.Pow(distFromCenter, 2));
                                    horizontalClosestPos += length * direction;
                                }
                            }
                            else
                            {
                                // When the pointer and the clamped point coincide there is no
                                // direction, so the point is placed on the circle on the side of
                                // the centre that faces the pointer.
                                Vector3 dirFromCenter = -(Middle_Divider.bounds.center - horizontalMousePos).normalized;
                                horizontalClosestPos = Middle_Divider.bounds.center + dirFromCenter * mdRadius;
                            }
                        }

                        castIndicator.position = horizontalClosestPos;
                    }
                }
                else
                {
                    if (castIndicator.gameObject.activeSelf)
                    {
                        castIndicator.gameObject.SetActive(false);
                        if (OnCastIndicatorActiveUpdate != null)
                        {
                            OnCastIndicatorActiveUpdate(false);
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Returns the nearest point on any active zone's bounds box, or the input unchanged when
        /// no zone is active; a point already inside a box ends the search.
        /// </summary>
        public Vector3 SnapToWithinColliders(Vector3 initialPos)
        {
            Vector3 finalPos = initialPos;
            //default to the initial position first
            //this ensures that we don't return a vector3.infinity
            if (zoneColliders.Count > 0)
            {
                Vector3 currentClosest = initialPos;
                float smallestDist = Mathf.Infinity;
                foreach (Collider coll in zoneColliders)
                {
                    currentClosest = coll.bounds.ClosestPoint(initialPos);
                    float currentDist = (currentClosest - initialPos).magnitude;
                    if (currentDist < smallestDist)
                    {
                        smallestDist = currentDist;
                        finalPos = currentClosest;
                        if (finalPos == initialPos)
                        {
                            break;
                        }
                    }
                }
            }
            return finalPos;
        }

        /// <summary>
        /// Returns null when no zone is active; ties keep the earlier collider, since only a
        /// strictly smaller distance replaces it.
        /// </summary>
        protected Collider GetClosestCollider(Vector3 position)
        {
            Collider closestCollider = null;
            float distance = Mathf.Infinity;
            foreach (Collider coll in zoneColliders)
            {
                Vector3 currentClosest = coll.bounds.ClosestPoint(position);
                float currentDist = (currentClosest - position).magnitude;
                if (currentDist < distance)
                {
                    distance = currentDist;
                    closestCollider = coll;
                    if (distance <= 0)
                    {
                        break; //we found a collider that the vector3 is already inside of, so no need to search others
                    }
                }
            }
            return closestCollider;
        }
        #endregion

        /// <summary>
        /// Returns the union of the collider bounds of every zone in the set, taking each collider
        /// from the renderer's direct parent. The first flag keeps the default zero Bounds at the
        /// origin out of the union, and that default is what comes back when no zone yields a
        /// collider.
        /// </summary>
        public Bounds GetBounds(FlagEnumContainer<Zone> zones)
        {
            Bounds bounds = new Bounds();
            bool first = true;
            foreach (Zone zone in zones)
            {
                Collider c = null;
                if (General.GetComponent(ref c, zoneRenderers[zone].transform.parent))
                {
                    if (first)
                    {
                        bounds = c.bounds;
                        first = false;
                    }
                    else
                    {
                        bounds = AddBounds(bounds, c.bounds);
                    }
                }
            }
            return bounds;
        }

        /// <summary>
        /// The smallest bounds that hold both.
        /// </summary>
        protected Bounds AddBounds(Bounds first, Bounds second)
        {
            Bounds newBounds = first;
            newBounds.Encapsulate(second);
            return newBounds;
        }
    }
}
