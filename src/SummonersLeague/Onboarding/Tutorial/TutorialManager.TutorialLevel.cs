/*
 * Tutorial stages, kept as their integer values, where DONE is 0.
 */
namespace SummonersLeague.Onboarding.Tutorial
{
    public partial class TutorialManager
    {
        public enum TutorialLevel
        {
            DONE,
            DRAG_TUTORIAL,
            MENU_TUTORIAL,
        }
    }
}
