/*
 * Moves a camera between a far and a near framing, by orthographic size when the camera is
 * orthographic and otherwise by position between two transforms. Match start from the game manager
 * begins a move to near, and match end re-enables the listed objects and begins a move to far;
 * Toggle jumps straight between the two. Each move runs one coroutine that advances t from 0 to 1,
 * fading the listed renderers' tint alpha out when heading near and back in when heading far, and
 * disabling the listed objects on arriving near.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SummonersLeague.Utils;

namespace SummonersLeague
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class CameraMover : MonoBehaviour
    {

        [Header("Perspective")]
        public Transform far;
        public Transform near;


        [Header("Orthographic")]
        public float nearSize;
        public float farSize;
        /// <summary>
        /// These are the endpoints of the current orthographic move; endSize also tells which way
        /// the move heads.
        /// </summary>
        float startSize;
        float endSize;

        Camera myCamera;
        bool inMatch;
        CoroutineWrapper moveCameraWrapper;

        [Header("Other")]
        public float speed = 1;
        public List<GameObject> disableOnZoomed = new List<GameObject>();
        public List<MeshRenderer> renderersToFade = new List<MeshRenderer>();
        /// <summary>
        /// These tint colours are captured at Start and are index-aligned with renderersToFade, so
        /// that list must not change size after Start.
        /// </summary>
        List<Color> originalColors = new List<Color>();
        Vector3 startPosition = Vector3.zero, endPosition = Vector3.zero;
        /// <summary>
        /// This multiplier makes t advance per unit of distance rather than per second; each MoveTo
        /// sets it before the move starts.
        /// </summary>
        float scale = 1;
        /// <summary>
        /// Only Toggle reads and writes this; the match callbacks do not update it.
        /// </summary>
        bool IsAtFar = true;
        void Start()
        {
            moveCameraWrapper = new CoroutineWrapper(this);
            GameManager.SafeGetGameManager(OnGameManagerLoad);

            General.GetComponent<Camera>(ref myCamera, this.gameObject);
            if (myCamera.orthographic)
            {
                // The camera starts at the far framing, matching the initial IsAtFar.
                myCamera.orthographicSize = farSize;
            }
            else
            {
                transform.position = far.position;
            }

            StoreOriginalColors();
        }

        private void OnGameManagerLoad(GameManager gm)
        {
            gm.MatchStartingCallback += () =>
            {
                inMatch = true;
                MoveToNear();
            };
            gm.MatchEndCallback += () =>
            {
                EnableAllListed();
                MoveToFar();
            };
        }

        void OnDestroy()
        {
            // Fades write to sharedMaterial, which every renderer using that material shares, so
            // the original tints are written back once a match has started.
            if (inMatch)
                ResetColors();
        }

        #region Moving
        void StartMoving()
        {
            moveCameraWrapper.Start(CameraMovingRoutine());
        }

        IEnumerator CameraMovingRoutine()
        {
            float t = 0;
            while (t < 1)
            {
                // Speed times scale makes the duration equal to distance divided by speed: sizes 5
                // to 3 at speed 1 give scale 0.5 and a 2-second move. The last step can push t
                // past 1; the Lerp and Slerp calls clamp it.
                t += Time.deltaTime * speed * scale;
                FadeRenderers(t);
                MoveCamera(t);
                yield return null;
            }
            // This is the same test as in FadeRenderers: the move counts as heading near when its
            // target is the near size or the near position.
            if (myCamera.orthographic ? endSize == nearSize : endPosition == near.position)
            {
                DisableAllListed();
            }
        }

        public void Toggle()
        {
            if (IsAtFar)
            {
                // Toggle snaps straight to the end pose and stops the move it started, which would undo the snap.
                MoveToNear();
                MoveCamera(1.0f);
                moveCameraWrapper.Stop();
                IsAtFar = false;
            }
            else
            {
                MoveToFar();
                MoveCamera(1.0f);
                moveCameraWrapper.Stop();
                IsAtFar = true;
            }
        }

        void MoveCamera(float t)
        {
            if (myCamera.orthographic)
                Ortho_MoveCamera(t);
            else
                Persp_MoveCamera(t);
        }

        void MoveToNear()
        {
            if (myCamera.orthographic)
                Ortho_MoveToNear();
            else
                Persp_MoveToNear();
        }

        void MoveToFar()
        {
            if (myCamera.orthographic)
                Ortho_MoveToFar();
            else
                Persp_MoveToFar();
        }
        #endregion

        #region Orthographic Motion

        void Ortho_MoveCamera(float t)
        {
            myCamera.orthographicSize = Mathf.Lerp(startSize, endSize, t);
        }

        void Ortho_MoveToNear()
        {
            startSize = farSize;
            endSize = nearSize;
            scale = 1 / Mathf.Abs(endSize - startSize);
            StartMoving();
        }

        void Ortho_MoveToFar()
        {
            startSize = nearSize;
            endSize = farSize;
            scale = 1 / Mathf.Abs(endSize - startSize);
            StartMoving();
        }
        #endregion

        #region Perspective Motion

        void Persp_MoveCamera(float t)
        {
            // Slerp treats the positions as vectors from the world origin, so the path curves
            // around the origin rather than running straight.
            transform.position = Vector3.Slerp(startPosition, endPosition, t);
        }

        void Persp_MoveToNear()
        {
            // Skip when already at near or already heading there; the first check also keeps the
            // distance used for scale from being zero.
            if (transform.position == near.position)
                return;
            if (endPosition == near.position)
                return;

            startPosition = transform.position;
            endPosition = near.position;
            scale = 1 / (endPosition - startPosition).magnitude;
            StartMoving();
        }

        void Persp_MoveToFar()
        {
            if (transform.position == far.position)
                return;
            if (endPosition == far.position)
                return;

            startPosition = transform.position;
            endPosition = far.position;
            scale = 1 / (endPosition - startPosition).magnitude;
            StartMoving();
        }
        #endregion

        #region Other
        void DisableAllListed()
        {
            for (int i = 0; i < disableOnZoomed.Count; i++)
            {
                if (disableOnZoomed[i] != null)
                    disableOnZoomed[i].gameObject.SetActive(false);
            }
        }

        void EnableAllListed()
        {
            for (int i = 0; i < disableOnZoomed.Count; i++)
            {
                if (disableOnZoomed[i] != null)
                    disableOnZoomed[i].gameObject.SetActive(true);
            }
        }

        void FadeRenderers(float t)
        {
            for (int i = 0; i < renderersToFade.Count; i++)
            {
                Color startColor = originalColors[i];
                // The transparent end colour keeps the original RGB, so only alpha changes:
                // heading near fades from the original to alpha 0, and heading far fades from
                // alpha 0 back to the original.
                startColor.a = 0;
                Color endColor = startColor;
                renderersToFade[i].sharedMaterial.SetColor(Hashes._TintColor, (myCamera.orthographic ? endSize == nearSize : endPosition == near.position) ? Color.Lerp(originalColors[i], endColor, t) : Color.Lerp(endColor, originalColors[i], t));
            }
        }

        void StoreOriginalColors()
        {
            foreach (MeshRenderer r in renderersToFade)
            {
                // Materials without the tint property still get an entry, white, so indices stay
                // aligned with renderersToFade.
                if (r.sharedMaterial.HasProperty(Hashes._TintColor))
                {
                    originalColors.Add(r.sharedMaterial.GetColor(Hashes._TintColor));
                }
                else
                {
                    originalColors.Add(Color.white);
                }
            }
        }

        void ResetColors()
        {
            for (int i = 0; i < renderersToFade.Count; i++)
            {
                renderersToFade[i].sharedMaterial.SetColor(Hashes._TintColor, originalColors[i]);
            }
        }
        #endregion
    }
}
