/*
 * Plays a level's tutorial texts from the static tutorialTexts table into a speech bubble through
 * an ITutorialScriptHandler. Each text is walked one character at a time: plain characters go into
 * the bubble, and a bracketed section such as <wait=1.5> or <next> runs as a script, with other
 * commands passed on to the script handler. A click while a text plays skips its remaining waits.
 * A click after the text has ended, or a next script, moves on to the following text, and when the
 * level runs out OnTutorialSectionOver is raised.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using SummonersLeague.Utils.Yielders;
using UnityEngine;

namespace SummonersLeague.Onboarding.Tutorial
{
    public class TutorialHandler
    {
        public const char SCRIPT_START = '<';
        public const char SCRIPT_END = '>';

        public const string SCRIPT_DIVIDER = "=";
        public const string SCRIPT_TARGET = "@";
        public const string SCRIPT_GROUP = "|";

        private const string NEXT = "next";
        private const string WAIT = "wait";

        private const float CHAR_TIME_NORMAL = 0.04f;
        private const float CHAR_TIME_FAST = 0.01f;

        /// <summary>
        /// Shared by all handlers; a level's texts must be filled in before Show, since a missing
        /// level gives empty text and nothing is written.
        /// </summary>
        public static Dictionary<TutorialManager.TutorialLevel, List<string>> tutorialTexts = new Dictionary<TutorialManager.TutorialLevel, List<string>>();

        private ITutorialScriptHandler scriptHandler;
        protected CoroutineWrapper tutorialTextRoutine;

        TutorialManager.TutorialLevel currentTutorialLevel;

        public event System.Action OnTutorialSectionOver;

        /// <summary>
        /// Static so that a click can reach the wait currently pending; it is null when no wait is
        /// running.
        /// </summary>
        public static WaitForSecondsOrImpulse arrowYielder = null;
        /// <summary>
        /// Once set, later waits in the same text are skipped until the next advance clears it.
        /// </summary>
        public static bool skipPressed = false;

        public TutorialHandler(ITutorialScriptHandler scriptHandler)
        {
            this.scriptHandler = scriptHandler;
            // The routine wrapper comes from the script handler, and clicks it reports are routed
            // to OnClick.
            tutorialTextRoutine = scriptHandler.GetCoroutineWrapper();

            scriptHandler.Init();
            scriptHandler.RegisterOnClickHandler(OnClick);
        }

        public void Show(TutorialManager.TutorialLevel tutorialLevel)
        {
            // A new level starts at its first text; the same level again resumes at the stored index.
            if (tutorialLevel != currentTutorialLevel) currentTextIndex = 0;
            currentTutorialLevel = tutorialLevel;
            Show(GetNextText(currentTextIndex));
        }

        private void Show(string text)
        {
            scriptHandler.Show();
            StartTutorialText(text);
        }

        public void Hide()
        {
            scriptHandler.Hide();
        }

        private void OnClick()
        {
            OnClick(false);
        }

        private void OnClick(bool skipToNext)
        {
            bool skipped = false;
            // A click while text is still playing only speeds it up; skipToNext comes from a next
            // script and always advances.
            if (tutorialTextRoutine.Running && !skipToNext)
            {
                skipPressed = true;
                if (arrowYielder != null)
                {
                    arrowYielder.Impulse();
                }
                skipped = true;
            }

            // lastScript lets one click both skip and advance when a text ends in a script, for
            // example a click during the wait in Hello<wait=2>.
            if (!skipped || lastScript)
            {
                skipPressed = false;
                // Past the end of the level's list this returns empty, which ends the section.
                var text = GetNextText(currentTextIndex + 1);
                if (!string.IsNullOrEmpty(text))
                {
                    StartTutorialText(text);
                }
                else if (OnTutorialSectionOver != null)
                {
                    OnTutorialSectionOver();
                }
            }
        }

        /// <summary>
        /// Also stores the index, even one past the list, so later clicks keep counting from it.
        /// </summary>
        private string GetNextText(uint textIndex)
        {
            var returnValue = string.Empty;
            currentTextIndex = textIndex;
            if (tutorialTexts.ContainsKey(currentTutorialLevel) && tutorialTexts[currentTutorialLevel].Count > textIndex)
            {
                returnValue = tutorialTexts[currentTutorialLevel][(int)textIndex];
            }
            return returnValue;
        }

        private bool lastScript = false;
        private uint currentTextIndex;

        private void StartTutorialText(string text)
        {
            tutorialTextRoutine.Start(TutorialTextRoutine(text));
        }

        private IEnumerator TutorialTextRoutine(string text)
        {
            lastScript = false;
            scriptHandler.ResetBubbleText();

            var endCharacter = -1;
            var character = char.MinValue;

            // Only scripts yield, so the plain characters up to the next script appear in the same
            // frame.
            while(text.Length > 0)
            {
                character = text[0];
                if (character == SCRIPT_START)
                {
                    // A < with no > anywhere after it is dropped, and the walk continues.
                    endCharacter = text.IndexOf(SCRIPT_END);
                    if (endCharacter > -1)
                    {
                        // Example: <wait=1.5>Hi gives the script wait=1.5 and leaves Hi.
                        var script = text.Substring(1, endCharacter - 1);
                        text = text.Substring(endCharacter + 1);
                        if (text.Length <= 0)
                        {
                            // Marks this script as the last part of the text, which OnClick
                            // checks.
                            lastScript = true;
                        }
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
                    scriptHandler.AddToBubbleText(character);
                }
            }
        }

        private IEnumerator HandleScript(string script)
        {
            var command = string.Empty;
            var data = string.Empty;

            // Splits at the first =, so wait=1.5 gives command wait and data 1.5; a script without
            // = has empty data.
            SplitString(script, SCRIPT_DIVIDER, out command, out data);

            switch (command)
            {
                case NEXT:
                    // Advances to the next text as a click after the text ended would.
                    OnClick(true);
                    yield break;
                case WAIT:
                    yield return TutorialWait(data);
                    yield break;
            }
            // Commands other than next and wait go to the script handler together with their data.
            yield return scriptHandler.HandleScript(command, data);
        }

        private IEnumerator TutorialWait(string text)
        {
            float pauseTime;
            // Invariant culture means 1.5 parses the same in every locale; after a skip click, or
            // with data that does not parse, there is no pause.
            if (!skipPressed && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out pauseTime))
            {
                arrowYielder = new WaitForSecondsOrImpulse(pauseTime);
                yield return arrowYielder;
                // Cleared so that a later click does not signal a wait that has already finished.
                arrowYielder = null;
            }
        }

        public static void SplitString(string text, string separator, out string first, out string second)
        {
            var split = text.IndexOf(separator);
            if (split > -1)
            {
                first = text.Substring(0, split);
                // Only the first separator splits: a=b=c gives a and b=c.
                second = text.Substring(split + separator.Length, text.Length - (split + separator.Length));
            }
            else
            {
                first = text;
                second = string.Empty;
            }
        }

        /// <summary>
        /// With separator @, 3@1 gives spell 3 and target 1; 3 alone gives target -1 because the
        /// empty second part does not parse.
        /// </summary>
        public static void ParseTextToIDs(string text, string separator, out int spellID, out int targetID)
        {
            string spellIDText = null;
            string targetIDText = null;
            SplitString(text, separator, out spellIDText, out targetIDText);

            if (!int.TryParse(spellIDText, out spellID))
            {
                spellID = -1;
            }

            if (!int.TryParse(targetIDText, out targetID))
            {
                targetID = -1;
            }
        }
    }
}
