using System;
using System.Collections;
using System.Collections.Generic;
using SummonersLeague.Bot;
using SummonersLeague.Utils;
using SummonersLeague.Utils.Yielders;
using UnityEngine;
using UnityEngine.UI;

namespace SummonersLeague.Onboarding.Tutorial
{
    /// <summary>
    /// Base for tutorial bubbles whose commands are handled by each subclass; clicks are forwarded
    /// to the registered handlers.
    /// </summary>
    public abstract class TutorialUI : MonoBehaviour, ITutorialScriptHandler
    {
        [SerializeField] private Text speechBubbleText;

        protected CoroutineWrapper tutorialTextRoutine;
        private event System.Action OnClickHandler;

        #region Initialization.

        private void Start()
        {
            Hide();
        }

        /// <summary>
        /// Left to subclasses; nothing in this class calls it.
        /// </summary>
        public abstract void Init();

        #endregion

        #region Show / Hide.

        public abstract void Show();

        public abstract void Hide();

        #endregion

        #region Utils
        ///
        /// Methods designed to make all default functionalities
        /// as accessible as possible for custom UI classes.
        ///

        /// <summary>
        /// Should be used to handle all custom script combinations
        /// of this tutorial class. E.g.:
        ///
        /// switch(scriptCommand)
        /// {
        ///     case CAST:
        ///         yield return TutorialCast(scriptData);
        ///         break;
        ///     case WAIT:
        ///         yield return TutorialWait(scriptData);
        ///         break;
        /// }
        /// </summary>
        public abstract IEnumerator HandleScript(string command, string data);

        public void AddToBubbleText(char character)
        {
            speechBubbleText.text += character;
        }

        public void ResetBubbleText()
        {
            speechBubbleText.text = string.Empty;
        }

        /// <summary>
        /// Created on first request so handlers can run coroutines before anything else sets it up.
        /// </summary>
        public CoroutineWrapper GetCoroutineWrapper()
        {
            if (tutorialTextRoutine == null) tutorialTextRoutine = new CoroutineWrapper(this);

            return tutorialTextRoutine;
        }

        public void RegisterOnClickHandler(System.Action onClickHandler)
        {
            OnClickHandler += onClickHandler;
        }

        public void UnregisterOnClickHandler(System.Action onClickHandler)
        {
            OnClickHandler -= onClickHandler;
        }

        /// <summary>
        /// Does nothing when no handler is registered; all registered handlers run in the order
        /// they were added.
        /// </summary>
        public void OnClick()
        {
            if (OnClickHandler != null)
                OnClickHandler();
        }

        #endregion
    }
}
