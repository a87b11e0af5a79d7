/*
 * Shows one spell as a clickable tile: it keeps a spell id, sets the matching square sprite, and
 * passes clicks to a single callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SummonersLeague {
    public class SpellHex : MonoBehaviour {

        public Image SpellImage;
        public Button SpellButton;
        public System.Action<SpellHex> onClicked;

        private int id = -1;

        public int ID {
            get {
                return id;
            }
            // Goes through SetHex so that the sprite changes along with the id.
            set {
                SetHex(value);
            }
        }

        public void SetHex (int id) {
            this.id = id;
            Dictionary<int, SpellData> spells = ProfileManager.Instance.xmlParser.GetSpells();
            // The id is kept even when either dictionary lacks it, and then the old sprite stays.
            if (spells.ContainsKey(id) && ResourceManager.Instance.SquareSpellSprites.ContainsKey(id)) {
                SpellImage.sprite = ResourceManager.Instance.SquareSpellSprites[id];
            }
        }

        public void ButtonPressed () {
            if (onClicked != null) {
                // Passes this tile so one handler can tell which tile was clicked.
                onClicked(this);
            }
        }

        public void SetEnabled (bool enable) {
            SpellButton.interactable = enable;
        }
    }
}
