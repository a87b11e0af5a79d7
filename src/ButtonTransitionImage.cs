/*
 * Swaps the sibling Image's sprite between two serialized sprites. Awake caches the Image, so the
 * setters work only after Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ButtonTransitionImage : MonoBehaviour
{
    [SerializeField]
    private Sprite normal;
    [SerializeField]
    private Sprite pressed;
    private Image image;

    private void Awake()
    {
        image = GetComponent<Image>();
    }

    public void SetNormalSprite()
    {
        image.sprite = normal;
    }

    public void SetPressedSprite()
    {
        image.sprite = pressed;
    }
}
