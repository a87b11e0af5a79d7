/*
 * Turns horizontal swipes on the main menu into panel swaps while still letting a ScrollRect
 * scroll. Drag events are passed straight to the ScrollRect, because this component receives them
 * in its place. Pointer down records where each pointer started. Pointer up compares the end point
 * with that start and, for a long enough sideways swipe, asks MainMenuManager to swap panels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SummonersLeague.Menu
{
    public class MenuSwiping : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler, IInitializePotentialDragHandler
    {
        private MainMenuManager mainMenuManager;
        [SerializeField]
        ScrollRect scroll;
    
        /// <summary>
        /// Start positions keyed by pointerId, so several touches are tracked separately.
        /// </summary>
        Dictionary<int, Vector2> startDragPoint = new Dictionary<int, Vector2>();
    
        void Start()
        {
            if (scroll == null)
                scroll = GetComponent<ScrollRect>();
    
            // The manager arrives through a callback, and until it does, pointer down and pointer
            // up do nothing.
            MainMenuManager.SafeGetInitializedInstance((mainMenuManager) =>
            {
                this.mainMenuManager = mainMenuManager;
            });
        }
    
        public void OnPointerDown(PointerEventData eventData)
        {
            if (mainMenuManager == null)
                return;
    
            startDragPoint[eventData.pointerId] = eventData.position;
        }
    
        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (scroll != null)
                scroll.OnInitializePotentialDrag(eventData);
        }
    
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (scroll != null)
                scroll.OnBeginDrag(eventData);
        }
    
        public void OnDrag(PointerEventData eventData)
        {
            if (scroll != null)
                scroll.OnDrag(eventData);
        }
    
        public void OnEndDrag(PointerEventData eventData)
        {
            if (scroll != null)
                scroll.OnEndDrag(eventData);
        }
    
        public void OnPointerUp(PointerEventData eventData)
        {
            if (mainMenuManager == null)
                return;
    
            if (startDragPoint.ContainsKey(eventData.pointerId))
            {
                float dragX = eventData.position.x - startDragPoint[eventData.pointerId].x;
                float dragY = eventData.position.y - startDragPoint[eventData.pointerId].y;
                
                // The horizontal distance must outweigh the vertical one and exceed a tenth of the
                // screen width. On a 1080-wide screen, a swipe 150 right and 40 up passes the 108
                // threshold and calls SwapPanel(true).
                if (Mathf.Abs(dragX) > Mathf.Abs(dragY) && Mathf.Abs(dragX) > 0.1f * Screen.width)
                {
                    //Swap panel if drag was opposite of the panel in view
                    mainMenuManager.SwapPanel(dragX > 0);
                }
                // The entry is removed whether or not a swap happened, so the next press starts
                // fresh.
                startDragPoint.Remove(eventData.pointerId);
            }
        }
    }
}
