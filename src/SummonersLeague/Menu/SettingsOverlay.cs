/*
 * Lets the player pick one of three windowed resolutions from a dropdown and remembers the choice
 * in PlayerPrefs. Awake sets the dropdown to the saved choice, and OnResolutionSet maps the
 * dropdown index back to a size, saves it and applies it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SummonersLeague.Menu
{
    [RequireComponent(typeof(RectTransform))]
    public class SettingsOverlay : MonoBehaviour
    {

        public Dropdown dropDown = null;

        void Awake()
        {
            // Only the three known sizes select an option; any other saved pair leaves the
            // dropdown as it was.
            if (PlayerPrefs.HasKey("ScreenX") && PlayerPrefs.HasKey("ScreenY"))
            {
                int x = PlayerPrefs.GetInt("ScreenX");
                int y = PlayerPrefs.GetInt("ScreenY");

                if (x == 565 && y == 1008)
                {
                    dropDown.value = 0;
                }
                    
                if (x == 450 && y == 800)
                {
                    dropDown.value = 1;
                }
                    
                if (x == 396 && y == 704)
                {
                    dropDown.value = 2;
                }
                    
            }
        }

        public void CloseSettingsOverlay()
        {
            MainMenuManager.Instance.CloseOverlay();
        }

        public void OnResolutionSet(int value)
        {
            // The index order must match Awake, where 0, 1 and 2 are the same sizes; any other
            // index does nothing.
            switch (value)
            {
                case 0:
                    SetResolution(565, 1008);
                    break;
                case 1:
                    SetResolution(450, 800);
                    break;
                case 2:
                    SetResolution(396, 704);
                    break;
            }
        }

        protected void SetResolution(int x, int y)
        {
            PlayerPrefs.SetInt("ScreenX", x);
            PlayerPrefs.SetInt("ScreenY", y);
            // The size is saved first, then applied in windowed rather than fullscreen mode.
            Screen.SetResolution(x, y, false);
        }
    }
}
