/*
 * Fills a detail panel for one spell or minion card. Show stores the SpellData, activates the
 * panel and runs SetupInfo. SetupInfo sets the sprite and name, clears the info text, writes stat
 * lines through a per-id Setup method or the general one, and fills the description. The health
 * and attack badges are set after that. Every stat line is appended to the first Text in
 * infoTexts, so ResetInfoTexts must run before any line is written. Hide closes the overlay the
 * panel lives in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SummonersLeague.Menu
{
    public class SpellCardInfoPanel : MonoBehaviour
    {
        /// <summary>
        /// The card being shown; the Setup methods read it, so it must be set before SetupInfo
        /// runs.
        /// </summary>
        SpellData curData;
        [Header("Info elements")]
        [SerializeField]
        protected Image spellCard;
        [SerializeField]
        protected Text nameText;
        [SerializeField]
        protected List<Text> infoTexts;
        [SerializeField]
        protected Text infoText;


        [SerializeField]
        protected Image healthIcon;
        [SerializeField]
        protected Image healthNumber;
        [SerializeField]
        protected Text healthNumberText;

        [SerializeField]
        protected Image attackIcon;
        [SerializeField]
        protected Image attackNumber;
        [SerializeField]
        protected Text attackNumberText;

        protected int lastInfoText;

        public void Show(SpellData spellData)
        {
            curData = spellData;
            // The panel is activated before it is filled, so the isActiveAndEnabled checks in the
            // badge setters can see their displays as active.
            gameObject.SetActive(true);

            SetupInfo();

            SetHealthNumber(spellData);
            SetAttackNumber(spellData);
        }

        public void Hide()
        {
            MainMenuManager.Instance.CloseOverlay();
        }

        //Setup the cards info based on its id
        protected void SetupInfo()
        {
            // The previous sprite is kept when the id has no entry or a null one.
            if (ResourceManager.Instance.SquareSpellSprites.ContainsKey(curData.id))
                if (ResourceManager.Instance.SquareSpellSprites[curData.id] != null)
                    spellCard.sprite = ResourceManager.Instance.SquareSpellSprites[curData.id];

            //Display Card Name
            nameText.text = curData.name;
            // A group size over one is appended, so a card with group 3 gets " x3" after its name.
            if (curData.group > 1) { nameText.text += " x" + curData.group; }

            ResetInfoTexts();
            //Display Cost, and show different text information based on card id
            switch (curData.id)
            {
                // The ids listed here get a fixed set of lines; every other id goes through
                // SetupDefaultSpell.
                case 101: //Rock Armor or Earthern Skin
                    SetupRockArmor();
                    break;

                case 108: //Earthshake
                    SetupEarthshake();
                    break;

                case 103: //Self Heal
                    SetupHeal();
                    break;

                case 104: //Pool of Drool (Slow)
                    SetupPoolOfDrool();
                    break;

                case 5://healer for the blob
                    SetupHealer();
                    break;

                default:
                    SetupDefaultSpell();
                    break;
            }
            ShowInfo(curData.id);
        }

        protected void SetupRockArmor()
        {
            ShowInfoText(Bold("Cost: ") + curData.cost);
            ShowInfoText(Bold("Full armor"));
        }

        protected void SetupEarthshake()
        {
            ShowInfoText(Bold("Cost: ") + curData.cost);
            ShowInfoText(Bold("Damage to frozen: ") + curData.dmg);
        }

        protected void SetupHeal()
        {
            ShowInfoText(Bold("Cost: ") + curData.cost);
            ShowInfoText(Bold("Heal: ") + curData.dmg);
        }

        protected void SetupPoolOfDrool()
        {
            ShowInfoText(Bold("Cost: ") + curData.cost);
            // The scale is shown as a percentage reduction, so 0.5 reads as "-50%".
            ShowInfoText(Bold("Speed: ") + "-" + curData.MovespdScale * 100 + "%");
        }

        protected void SetupHealer()
        {
            ShowInfoText(Bold("Cost: ") + curData.cost);
            ShowInfoText(Bold("Heal: ") + curData.dmg);
            ShowInfoText(Bold("Damage: ") + curData.dmg);
        }

        protected void SetupDefaultSpell()
        {
            // Each stat line appears only when its value is above zero, in a fixed order: minions,
            // cost, health, defence, damage and evasion, then leader and taunter lines from
            // Actions, then one line per ability.
            if (curData.group > 1)
            {
                ShowInfoText(Bold("Minions: ") + curData.group);
            }
            ShowInfoText(Bold("Cost: ") + curData.cost);

            if (curData.hp > 0)
            {
                ShowInfoText(Bold("Health: ") + curData.hp);
            }

            if (curData.def > 0)
            {
                ShowInfoText(Bold("Defence: ") + curData.def);
            }

            if (curData.dmg > 0)
            {
                ShowInfoText(Bold("Damage: ") + curData.dmg);
            }

            if (curData.evasion > 0)
            {
                ShowInfoText(Bold("Evasion: ") + curData.evasion + "%");
            }

            // Only Leadership and Taunt actions produce a line; other action types are not shown.
            foreach (var action in curData.Actions)
            {
                if (action.Key == Action.Type.Leadership)
                {
                    ShowInfoText(Bold("Leader"));
                }
                else if(action.Key == Action.Type.Taunt)
                {
                    ShowInfoText(Bold("Taunter"));
                }
            }

            foreach (var ability in curData.Abilities)
            {
                ShowAbility(ability.Key, ability.Value);
            }
        }

        protected void ShowAbility(Ability.Type ability, Ability.Information abilityInformation)
        {
            // The first matching trigger in this order wins: damage, death, kill, new minion,
            // spawn, then the generic trigger. If none matches, the prefix stays empty.
            string triggerTypeText = string.Empty;
            if (abilityInformation.triggers.ContainsKey(Ability.TriggerType.OnDamage))
            {
                triggerTypeText = "On Damage: ";
            }
            else if (abilityInformation.triggers.ContainsKey(Ability.TriggerType.OnDeath))
            {
                triggerTypeText = "On Death: ";
            }
            else if (abilityInformation.triggers.ContainsKey(Ability.TriggerType.OnKill))
            {
                triggerTypeText = "On Kill: ";
            }
            else if (abilityInformation.triggers.ContainsKey(Ability.TriggerType.OnNewUnit))
            {
                triggerTypeText = "On Minion Spawned: ";
            }
            else if (abilityInformation.triggers.ContainsKey(Ability.TriggerType.OnSpawn))
            {
                triggerTypeText = "On Spawn: ";
            }
            else if (abilityInformation.triggers.ContainsKey(Ability.TriggerType.OnTrigger))
            {
                triggerTypeText = "On Trigger: ";
            }

            // Ability types not listed in this switch add no line.
            switch (ability)
            {
                case Ability.Type.Boost:
                    string boostText = string.Empty;
                    string dmgText = string.Empty;
                    string healthText = string.Empty;
                    if(abilityInformation.parameters.ContainsKey("Damage"))
                    {
                        dmgText = abilityInformation.parameters["Damage"] + "dmg ";
                    }
                    if (abilityInformation.parameters.ContainsKey("Health"))
                    {
                        healthText = abilityInformation.parameters["Health"] + "hp ";
                    }
                    if (dmgText != string.Empty || healthText != string.Empty)
                    {
                        // Damage 2 and health 3 give "+2dmg , +3hp ", and health 3 alone gives
                        // "+3hp ". With neither parameter, the ability name itself is shown.
                        boostText = "+" + (dmgText != string.Empty ? dmgText : string.Empty) + (dmgText != string.Empty && healthText != string.Empty ? ", +" : string.Empty) + (healthText != string.Empty ? healthText : string.Empty);
                    }
                    else
                    {
                        boostText = ability.ToString();
                    }
                    ShowInfoText(Bold(triggerTypeText) + boostText);
                    break;
                case Ability.Type.Explode:
                    ShowInfoText(Bold(triggerTypeText) + "Explode");
                    break;
                case Ability.Type.Leadership:
                    ShowInfoText(Bold("Leader"));
                    break;
                case Ability.Type.Taunt:
                    ShowInfoText(Bold("Taunter"));
                    break;
             }
        }

        protected void ShowInfoText(string text)
        {
            // Lines are silently dropped when the list is empty. Otherwise each line after the
            // first is joined with a newline, and the first Text is switched on as it gains text.
            if (infoTexts.Count > 0)
            {
                infoTexts[0].gameObject.SetActive(true);
                infoTexts[0].text += (infoTexts[0].text == string.Empty ? string.Empty : "\n") + text;
            }
        }

        protected string Bold(string str)
        {
            // Uses rich-text tags, so the Text needs rich text enabled for the label to render
            // bold.
            return "<b>" + str + "</b>";
        }

        protected void ResetInfoTexts()
        {
            // Remove the primary info text
            if(infoTexts.Count > 0)
            {
                infoTexts[0].text = string.Empty;
            }
            lastInfoText = 0;

            // Every entry is hidden, including the first, which ShowInfoText turns back on with
            // its first line.
            for (int i = 0; i < infoTexts.Count; ++i)
            {
                infoTexts[i].gameObject.SetActive(false);
            }
        }

        //Setup this cards description
        protected void ShowInfo(int id)
        {
            // Cards without a description show "---" instead of leftover text.
            if (XMLParser.SpellCopy.ContainsKey(id))//Description exists
            {
                infoText.text = XMLParser.SpellCopy[id];
            }
            else//Description does not exist
            {
                infoText.text = "---";
            }
        }

        protected void SetHealthNumber(SpellData data)
        {
            SetHealthNumber(data.hp, data.isMinion);
        }

        protected void SetHealthNumber(int number, bool show)
        {
            // Only minions show a health badge.
            healthIcon.gameObject.SetActive(show);

            if (show)
            {
                // Only the active display is updated. The value indexes ManaNumberSprites
                // directly, so the collection must hold an entry for it.
                if (healthNumber.isActiveAndEnabled)
                {
                    healthNumber.sprite = ResourceManager.Instance.ManaNumberSprites[number];
                }
                if (healthNumberText.isActiveAndEnabled)
                {
                    healthNumberText.text = number.ToString();
                }
            }
        }

        /// <summary>
        /// Minions always show attack. Other cards show it only when dmg is non-zero, is not
        /// SpellData.all and the id is not one of the four listed, so a non-minion with id 108 and
        /// dmg 5 stays hidden.
        /// </summary>
        protected void SetAttackNumber(SpellData data)
        {
            //regular spells with attack power greater than 0 should display attack
            bool showDamage = data.isMinion || (data.dmg != 0 && data.dmg != SpellData.all && !(data.id == 107 || data.id == 104 || data.id == 103 || data.id == 108));
            SetAttackNumber(data.dmg, showDamage);
        }

        protected void SetAttackNumber(int number, bool show)
        {
            // Follows the same pattern as the health badge: the icon follows show, and only active
            // number displays are filled.
            attackIcon.gameObject.SetActive(show);

            if (show)
            {
                if (attackNumber.isActiveAndEnabled)
                {
                    attackNumber.sprite = ResourceManager.Instance.ManaNumberSprites[number];
                }
                if (attackNumberText.isActiveAndEnabled)
                {
                    attackNumberText.text = number.ToString();
                }
            }
        }
    }
}
