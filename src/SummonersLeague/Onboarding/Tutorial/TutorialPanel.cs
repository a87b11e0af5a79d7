/*
 * Types scripted tutorial text into a speech bubble one character at a time, pausing at embedded
 * commands written as <command=data> that show arrows, a guiding hand or a double-tap marker, cast
 * spells for the bot opponent, or freeze and unfreeze the match. Lines come from the static
 * tutorialTexts list through currentTextIndex: Show starts a line, and each click either hurries
 * the line being typed or moves on to the next, raising OnTutorialSectionOver when none is left.
 * TutorialTextRoutine hands each command to HandleScript, which yields a routine for that command
 * type before typing goes on. The click handler and the running routines share skipPressed,
 * lastScript and arrowYielder. botOpponent is set only by the bot-spawned callback registered in
 * Awake, so the opponent, bot and opponent-health arrow commands need that bot to have spawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using SummonersLeague.Bot;
using SummonersLeague.Utils;
using SummonersLeague.Utils.Yielders;
using UnityEngine;
using UnityEngine.UI;

namespace SummonersLeague.Onboarding.Tutorial
{
    public class TutorialPanel : MonoBehaviour
    {
        /// <summary>
        /// Static, so every panel reads the same lines, and they survive panel reloads; GetNextText
        /// indexes it with currentTextIndex.
        /// </summary>
        public static List<string> tutorialTexts = new List<string>();

        [SerializeField] private Text speechBubbleText;
        [SerializeField] private RectTransform hand;
        [SerializeField] private RectTransform doubleTap;
        [SerializeField] private Transform defaultCastPosition;
        [SerializeField] private Transform defaultOpponentCastPosition;
        [SerializeField] private Image background;
        /// <summary>
        /// Indexed by the numeric value of ArrowTarget, so entry 0 is the own-summoner arrow and
        /// entry 4 the spell-card arrow; a null entry or a short list makes that arrow command do
        /// nothing.
        /// </summary>
        [SerializeField] private List<GameObject> arrows = new List<GameObject>();

        /// <summary>
        /// Seconds between typed characters; 0.04 types 25 characters per second.
        /// </summary>
        private const float CHAR_TIME_NORMAL = 0.04f;
        private const float CHAR_TIME_FAST = 0.01f;
        private float characterTime = CHAR_TIME_NORMAL;

        /// <summary>
        /// Set by a click while a line is typing: remaining characters appear without delay and
        /// wait commands are skipped. Arrow, cast, opponent and tap commands clear it so the text
        /// after them types at normal speed again.
        /// </summary>
        private bool skipPressed;
        /// <summary>
        /// True while the command that ends a line runs, so a click during it both cuts the wait
        /// short and advances to the next line.
        /// </summary>
        private bool lastScript;

        private CoroutineWrapper tutorialTextRoutine;
        private Opponent botOpponent;
        /// <summary>
        /// The interruptible wait currently running, or null; OnClick calls Impulse on it to end it
        /// early.
        /// </summary>
        private WaitForSecondsOrImpulse arrowYielder;
        private Spell opponentSummoner;
        private Spell mySummoner;

        /// <summary>
        /// Raised when advancing finds no text at the next index.
        /// </summary>
        public event System.Action OnTutorialSectionOver;

        #region MESSAGE PARSING

        private const char SCRIPT_START = '<';
        private const char SCRIPT_END = '>';

        private const string SCRIPT_DIVIDER = "=";
        private const string SCRIPT_TARGET = "@";
        private const string SCRIPT_GROUP = "|";

        /// <summary>
        /// The member order matters: the value doubles as the index into arrows.
        /// </summary>
        protected enum ArrowTarget
        {
            Own_Summoner,
            Opponent_Summoner,
            Opponent_Health,
            Spellbar,
            SpellCard,
        }

        #region SCRIPTS

        /// <summary>
        /// Command names are matched exactly and case-sensitively by the switch in HandleScript;
        /// unknown names are ignored.
        /// </summary>
        private const string ARROW = "arrow";
        private const string CAST = "cast";
        private const string OPPONENT = "opponent";
        private const string TAP = "tap";
        private const string UNFREEZE = "unfreeze";
        private const string FREEZE = "freeze";
        private const string INRANGE = "inrange";
        private const string NEXT = "next";
        private const string BOT = "bot";
        private const string WAIT = "wait";

        #endregion

        #region ARROW ANIMATION TARGETS

        /// <summary>
        /// Names accepted by the arrow command; a plain integer instead selects the spell-card
        /// arrow for that spell id.
        /// </summary>
        private const string SPELLBAR = "spellbar";
        private const string OPPONENT_HEALTH = "opponent_health";
        private const string OPPONENT_SUMMONER = "opponent_summoner";
        private const string OWN_SUMMONER = "own_summoner";

        #endregion

        #endregion

        /// <summary>
        /// Looked up by the bot's network id on first use and cached once found, so botOpponent
        /// must already be set.
        /// </summary>
        private Spell OpponentSummoner
        {
            get
            {
                if (opponentSummoner == null)
                    opponentSummoner = UnitManager.GetSummoner(botOpponent.PlayerNetwork.netId.Value);
                return opponentSummoner;
            }
        }

        /// <summary>
        /// Same lazy lookup and cache as OpponentSummoner, keyed by the local player's network id.
        /// </summary>
        private Spell MySummoner
        {
            get
            {
                if (mySummoner == null)
                    mySummoner = UnitManager.GetSummoner(ProfileManager.Instance.playerNet.netId.Value);
                return mySummoner;
            }
        }

        /// <summary>
        /// The coroutine wrapper is created here because OnClick reads its Running flag and every
        /// line is started through it.
        /// </summary>
        private void Awake()
        {
            tutorialTextRoutine = new CoroutineWrapper(this);

            GameManager.SafeGetGameManager(gm =>
                                           {
                                               gm.BotSpawnedCallback += bot => botOpponent = bot;
                                               gm.MatchEndCallback += OnMatchEnd;
                                           });
        }

        /// <summary>
        /// Keeps the panel hidden from the start until Show is called.
        /// </summary>
        private void Start()
        {
            Hide();
        }

        /// <summary>
        /// The level argument is not read; playback restarts at currentTextIndex, which is 0 at
        /// first and otherwise wherever the previous section stopped.
        /// </summary>
        public void Show(TutorialManager.TutorialLevel tutorialLevel)
        {
            gameObject.SetActive(true);
            StartTutorialText(GetNextText(currentTextIndex));
        }

        private void OnMatchEnd()
        {
            // Unsubscribes itself, so the handler runs once per registration.
            GameManager.Instance.MatchEndCallback -= OnMatchEnd;
            Hide();
        }

        private uint currentTextIndex;
        /// <summary>
        /// Records the requested index even when it is past the end, returning null then; with
        /// three texts, asking for index 3 stores 3 and returns null.
        /// </summary>
        private string GetNextText(uint textIndex)
        {
            string nextText = null;
            currentTextIndex = textIndex;
            if (tutorialTexts.Count > textIndex)
                nextText = tutorialTexts[(int)textIndex];
            return nextText;
        }

        /// <summary>
        /// Plays arbitrary text without touching currentTextIndex.
        /// </summary>
        public void Show(string text)
        {
            gameObject.SetActive(true);
            StartTutorialText(text);
        }

        public void Hide()
        {
            for (int i = 0; i < arrows.Count; i++)
            {
                if (arrows[i] != null)
                    arrows[i].gameObject.SetActive(false);
            }

            hand.gameObject.SetActive(false);
            doubleTap.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }

        public void OnClick()
        {
            OnClick(false);
        }

        
        /// <summary>
        /// A user click during typing sets skipPressed, ends any pending interruptible wait and
        /// does not advance unless the final command is running. The next command passes skipToNext
        /// as true and always advances. Advancing starts the next text, or raises
        /// OnTutorialSectionOver when there is none or it is empty.
        /// </summary>
        private void OnClick(bool skipToNext)
        {
            bool breakBeginning = false;
            if (tutorialTextRoutine.Running && !skipToNext)
            {
                skipPressed = true;
                if (arrowYielder != null)
                    arrowYielder.Impulse();
                breakBeginning = true;
            }

            if(!breakBeginning || lastScript)
            {
                // Restores normal speed and clears the skip so the next line types character by
                // character.
                characterTime = CHAR_TIME_NORMAL;
                skipPressed = false;

                string nextText = GetNextText(currentTextIndex + 1);
                if (!string.IsNullOrEmpty(nextText))
                    StartTutorialText(nextText);
                else if (OnTutorialSectionOver != null)
                    OnTutorialSectionOver();
            }
        }		

        private void StartTutorialText(string text)
        {
            tutorialTextRoutine.Start(TutorialTextRoutine(text));
        }

        /// <summary>
        /// Consumes the string from the front. For "Hi&lt;wait=1&gt;!" it types H and i with a
        /// delay after each, runs "wait=1", then types "!". A '&lt;' with no '&gt;' after it is
        /// dropped and not shown.
        /// </summary>
        private IEnumerator TutorialTextRoutine(string text)
        {
            lastScript = false;
            speechBubbleText.text = string.Empty;
            char character = '\0';
            while (text.Length > 0)
            {
                character = text[0];
                if (character == SCRIPT_START)
                {
                    int endCharacter = text.IndexOf(SCRIPT_END);
                    if (endCharacter > -1)
                    {
                        // Strips the brackets: for "<arrow=spellbar>", '>' is at index 15, so
                        // characters 1 to 14 give "arrow=spellbar".
                        string script = text.Substring(1, endCharacter - 1);
                        text = text.Substring(endCharacter + 1);
                        // Only a command that ends the text counts as last; text after it keeps
                        // lastScript false.
                        if (text.Length <= 0)
                            lastScript = true;

                        yield return HandleScript(script);
                    }
                    else
                    {
                        text = text.Substring(1);
                    }
                }
                else
                {
                    text = text.Substring(1);
                    speechBubbleText.text += character;
                    // After a click, characters are appended with no wait, so the rest of the line
                    // appears almost at once.
                    if (!skipPressed)
                        yield return Yielder.WaitForSeconds(characterTime);
                }
            }
        }

        /// <summary>
        /// Splits at the first "=": "cast=12@5" gives type "cast" and data "12@5", while "freeze"
        /// gives type "freeze" and empty data.
        /// </summary>
        private IEnumerator HandleScript(string scriptText)
        {
            string scriptType = string.Empty;
            string scriptData = string.Empty;
            SplitString(scriptText, SCRIPT_DIVIDER, out scriptType, out scriptData);

            if (scriptType != null)
            {
                switch (scriptType)
                {
                    case ARROW:
                        yield return TutorialArrow(scriptData);
                        break;
                    case CAST:
                        yield return TutorialCast(scriptData);
                        break;
                    case OPPONENT:
                        yield return TutorialOpponent(scriptData);
                        break;
                    case TAP:
                        yield return TutorialTap(scriptData);
                        break;
                    case UNFREEZE:
                        // Unfreezing also turns off the spell cards, so the player can't cast
                        // until a cast command enables one card.
                        GameManager.Instance.UnfreezeMatch();
                        GameManager.Instance.HandManager.SetSpellCardsActive(false);
                        break;
                    case FREEZE:
                        GameManager.Instance.FreezeMatch();
                        break;
                    case INRANGE:
                        yield return TutorialInRange(scriptData);
                        break;
                    case NEXT:
                        // Advances from inside the running line, so no click is needed; skipToNext
                        // avoids the hurry branch taken when Running is true.
                        OnClick(true);
                        break;
                    case BOT:
                        // Needs botOpponent from the spawn callback; the bot starts with 3 mana.
                        botOpponent.enabled = true;
                        botOpponent.GetComponent<Mana>().CurMana = 3;
                        break;
                    case WAIT:
                        yield return TutorialWait(scriptData);
                        break;
                }
            }
        }

        /// <summary>
        /// Clears skipPressed, then shows the chosen arrow for up to 2 seconds, or until a click
        /// calls Impulse. The opponent health bar is shown only while its arrow is up, and the
        /// spell-card arrow is first moved onto that card's position in the hand.
        /// </summary>
        private IEnumerator TutorialArrow(string targetText)
        {
            skipPressed = false;
            ArrowTarget target;
            if (StringToArrowTarget(targetText, out target))
            {
                int arrowIndex = (int)target;

                if (arrowIndex < arrows.Count && arrows[arrowIndex] != null)
                {
                    bool showArrow = true;
                    switch (target)
                    {
                        case ArrowTarget.Opponent_Health:
                            OpponentSummoner.HealthBar.gameObject.SetActive(true);
                            break;
                        case ArrowTarget.SpellCard:
                            int spellID;
                            // The target text is parsed again to get the spell id, since
                            // StringToArrowTarget returns only the enum.
                            if (int.TryParse(targetText, out spellID))
                            {
                                Transform spellCardTransform = GameManager.Instance.HandManager.GetSpellCardTransform(spellID);
                                if (spellCardTransform != null)
                                    arrows[arrowIndex].transform.position = spellCardTransform.position;
                            }
                            break;
                    }

                    if (showArrow)
                    {
                        arrowYielder = new WaitForSecondsOrImpulse(2);
                        arrows[arrowIndex].SetActive(true);
                        yield return arrowYielder;
                        arrows[arrowIndex].SetActive(false);
                        arrowYielder = null;
                    }

                    switch (target)
                    {
                        case ArrowTarget.Opponent_Health:
                            OpponentSummoner.HealthBar.gameObject.SetActive(false);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// "17" gives SpellCard, "spellbar" gives Spellbar, and any other name returns false with
        /// Opponent_Health as a placeholder value.
        /// </summary>
        private bool StringToArrowTarget(string targetString, out ArrowTarget arrowTarget)
        {
            int targetID;
            if (int.TryParse(targetString, out targetID))
            {
                arrowTarget = ArrowTarget.SpellCard;
            }
            else
            {
                switch (targetString)
                {
                    case SPELLBAR:
                        arrowTarget = ArrowTarget.Spellbar;
                        break;
                    case OPPONENT_HEALTH:
                        arrowTarget = ArrowTarget.Opponent_Health;
                        break;
                    case OPPONENT_SUMMONER:
                        arrowTarget = ArrowTarget.Opponent_Summoner;
                        break;
                    case OWN_SUMMONER:
                        arrowTarget = ArrowTarget.Own_Summoner;
                        break;
                    default:
                        arrowTarget = ArrowTarget.Opponent_Health;
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// For "12@5" it enables only card 12 and aims at the first unit with data id 5, falling
        /// back to defaultCastPosition. Mana regeneration is unpaused and the hand shown until a
        /// unit spawns for the player, then everything is reverted.
        /// </summary>
        private IEnumerator TutorialCast(string castText)
        {
            skipPressed = false;
            int spellID = -1;
            int targetID = -1;
            ParseTextToIDs(castText, SCRIPT_TARGET, out spellID, out targetID);

            if (spellID > -1)
            {
                Transform spellCardTransform = GameManager.Instance.HandManager.GetSpellCardTransform(spellID);
                if (spellCardTransform != null)
                {
                    Transform targetSpellTransform = null;
                    if (targetID > -1)
                    {
                        List<Spell> spells = UnitManager.GetAllUnits();
                        for (int i = 0; i < spells.Count; i++)
                        {
                            if (spells[i].Data.id == targetID)
                            {
                                targetSpellTransform = spells[i].transform;
                                break;
                            }
                        }
                    }

                    if (targetSpellTransform == null)
                        targetSpellTransform = defaultCastPosition;
                    
                    GameManager.Instance.HandManager.SetSpellCardsActive(true, spellID);
                    ProfileManager.Instance.playerNet.CmdUnpauseManaRegen();
                    hand.gameObject.SetActive(true);
                    // With the background no longer a raycast target, touches reach the card under
                    // it; it is restored after the cast.
                    background.raycastTarget = false;
                    yield return CastAnimation(spellCardTransform, targetSpellTransform, 1f);
                    GameManager.Instance.HandManager.SetSpellCardsActive(false);
                    ProfileManager.Instance.playerNet.CmdPauseManaRegen();
                    hand.gameObject.SetActive(false);
                    background.raycastTarget = true;
                }
            }
        }

        /// <summary>
        /// Unfreezes the player's summoner so the cast can happen, and animates the hand until a
        /// unit spawns for the player's network id. That unit is frozen and its attack stopped,
        /// then the hand stops and the summoner is frozen again.
        /// </summary>
        private IEnumerator CastAnimation(Transform fromTransform, Transform toTransform, float speed)
        {
            uint tutorialSummonerTeamID = ProfileManager.Instance.playerNet.netId.Value;
            Vector3 from = fromTransform.position;
            // The target is converted from world to screen coordinates so the hand, a UI element,
            // can move toward it.
            Vector3 to = Camera.main.WorldToScreenPoint(toTransform.position);

            MySummoner.Effect.Unfreeze();

            CoroutineWrapper moveHandRoutine = new CoroutineWrapper(this);
            moveHandRoutine.Start(MoveHandToTarget(from, to, speed));

            yield return new WaitUntilUnitSpawned(tutorialSummonerTeamID, spawnedSpell =>
            {
                spawnedSpell.Effect.Freeze();
                spawnedSpell.Animator.SetTrigger(Hashes.StopAttack);
            });

            moveHandRoutine.Stop();
            MySummoner.Effect.Freeze();
        }

        /// <summary>
        /// Loops until stopped from outside. Vector3.Lerp clamps t to 0..1, so t running from -0.3
        /// to 1.3 holds the hand at each end. At speed 1 a cycle lasts 1.6 seconds: 0.3 s at the
        /// card, 1 s of travel, 0.3 s at the target.
        /// </summary>
        private IEnumerator MoveHandToTarget(Vector3 from, Vector3 to, float speed)
        {
            const float MIN = -0.3f;
            const float MAX = 1.3f;

            float t = MIN;
            while (true)
            {
                t += Time.deltaTime * speed;
                hand.position = Vector3.Lerp(from, to, t);
                if (t > MAX)
                    t = MIN;
                yield return null;
            }
        }

        /// <summary>
        /// The spell must exist in the parsed spell table. If a target id is given and a unit with
        /// that data id exists, the routine first waits until the opponent summoner is in range,
        /// using cast range for minions and attack range otherwise. The bot then casts at
        /// defaultOpponentCastPosition, and the routine waits for the cast plus half a second.
        /// </summary>
        private IEnumerator TutorialOpponent(string text)
        {
            skipPressed = false;
            if (botOpponent != null && OpponentSummoner != null)
            {
                int spellID = -1;
                int targetID = -1;
                ParseTextToIDs(text, SCRIPT_TARGET, out spellID, out targetID);

                if (ProfileManager.Instance.xmlParser.Spells.ContainsKey(spellID))
                {
                    SpellData spellData = ProfileManager.Instance.xmlParser.Spells[spellID];
                    if (targetID > -1)
                    {
                        List<Spell> spells = UnitManager.GetAllUnits();
                        Spell targetSpell = null;
                        for (int i = 0; i < spells.Count; i++)
                        {
                            if (spells[i].Data.id == targetID)
                            {
                                targetSpell = spells[i];
                                break;
                            }
                        }

                        if (targetSpell != null)
                            yield return new WaitUntilInRange(OpponentSummoner, targetSpell, spellData.isMinion ? spellData.castrng : spellData.atkrng);
                    }

                    botOpponent.CastSpell(spellID, defaultOpponentCastPosition.position, OpponentSummoner.Unit);
                    yield return new WaitUntilSpellCasted(botOpponent.GetComponent<CreatureFactory>());
                    yield return Yielder.WaitForSeconds(0.5f);
                }
            }
        }

        /// <summary>
        /// Looks for the player's own unit with the given data id, matching clientID with
        /// MySummoner. It enables that unit's ability and resumes its animations, puts the
        /// double-tap marker over its HeadEffectSpawn child or its root, and waits until the
        /// ability is triggered.
        /// </summary>
        private IEnumerator TutorialTap(string text)
        {
            skipPressed = false;
            int spellID = -1;
            int targetID = -1;
            ParseTextToIDs(text, SCRIPT_TARGET, out spellID, out targetID);

            if (spellID > -1)
            {
                Spell spell = null;
                List<Spell> spells = UnitManager.GetAllUnits();
                for (int i = 0; i < spells.Count; i++)
                {
                    if (spells[i].Data.id == spellID && spells[i].clientID == MySummoner.clientID)
                    {
                        spell = spells[i];
                        break;
                    }
                }

                if (spell != null)
                {
                    background.raycastTarget = false;
                    spell.abilityHandler.Enable();
                    spell.PauseAnimations(false);

                    Transform headSpawn = null;
                    if (!CreatureFactory.GetChildWithTag(spell.gameObject, "HeadEffectSpawn", out headSpawn))
                        headSpawn = spell.transform;
                    doubleTap.position = Camera.main.WorldToScreenPoint(headSpawn.position);
                    doubleTap.gameObject.SetActive(true);
                    yield return new WaitUntilTrigger(spell);
                    doubleTap.gameObject.SetActive(false);

                    spell.abilityHandler.Disable();
                    background.raycastTarget = true;
                }
            }
        }

        private IEnumerator TutorialInRange(string text)
        {
            string rangeText = null;
            string IDText = null;
            string spellIDText = null;
            string targetIDText = null;

            SplitString(text, SCRIPT_TARGET, out IDText, out rangeText);

            if (!string.IsNullOrEmpty(IDText))
            {
                SplitString(IDText, SCRIPT_GROUP, out spellIDText, out targetIDText);
                if (!string.IsNullOrEmpty(spellIDText) && !string.IsNullOrEmpty(targetIDText))
                {
                    int spellID, targetID;
                    if (int.TryParse(spellIDText, out spellID) && int.TryParse(targetIDText, out targetID))
                    {
                        float range;
                        if (!float.TryParse(rangeText, NumberStyles.Float, CultureInfo.InvariantCulture, out range))
                        {
                            if (ProfileManager.Instance.xmlParser.Spells.ContainsKey(spellID))
                                range = ProfileManager.Instance.xmlParser.Spells[spellID].atkrng;
                        }

                        if (range > 0)
                        {
                            List<Spell> spells = UnitManager.GetAllUnits();
                            List<Spell> potentialSpells = new List<Spell>();
                            List<Spell> potentialTargets = new List<Spell>();
                            // The else-if puts a unit in at most one list; when both ids are equal
                            // every unit goes to potentialSpells and no pair forms.
                            for (int i = 0; i < spells.Count; i++)
                            {
                                if (spells[i].Data.id == spellID)
                                    potentialSpells.Add(spells[i]);
                                else if (spells[i].Data.id == targetID)
                                    potentialTargets.Add(spells[i]);
                            }

                            Spell spell = null;
                            Spell target = null;
                            // The break leaves only the inner loop, so the last candidate spell
                            // that has an opposing target is kept, paired with its first such
                            // target.
                            for (int i = 0; i < potentialSpells.Count; i++)
                            {
                                for (int j = 0; j < potentialTargets.Count; j++)
                                {
                                    if (potentialSpells[i].clientID != potentialTargets[j].clientID)
                                    {
                                        spell = potentialSpells[i];
                                        target = potentialTargets[j];
                                        break;
                                    }
                                }
                            }

                            if (spell != null && target != null)
                                yield return new WaitUntilInRange(spell, target, range);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Skipped while skipPressed is set. Otherwise it waits the given seconds, parsed with the
        /// invariant culture so "1.5" works anywhere, unless a click ends it first; non-numeric
        /// data means no wait.
        /// </summary>
        private IEnumerator TutorialWait(string text)
        {
            float pauseTime;
            if (!skipPressed && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out pauseTime))
            {
                arrowYielder = new WaitForSecondsOrImpulse(pauseTime);
                yield return arrowYielder;
                arrowYielder = null;
            }
        }

        /// <summary>
        /// Splits at the first separator: "12@5" gives "12" and "5"; with no separator the whole
        /// text is first and second is empty.
        /// </summary>
        private void SplitString(string text, string separator, out string first, out string second)
        {
            int index = text.IndexOf(separator);
            if (index > -1)
            {
                first = text.Substring(0, index);
                second = text.Substring(index + separator.Length, text.Length - (index + separator.Length));
            }
            else
            {
                first = text;
                second = string.Empty;
            }
        }

        /// <summary>
        /// Any part that is missing or not an integer becomes -1, so "12" gives spell 12 and target
        /// -1.
        /// </summary>
        private void ParseTextToIDs(string text, string separator, out int spellID, out int targetID)
        {
            string spellIDText = null;
            string targetIDText = null;

            SplitString(text, separator, out spellIDText, out targetIDText);

            if (!int.TryParse(spellIDText, out spellID))
                spellID = -1;
            if (!int.TryParse(targetIDText, out targetID))
                targetID = -1;
        }
    }
}
