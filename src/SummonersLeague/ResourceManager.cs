using System;
using System.Collections.Generic;
using UnityEngine;
using SummonersLeague.Menu;
using SummonersLeague.Utils;

namespace SummonersLeague
{
    /// <summary>
    /// The art looked up by id. Every id the loaded data uses gets a blank placeholder, so the
    /// lookups find an entry; the art itself is not part of the project.
    /// </summary>
    public class ResourceManager : MonoBehaviour
    {
        public static ResourceManager Instance { get; protected set; }

        public Dictionary<int, Sprite> OpponentSprites = new Dictionary<int, Sprite>();
        public Dictionary<int, Sprite> SquareSpellSprites = new Dictionary<int, Sprite>();
        public Dictionary<int, Sprite> ManaNumberSprites = new Dictionary<int, Sprite>();
        public Dictionary<int, Texture> SummonerTextures = new Dictionary<int, Texture>();
        public Dictionary<int, Texture> SummonerBigTextures = new Dictionary<int, Texture>();

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Runs after every Awake, so the XMLParser on "ScriptManager" has read the data.
        /// </summary>
        void Start()
        {
            Texture2D blank = new Texture2D(1, 1);
            Sprite blankSprite = Sprite.Create(blank, new Rect(0, 0, 1, 1), Vector2.zero);

            // Numbers cover mana and every cost, health and damage a card shows.
            int maxNumber = Mathf.CeilToInt(Mana.Max);
            XMLParser xmlParser = null;
            if (General.GetHandleToComponent<XMLParser>(ref xmlParser, "ScriptManager"))
            {
                foreach (SpellData spell in xmlParser.GetSpells().Values)
                {
                    SquareSpellSprites[spell.id] = blankSprite;
                    maxNumber = Mathf.Max(maxNumber, spell.cost, spell.hp, spell.dmg);
                }
            }

            for (int i = 0; i <= maxNumber; i++)
            {
                ManaNumberSprites[i] = blankSprite;
            }

            foreach (Map.OpponentData opponent in Map.opponents)
            {
                OpponentSprites[opponent.picture_id] = blankSprite;
                SummonerTextures[opponent.texture_id] = blank;
                SummonerBigTextures[opponent.texture_id] = blank;
            }

            // The player's own summoner uses its saved color as the texture id.
            foreach (int color in Enum.GetValues(typeof(SummonerDesigner.Color)))
            {
                SummonerTextures[color] = blank;
                SummonerBigTextures[color] = blank;
            }
        }
    }
}
