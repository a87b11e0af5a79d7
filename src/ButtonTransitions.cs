/*
 * Forwards pointer events to every listed ButtonTransitionImage, showing pressed sprites while a
 * press is held over the control. The pressed flag makes a held press show normal sprites on exit
 * and pressed sprites again on re-entry. Plain hovering changes nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonTransitions : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
	private List<ButtonTransitionImage> images = new List<ButtonTransitionImage>();
    private bool pressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;
        SetImagesPressed(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressed = false;
        SetImagesPressed(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(pressed)
            SetImagesPressed(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
       if(pressed)
            SetImagesPressed(false);
    }

    /// <summary>
    /// The parameter shadows the field, so only the argument decides which sprite each image gets.
    /// </summary>
    private void SetImagesPressed(bool pressed)
    {
        for(int i = 0; i < images.Count; i ++)
        {
            if(pressed)
                images[i].SetPressedSprite();
            else
                images[i].SetNormalSprite();
        }
    }
}
