/*
 * Flashes an object's renderers between a highlight tint and their own tint a set number of times.
 * Start collects the object's own renderer, or all child renderers when it has none. Blink
 * snapshots the current tints and runs a coroutine that alternates colours every blinkTime
 * seconds, then restores the snapshot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SummonersLeague{
public class BlinkerCard : MonoBehaviour
{ 
    public uint numberOfBlinks = 3;
    public float blinkTime = 0.15f;
    public Color highlightColor = Color.red;

    protected List<Renderer> renderers;
    public bool isBlinking;
    protected List<Color> normalColors;

    void Start()
    {
        renderers = new List<Renderer>();
        normalColors = new List<Color>();
        Renderer r = null;
        r = GetComponent<Renderer>();
        if (r != null)
        {
            renderers.Add(r);
        }
        else
        {
            renderers.AddRange(GetComponentsInChildren<Renderer>());
        }
    }

    #region EffectManager
    public void Blink()
    {
        // A renderer already showing highlightColor means a blink is in progress, so a second call
        // is ignored rather than snapshotting the highlight as the normal colour.
        foreach(Renderer r in renderers)
        {
            if (r.material.GetColor(Utils.Hashes._TintColor) == highlightColor)
                return; //escape if this object is already blinking
        }
        if (renderers.Count > 0)
        {
            AssignNormalColors();
            StartCoroutine("BlinkCoroutine");
        }
    }

    IEnumerator BlinkCoroutine()
    {
        bool currentlyHighlighted = false;
        isBlinking = true;
        uint blinkCounter = 0;
        
        // The loop takes 2n − 1 steps, starting and ending highlighted: with the defaults, 3
        // blinks give on, off, on, off, on, taking 5 × 0.15 = 0.75 seconds before the final
        // restore.
        while (blinkCounter < numberOfBlinks * 2 - 1)
        {
            currentlyHighlighted = !currentlyHighlighted;
            if (currentlyHighlighted)
            {
                SetHighlightColor();
            }
            else
            {
                SetNormalColor();
            }
            yield return Utils.Yielder.WaitForSeconds(blinkTime);
            blinkCounter++;
        }
        isBlinking = false;
        SetNormalColor();
    }

    void SetHighlightColor()
    {
        foreach (Renderer r in renderers)
        {
            r.material.SetColor(Utils.Hashes._TintColor, highlightColor);
        }
    }

    void SetNormalColor()
    {
        for(int i = 0; i < renderers.Count; i++)
        {
            if (i > normalColors.Count)
                break;
            renderers[i].material.SetColor(Utils.Hashes._TintColor, normalColors[i]);
        }
    }

    void AssignNormalColors()
    {
        normalColors.Clear();
        foreach (Renderer r in renderers)
        {
            normalColors.Add(r.material.GetColor(Utils.Hashes._TintColor));
        }
    }
    #endregion
}
}
