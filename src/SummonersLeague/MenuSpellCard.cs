/*
 * Shows one spell as a selectable card in a menu. SetCard loads its sprite, a press toggles it
 * active and fires the activation callbacks, and a short-lived info button appears below or above
 * it. Three materials shared by all cards give the selected, unselected and locked looks, and a
 * locked card ignores toggles. Listeners subscribe through events that ignore a handler already
 * added. SetInternalOffset fits the card, its highlight and the info buttons into a slot whose
 * aspect differs from the prefab's.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SummonersLeague.Utils;

namespace SummonersLeague {
public class MenuSpellCard : MonoBehaviour {

#region Connections
    public Image spellCardImage = null;
    [SerializeField]
    protected Button infoButton_Below = null;
    [SerializeField]
    protected Button infoButton_Above = null;
    /// <summary>
    /// Whichever of the two buttons SetInfoButtonOrientation chose; Awake sets it to the one below.
    /// </summary>
    protected Button infoButton;
    [SerializeField]
    protected Image backglow = null;
    [SerializeField]
    protected Image border = null;
    [SerializeField]
    protected Sprite placeholder = null;
#endregion

    /// <summary>
    /// Stays -1 until SetCard runs; the property setter goes through SetCard so the sprite follows
    /// the id.
    /// </summary>
    protected int id = -1;
    public int ID
    {
        get { return id; }
        set { SetCard(value); }
    }

    protected bool active = false;
    public bool Active { get{ return active; } }

    protected bool pressed = false;
    protected bool locked = false;
    public bool Locked { get{ return locked; } }

    /// <summary>
    /// SetColor(Color) also compares against this to choose the unselected material.
    /// </summary>
    public Color unselectedColor = new Color(0.5f, 0.5f, 0.5f);
    public Color normalColor = Color.white;

    protected CoroutineWrapper infoButtonCloseRoutine;
    /// <summary>
    /// Seconds the info button stays up after a press before the coroutine hides it.
    /// </summary>
    protected static float InfoButtonCloseRoutineTime = 3;

    // Callbacks
    protected OnSpellActivated _onSpellActivatedCallback;
    protected OnSpellDeactivated _onSpellDeactivatedCallback;
    protected OnSpellSelected _onSpellSelectedCallback;
    protected OnInfoButtonPressed _onInfoButtonPressedCallback;
    protected IsInfoButtonOutOfView _isInfoButtonOutOfViewCallback;

    public delegate void OnSpellActivated(int id);
    public delegate void OnSpellDeactivated(int id);
    public delegate void OnSpellSelected(MenuSpellCard spellCard);
    public delegate void OnInfoButtonPressed(int id);
    public delegate bool IsInfoButtonOutOfView(RectTransform rectTransform);

    #region Materials
    /// <summary>
    /// Static: each is built once from the first card to wake, using that card's colours, and then
    /// shared by every card.
    /// </summary>
    private static Material unselectedMaterial;
    private static Material selectedMaterial;
    private static Material lockedMaterial;
    #endregion

    #region Callbacks
    public event OnSpellActivated OnSpellActivatedCallback
    {
        add
        {
            // Skips a handler already in the invocation list, so subscribing twice still calls it
            // once per event; the other four events follow the same rule.
            if (_onSpellActivatedCallback == null ||
                !_onSpellActivatedCallback.GetInvocationList().Contains(value))
            {
                _onSpellActivatedCallback += value;
            }
        }
        remove
        {
            _onSpellActivatedCallback -= value;
        }
    }

    public event OnSpellDeactivated OnSpellDeactivatedCallback
    {
        add
        {
            if (_onSpellDeactivatedCallback == null ||
                !_onSpellDeactivatedCallback.GetInvocationList().Contains(value))
            {
                _onSpellDeactivatedCallback += value;
            }
        }
        remove
        {
            _onSpellDeactivatedCallback -= value;
        }
    }

    public event OnSpellSelected OnSpellSelectedCallback
    {
        add
        {
            if (_onSpellSelectedCallback == null ||
                !_onSpellSelectedCallback.GetInvocationList().Contains(value))
            {
                _onSpellSelectedCallback += value;
            }
        }
        remove
        {
            _onSpellSelectedCallback -= value;
        }
    }

    public event OnInfoButtonPressed OnInfoButtonPressedCallback
    {
        add
        {
            if (_onInfoButtonPressedCallback == null ||
                !_onInfoButtonPressedCallback.GetInvocationList().Contains(value))
            {
                _onInfoButtonPressedCallback += value;
            }
        }
        remove
        {
            _onInfoButtonPressedCallback -= value;
        }
    }

    public event IsInfoButtonOutOfView IsInfoButtonOutOfViewCallback
    {
        add
        {
            if (_isInfoButtonOutOfViewCallback == null ||
                !_isInfoButtonOutOfViewCallback.GetInvocationList().Contains(value))
            {
                _isInfoButtonOutOfViewCallback += value;
            }
        }
        remove
        {
            _isInfoButtonOutOfViewCallback -= value;
        }
    }
    #endregion

    private void Awake()
    {
        // Also hides both info buttons, so none shows until a press.
        SetInfoButtonOrientation(false);

        // Disable selection
        backglow.gameObject.SetActive(false);
        border.gameObject.SetActive(false);

        infoButtonCloseRoutine = new CoroutineWrapper(this);

        // Materials
        if (unselectedMaterial == null)
        {
            // Grey tint with desaturation 1. The selected material pairs desaturation 1 with the
            // normal colour, and the locked one pairs desaturation 0 with the grey tint.
            unselectedMaterial = new Material(spellCardImage.material);
            unselectedMaterial.SetFloat(Hashes._Desaturation, 1);
            unselectedMaterial.SetColor(Hashes._Color, unselectedColor);
        }

        if (selectedMaterial == null)
        {
            selectedMaterial = new Material(spellCardImage.material);
            selectedMaterial.SetFloat(Hashes._Desaturation, 1);
            selectedMaterial.SetColor(Hashes._Color, normalColor);
        }

        if (lockedMaterial == null)
        {
            lockedMaterial = new Material(spellCardImage.material);
            lockedMaterial.SetFloat(Hashes._Desaturation, 0);
            lockedMaterial.SetColor(Hashes._Color, unselectedColor);
        }

        // Cards start in the selected look even though active is false.
        spellCardImage.material = selectedMaterial;
    }

    private void OnDisable()
    {
        infoButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Also renames the GameObject after the spell when the parser knows the id; a missing or null
    /// sprite falls back to the placeholder.
    /// </summary>
    public void SetCard(int id)
    {
        this.id = id;

        if (ProfileManager.Instance.xmlParser.Spells.ContainsKey(id))
        {
            this.name = "MenuSpellCard " + ProfileManager.Instance.xmlParser.Spells[id].name;
        }

        if (ResourceManager.Instance.SquareSpellSprites.ContainsKey(id) && ResourceManager.Instance.SquareSpellSprites[id] != null)
        {
            spellCardImage.sprite = ResourceManager.Instance.SquareSpellSprites[id];
        }
        else
        {
            spellCardImage.sprite = placeholder;
        }
    }

    public void SetInfoButtonOrientation(bool useAboveInfoButton)
    {
        if (useAboveInfoButton)
        {
            infoButton = infoButton_Above;
        }
        else
        {
            infoButton = infoButton_Below;
        }

        // Both buttons are hidden on a switch; ShowInfoButton later shows only the chosen one.
        infoButton_Above.gameObject.SetActive(false);
        infoButton_Below.gameObject.SetActive(false);
    }

// Methods Interface
    public void SetActive(bool active)
    {
        // A locked card keeps its state and raises no callback.
        if (locked) { return; }

        this.active = active;

        UpdateSpellCard();

        // One of the two callbacks fires on every call, even when the state did not change.
        if (active && _onSpellActivatedCallback != null) { _onSpellActivatedCallback.Invoke(id); }
        else if(!active && _onSpellDeactivatedCallback != null) { _onSpellDeactivatedCallback.Invoke(id); }
    }

    // Interface used by the Button to activate the spell sprite
    public void ToggleSpellCard()
    {
        SetActive(!active);
    }

    #region Button-Related Functions
    /// <summary>
    /// Order: toggle first, then report the card to the selected listener, then show the info
    /// button, which hides itself after InfoButtonCloseRoutineTime seconds.
    /// </summary>
    public void Pressed()
    {
        if (locked) { return; }

        SetActive(!active);

        _onSpellSelectedCallback.Invoke(this);

        pressed = true;

        ShowInfoButton(pressed);
    }

    public void UnsetPressed()
    {
        pressed = false;

        ShowInfoButton(false);
    }
    #endregion

    public void SetLocked(bool locked)
    {
        // Runs before locked is updated. Locking an active card therefore deactivates it and
        // raises the deactivation callback, while unlocking hits the early return in SetActive and
        // leaves the state as it was.
        SetActive(false);

        this.locked = locked;

        spellCardImage.material = locked ? lockedMaterial : selectedMaterial;

        // Disabling and re-enabling the Image makes it redraw with the swapped material;
        // SetColor(Color) does the same.
        spellCardImage.enabled = false;
        spellCardImage.enabled = true;
    }

// Helper Methods
    #region Info Button Functions
    protected void ShowInfoButton(bool show)
    {
        infoButton.gameObject.SetActive(show);

        if (show)
        {
            infoButtonCloseRoutine.Start(CloseInfoButtonRoutine(InfoButtonCloseRoutineTime));
        }
        else
        {
            infoButtonCloseRoutine.Stop();
        }
    }
    #endregion

    #region UpdateSpellCard Functions
    protected void UpdateSpellCard()
    {
        SetColor(active);

        ShowSelection(active);
    }

    protected void SetColor(Color color)
    {
        // Any colour other than unselectedColor, normalColor included, picks the selected
        // material.
        spellCardImage.material = (color == unselectedColor ? unselectedMaterial : selectedMaterial);

        spellCardImage.enabled = false;
        spellCardImage.enabled = true;
    }

    protected void SetColor(bool active)
    {
        // Unlike the Color overload, this swaps the material without toggling the Image.
        spellCardImage.material = (active ? selectedMaterial : unselectedMaterial);
    }
    #endregion

    #region Button-Related Functions
    public void OnInfoPressed()
    {
        // Listeners get the id before the info button is closed and pressed is cleared.
        if (_onInfoButtonPressedCallback != null) { _onInfoButtonPressedCallback.Invoke(id); }

        UnsetPressed();
    }
    #endregion

    #region Utility Functions
    protected void ShowSelection(bool selection)
    {
        backglow.gameObject.SetActive(selection);
        border.gameObject.SetActive(selection);
    }
    #endregion

    #region Coroutines
    protected System.Collections.IEnumerator CloseInfoButtonRoutine(float time)
    {
        // Hides the button only; pressed stays set until UnsetPressed.
        yield return Yielder.WaitForSeconds(time);

        infoButton.gameObject.SetActive(false);
    }

    #region Layout Editing Functions
    #region SetInternalOffset Overload Groups
    /// <summary>
    /// Treats the card's anchors as one of several equal vertical bands of its parent. prefabHeight
    /// / prefabWidth is the card's designed aspect, and the height left over in the band is split
    /// below and above the card by scale.
    /// </summary>
    public void SetInternalOffset (float prefabHeight, float prefabWidth)
    {
        RectTransform rect = GetComponent<RectTransform>();

        // Worked example: anchors 0.25 to 0.5 give span 4 and scalar 1, so scale = 1/3 and the
        // card is pinned a third of the way up its slot. A card covering the full height gives
        // span 1, its only slot, and is centred.
        int anchorsSpan = Mathf.RoundToInt(1f / (rect.anchorMax.y - rect.anchorMin.y));
        int anchorScalar = Mathf.RoundToInt(rect.anchorMin.y / (rect.anchorMax.y - rect.anchorMin.y));
        // With four bands, the bottom one (scalar 0) gives scale 0 and the top one (scalar 3)
        // gives 1.
        float scale = anchorsSpan > 1 ? (float)(anchorScalar) / (float)(anchorsSpan - 1) : 0.5f;

        // Set Pivot
        spellCardImage.rectTransform.pivot = new Vector2(spellCardImage.rectTransform.pivot.x, scale);
        backglow.rectTransform.pivot = new Vector2(backglow.rectTransform.pivot.x, scale);
        border.rectTransform.pivot = new Vector2(border.rectTransform.pivot.x, scale);

        // Set Offset Max
        float yOffsetMax = prefabHeight / prefabWidth * rect.rect.width;
        spellCardImage.rectTransform.offsetMax = new Vector2(0, -(rect.rect.height - yOffsetMax) * (1 - scale));
        backglow.rectTransform.offsetMax = new Vector2(0, -(rect.rect.height - yOffsetMax) * (1 - scale));
        border.rectTransform.offsetMax = new Vector2(0, -(rect.rect.height - yOffsetMax) * (1 - scale));

        // Set Offset Min
        spellCardImage.rectTransform.offsetMin = new Vector2(0, (rect.rect.height - yOffsetMax) * scale);
        backglow.rectTransform.offsetMin = new Vector2(0, (rect.rect.height - yOffsetMax) * scale);
        border.rectTransform.offsetMin = new Vector2(0, (rect.rect.height - yOffsetMax) * scale);

        // Info Buttons
        float infoButtonMinOffset = 1f - prefabHeight / prefabWidth / (rect.rect.height / rect.rect.width);
        RectTransform infoButtonBelowRect = infoButton_Below.GetComponent<RectTransform>();
                // The lower button's anchors move up by the spare share under the card, and the
                // upper button's move down by the share above it, so both stay beside the card's
                // edges.
                infoButtonBelowRect.anchorMin = new Vector2(
                    infoButtonBelowRect.anchorMin.x,
                    infoButtonBelowRect.anchorMin.y + infoButtonMinOffset * scale);
                infoButtonBelowRect.anchorMax = new Vector2(
                    infoButtonBelowRect.anchorMax.x,
                    infoButtonBelowRect.anchorMax.y + infoButtonMinOffset * scale);
        RectTransform infoButtonAboveRect = infoButton_Above.GetComponent<RectTransform>();
                infoButtonAboveRect.anchorMin = new Vector2(
                    infoButtonAboveRect.anchorMin.x,
                    infoButtonAboveRect.anchorMin.y - infoButtonMinOffset * (1 - scale));
                infoButtonAboveRect.anchorMax = new Vector2(
                    infoButtonAboveRect.anchorMax.x,
                    infoButtonAboveRect.anchorMax.y - infoButtonMinOffset * (1 - scale));
    }
    #endregion
    #endregion
    #endregion
};
}
