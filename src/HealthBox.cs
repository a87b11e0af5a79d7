/*
 * Colors one health division by its level and passes that color on to any end-cap sprites attached
 * to it. Level 0 or below is fully transparent, 1 is white, and 2 and up pick from the armor tint
 * list. A caller fades a box by calling BeginLerp with the old and new levels, then LerpToNewLevel
 * with a rising fraction, then EndLerp, which is the only place the stored level changes.
 */
using UnityEngine;
using System;
using Collections = System.Collections.Generic;

public class HealthBox : MonoBehaviour {
    [SerializeField]
    protected SpriteRenderer healthBoxSprite;

    [SerializeField]
    protected Collections.List<Color> armorTint = new Collections.List<Color>();

    protected Collections.List<SpriteRenderer> healthBoxEnds = new Collections.List<SpriteRenderer>();
    protected Int32 level = 1;

    public Int32 Level {
        get {
            return level;
        }
    }

    /// <summary>
    /// Recolors without storing the level; with an empty tint list, levels of 2 or more leave the
    /// colors as they were.
    /// </summary>
    public void SetHealthLevel(Int32 level) {
        if (level <= 0) {
            healthBoxSprite.color = GetLevelColor(level);
            foreach (SpriteRenderer s in healthBoxEnds) {
                s.color = healthBoxSprite.color;
            }
        } else if (level == 1) {
            healthBoxSprite.enabled = true;
            healthBoxSprite.color = GetLevelColor(level);
            foreach (SpriteRenderer s in healthBoxEnds) {
                healthBoxSprite.enabled = true;
                s.color = healthBoxSprite.color;
            }
        } else if (armorTint.Count > 0) {
            healthBoxSprite.color = GetLevelColor(level);
            foreach (SpriteRenderer s in healthBoxEnds) {
                s.color = healthBoxSprite.color;
            }
        }
    }

    private Color startColor = Color.white; 
    private Color endColor = Color.white;

    public void BeginLerp(Int32 newLevel, Int32 oldLevel) {
        startColor = GetLevelColor(oldLevel);
        endColor = GetLevelColor(newLevel);
        healthBoxSprite.enabled = true;
    }

    public void LerpToNewLevel(Single t) {
        healthBoxSprite.color = Color.Lerp(startColor,endColor,t);
        foreach (SpriteRenderer end in healthBoxEnds) end.color = healthBoxSprite.color;
    }

    public void EndLerp(Int32 newLevel) {
        level = newLevel;
        // Only exactly zero hides the sprite; the transparent color has already been applied by
        // the fade.
        if (newLevel == 0) healthBoxSprite.enabled = false;
    }

    protected Color GetLevelColor(Int32 level) {
        Color color = Color.white;
        if (level <= 0) {
            color = new Color(0.0f,0.0f,0.0f,0.0f);
        } else if (level == 1) {
            color = Color.white;
        } else if (armorTint.Count > 0) {
            // Level 2 maps to the first tint and higher levels clamp to the last, so with two
            // tints level 3 gives index 1 and level 5 gives min(3, 1) = 1.
            level = Math.Min(level - 2, armorTint.Count - 1);
            color = armorTint[level];
        }
        return color;
    }

    public void AddHealthBoxEnd(SpriteRenderer healthBoxEnd) {
        healthBoxEnds.Add(healthBoxEnd);
        // Reapplies the stored level so the new end sprite matches the box color at once.
        SetHealthLevel(level);
    }

    public void ClearHealthBoxEnds() {
        healthBoxEnds.Clear();
    }
}
