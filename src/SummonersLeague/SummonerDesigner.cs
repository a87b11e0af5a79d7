/*
 * Gives each summoner instance its own copies of its renderers' materials, then sets the
 * colour-map texture and toggles hat and cape objects through those copies. SetSummoner takes the
 * texture from a Map opponent entry chosen by id. For id -1 it reads the texture and the design
 * from saved player prefs. SetTexture changes only the copies made in Awake, so with an empty
 * renderer list nothing is retextured. OnDestroy destroys those copies.
 */
using UnityEngine;
using System.Collections.Generic;
using SummonersLeague.Utils;
using SummonersLeague.Menu;

namespace SummonersLeague
{
    public class SummonerDesigner : MonoBehaviour
    {
        /// <summary>
        /// The values are bit masks read by SetDesign, where bit 0 shows the hat and bit 1 the
        /// cape: NoCape (1) shows only the hat, NoHat (2) only the cape, and Complete (3) both.
        /// </summary>
        public enum Design { NoCape = 1, NoHat = 2, Complete = 3 }
        public enum Color { Blue, Green, Red }

        [SerializeField]
        private bool UseBigTextures;
        [SerializeField]
        private List<Renderer> renderers = new List<Renderer>();
        [SerializeField]
        private List<GameObject> hatObjects = new List<GameObject>();
        [SerializeField]
        private List<GameObject> capeObjects = new List<GameObject>();

        /// <summary>
        /// Holds one copy for each distinct shared material, filled in Awake.
        /// </summary>
        private List<Material> materials = new List<Material>();

        #region MonoBehaviour
        private void Awake()
        {
            if (renderers.Count > 0)
            {
                // Create new materials
                Dictionary<Material, Material> uniqueMaterials = new Dictionary<Material, Material>();
                for (int i = 0; i < renderers.Count; i++)
                {
                    // Copy each shared material only once
                    if (!uniqueMaterials.ContainsKey(renderers[i].sharedMaterial))
                    {
                        uniqueMaterials.Add(renderers[i].sharedMaterial, new Material(renderers[i].sharedMaterial));
                    }

                    // Assign the copy of the shared material to the renderer
                    renderers[i].material = uniqueMaterials[renderers[i].sharedMaterial];
                }
                
                // Cache materials so we can operate on them
                materials.AddRange(uniqueMaterials.Values);
            }
        }

        private void OnDestroy()
        {
            // The copies belong to this object alone, so they go with it.
            for (int i = 0; i < materials.Count; i++)
            {
                Destroy(materials[i]);
            }
        }
        #endregion

        #region Summoner
        /// <summary>
        /// Ids of 0 or more apply every opponent entry with that id, so with duplicates the last
        /// one wins. Only -1 reads prefs and applies a design, and other negative ids change
        /// nothing.
        /// </summary>
        public void SetSummoner(int opponentID)
        {
            if (opponentID >= 0)
            {
                for (int i = 0; i < Map.opponents.Count; i++)
                {
                    if (Map.opponents[i].id == opponentID)
                    {
                        SetTexture(Map.opponents[i].texture_id);
                    }
                }
            }
            else if (opponentID == -1)
            {
                if (PlayerPrefs.HasKey("SUMMONER_COLOR"))
                {
                    SetTexture(PlayerPrefs.GetInt("SUMMONER_COLOR"));
                }
                if(PlayerPrefs.HasKey("SUMMONER_DESIGN"))
                {
                    SetDesign(PlayerPrefs.GetInt("SUMMONER_DESIGN"));
                }
            }
        }

        public void SetTexture(int textureID)
        {

            if (UseBigTextures)
            {

                SetTexture(textureID, ResourceManager.Instance.SummonerBigTextures);

            }
            else
            {
                SetTexture(textureID, ResourceManager.Instance.SummonerTextures);

            }
        }

        /// <summary>
        /// An unknown texture id returns early and keeps the current texture; only materials with a
        /// _ColorMap property are changed.
        /// </summary>
        protected void SetTexture(int textureID, Dictionary<int, Texture> textureDictionary)
        {

            if (!textureDictionary.ContainsKey(textureID))
            {
                return;
            }

            if (renderers.Count > 0)
            {
                for (int i = 0; i < materials.Count; i++)
                {
                    if (materials[i].HasProperty(Hashes._ColorMap))
                    {
                        materials[i].SetTexture(Hashes._ColorMap, textureDictionary[textureID]);
                    }
                }
            }
        }

        public void SetDesign(int design)
        {
            bool hat = BitHelper.IsBitSet(design, 0);
            bool cape = BitHelper.IsBitSet(design, 1);

            for(int i = 0; i < hatObjects.Count; ++i)
            {
                if(hatObjects[i] != null)
                {
                    hatObjects[i].SetActive(hat);
                }
            }

            for(int i = 0; i < capeObjects.Count; ++i)
            {
                if(capeObjects[i] != null)
                {
                    capeObjects[i].SetActive(cape);
                }
            }
        }
        #endregion
    }
}
