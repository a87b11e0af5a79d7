/*
 * Hosts stacked overlay panels under overlayCanvas. Show reparents a panel, stretches it to fill
 * the canvas and activates this object when the first panel arrives. Close destroys the most
 * recently shown panel and, once none remain, hides the overlay and raises the static OnClosed
 * event. IsOpen is static and shared by every instance.
 */
using SummonersLeague.Menu;
using System.Collections.Generic;
using UnityEngine;

public class Overlay : MonoBehaviour
{
    public RectTransform overlayCanvas;

    private static bool isOpen = false;

    public static bool IsOpen
    {
        get { 
            return isOpen; 
        }
        private set {
            isOpen = value;
        }
    }

    public static event System.Action OnClosed;

    private List<GameObject> overlayChildren = new List<GameObject>();

    public void Show(RectTransform child)
    {
        // Only the first panel turns the overlay on; later panels stack on top of it.
        if (overlayChildren.Count <= 0) {
            gameObject.SetActive(true);
        }
        overlayChildren.Add(child.gameObject);
        child.SetParent(overlayCanvas);
        child.anchorMin = Vector2.zero;
        child.anchorMax = Vector2.one;
        child.localScale = Vector3.one;
        child.anchoredPosition3D = Vector3.zero;
        child.offsetMax = Vector2.zero;
        child.offsetMin = Vector2.zero;
        IsOpen = true;
    }

    public void Close()
    {
        IsOpen = false;
        // Last in, first out: the newest panel is removed and destroyed first.
        if (overlayChildren.Count > 0)
        {
            GameObject obj = overlayChildren[overlayChildren.Count - 1];
            overlayChildren.RemoveAt(overlayChildren.Count - 1);
            Destroy(obj);
        }

        if (overlayChildren.Count <= 0)
        {
            gameObject.SetActive(false);
            if (Overlay.OnClosed != null)
                Overlay.OnClosed();
        }
    }
}
