/*
 * Shows a placeholder chosen by the panel type and passes whatever is typed into the input field
 * to the onboarding manager as the wizard name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SummonersLeague.Menu.Onboarding
{
    public class StringInputComponent : ComponentPanel
 {
    [SerializeField]
    private Text placeholder;
    [SerializeField]
    private InputField inputField;

    #region ComponentPanel interface
    override protected void OnTypeUpdated()
    {
        switch (PanelType)
        {
            case Type.WizardName:
                placeholder.text = "Summoner Name";
                break;

            default:
            placeholder.text = "Enter Text";
                break;
        }
    }
    #endregion

    #region CallbackMethods
    /// <summary>
    /// Every call sends the field's full current text as the wizard name, whatever PanelType is
    /// set, so any panel wired to this callback replaces the stored name.
    /// </summary>
    public void OnTextUpdated()
    {
            OnboardingManager.Instance.SetWizardName(inputField.text);
    }
    #endregion

   }
}
