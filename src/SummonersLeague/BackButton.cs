/*
 * Wires a back button to end the current match and, when General.GetHandleToComponent finds a
 * NetworkHUD for "NetworkManager", to cancel through that HUD as well; once the game manager
 * reports the match has ended, the button stops taking clicks.
 */
using UnityEngine.UI;

namespace SummonersLeague
{

    using System;
    using UnityEngine;
    using Utils;
    public class BackButton : MonoBehaviour
    {
        [SerializeField]
        private Image backbuttonImage;
        [SerializeField]
        private Button backbutton;

        private event System.Action onClick;

        private void Start()
        {
            // Handlers run in subscription order, so the match-end call runs before the HUD
            // cancel.
            onClick += () => { GameManager.Instance.HandleEndMatch(false, false, false); };
            NetworkHUD hud = null;
            if (General.GetHandleToComponent(ref hud, "NetworkManager"))
            {
                onClick += hud.OnCancelClick;
            }
            GameManager.SafeGetGameManager((gm)=> { gm.MatchEndCallback += OnMatchEnd; });
        }


        public void OnBackButtonClicked()
        {
            if (onClick != null)
            {
                onClick();
            }
        }

        private void OnMatchEnd()
        {
            backbuttonImage.raycastTarget = false;
            backbutton.interactable = false;
        }
    }
}
