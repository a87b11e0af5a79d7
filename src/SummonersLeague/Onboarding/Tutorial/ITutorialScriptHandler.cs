using System.Collections;

namespace SummonersLeague.Onboarding.Tutorial
{
    /// <summary>
    /// The view a TutorialHandler types its texts into and whose scripts it runs.
    /// </summary>
    public interface ITutorialScriptHandler
    {
        void Init();
        void Show();
        void Hide();
        IEnumerator HandleScript(string command, string data);
        void AddToBubbleText(char character);
        void ResetBubbleText();
        CoroutineWrapper GetCoroutineWrapper();
        void RegisterOnClickHandler(System.Action onClickHandler);
    }
}
