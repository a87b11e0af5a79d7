/*
 * Keeps each renderer's starting tint and rewrites it as that base color multiplied by a current
 * tint, with the alpha scaled by a separate transparency. The lasting modifier color and
 * transparency are stored in fields. Each blink step, SetModifierColor and SetTransparency all
 * redraw through SetColor, so a blink always falls back to the current modifier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SummonersLeague.Utils;

namespace SummonersLeague.Creatures
{
    /// <summary>
    /// Tints the renderers under it over the colors they had at start: a short blink of
    /// highlightColor (on damage), a lasting modifier color (frozen) and a transparency (stealthed).
    /// </summary>
    public class Blinker : MonoBehaviour
    {
        public uint numberOfBlinks = 2;
        public float blinkTime = 0.1f;
        public Color highlightColor = Color.red;

        protected List<Renderer> renderers = new List<Renderer>();
        protected List<Color> normalColors = new List<Color>();
        protected Color modifierColor = Color.white;
        protected float transparency = 1f;
        private CoroutineWrapper blinkRoutine;

        private void Awake()
        {
            // renderers and normalColors are parallel lists filled in one pass, and SetColor pairs
            // them by index.
            renderers.AddRange(GetComponentsInChildren<Renderer>());
            foreach (Renderer r in renderers)
            {
                normalColors.Add(r.material.GetColor(Hashes._TintColor));
            }
            blinkRoutine = new CoroutineWrapper(this);
        }

        public void Blink()
        {
            // Coroutines cannot start on an inactive object, so an inactive blinker skips the
            // blink.
            if (isActiveAndEnabled)
                blinkRoutine.Start(BlinkRoutine(), null, () => SetColor(modifierColor));
        }

        public void SetModifierColor(Color color)
        {
            modifierColor = color;
            SetColor(modifierColor);
        }

        public void ResetModifier()
        {
            SetModifierColor(Color.white);
        }

        public void SetTransparency(float alpha)
        {
            transparency = alpha;
            SetColor(modifierColor);
        }

        private IEnumerator BlinkRoutine()
        {
            // With the defaults, two blinks of 0.1 s on and 0.1 s off take 0.4 s in all.
            for (uint i = 0; i < numberOfBlinks; i++)
            {
                SetColor(highlightColor);
                yield return Yielder.WaitForSeconds(blinkTime);
                SetColor(modifierColor);
                yield return Yielder.WaitForSeconds(blinkTime);
            }
        }

        private void SetColor(Color tint)
        {
            for (int i = 0; i < renderers.Count; i++)
            {
                // The tint's own alpha is ignored: a base alpha of 0.8 with transparency 0.5 gives
                // 0.4, whatever the tint.
                Color color = normalColors[i] * tint;
                color.a = normalColors[i].a * transparency;
                renderers[i].material.SetColor(Hashes._TintColor, color);
            }
        }
    }
}
