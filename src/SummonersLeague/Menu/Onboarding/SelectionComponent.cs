/*
 * Step panel for the design, color and equipment steps. When Start triggers OnTypeUpdated, it
 * empties its grid, spawns one Selection button for each option of its PanelType, lays them out in
 * a single row and subscribes to each button. A press becomes the matching OnboardingManager
 * setter call, which updates the summoner preview and saves the choice. The panel itself keeps no
 * record of what was picked.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SummonersLeague.Menu.Onboarding
{
    public class SelectionComponent : ComponentPanel
    {
        [SerializeField] protected Grid selectionGrid;
        [SerializeField] protected Selection selectionPrefab;

        protected override void OnTypeUpdated()
        {
            // Clearing first keeps a rebuild from adding buttons beside old ones; the name step
            // and None fall to default and leave the grid empty.
            selectionGrid.Clear();
            switch (PanelType)
            {
                case ComponentPanel.Type.WizardDesign:
                    CreateWizardDesignGrid();
                    break;
                case ComponentPanel.Type.WizardColors:
                    CreateWizardColorGrid();
                    break;
                case ComponentPanel.Type.WizardEquipment:
                    CreateWizardEquipmentGrid();
                    break;
                default:
                    break;
            }
        }

        private void CreateWizardDesignGrid()
        {
            // The order of this list is the order of the buttons in the row.
            List<Selection.Type> selections = new List<Selection.Type>();
            selections.Add(Selection.Type.Design_HatCape);
            selections.Add(Selection.Type.Design_NoHat);
            selections.Add(Selection.Type.Design_NoCape);

            CreateGrid(selections);
        }

        private void CreateWizardColorGrid()
        {
            List<Selection.Type> selections = new List<Selection.Type>();
            selections.Add(Selection.Type.Color_Blue);
            selections.Add(Selection.Type.Color_Green);
            selections.Add(Selection.Type.Color_Red);

            CreateGrid(selections);
        }

        private void CreateWizardEquipmentGrid()
        {
            List<Selection.Type> selections = new List<Selection.Type>();
            selections.Add(Selection.Type.Equipment_Ring);
            selections.Add(Selection.Type.Equipment_Staff);
            selections.Add(Selection.Type.Equipment_Sword);

            CreateGrid(selections);
        }

        private void CreateGrid(List<Selection.Type> selections)
        {
            // For each entry, the grid creates a child from the prefab's RectTransform and calls
            // the lambda with the new Selection and its type. Setting the type writes the label,
            // and the subscription routes presses to OnButtonPress.
            selectionGrid.CreateChildren<Selection, Selection.Type>(
                selectionPrefab.GetComponent<RectTransform>(),
                selections,
                (Selection selection, Selection.Type selectionType) =>
                {
                    selection.SelectionType = selectionType;
                    selection.onButtonClick += OnButtonPress;
                });

            // Settings are replaced on every build, and UpdateGrid is then called with the new
            // children already in the grid.
            selectionGrid.Settings = new Grid.GridSettings
            {
                numberOfColumns = 0,
                numberOfRows = 1,
                rightOriented = false,
                topOriented = true,
            };
            selectionGrid.UpdateGrid();
        }

        /// <summary>
        /// Maps a button's type to the manager setter with the matching SummonerDesigner or
        /// Equipment value through the static Instance, so an OnboardingManager must have run Awake
        /// before any press.
        /// </summary>
        private void OnButtonPress(Selection.Type selectionType)
        {
            switch (selectionType)
            {
                case Selection.Type.Design_NoHat:
                    OnboardingManager.Instance.SetWizardDesign((int)SummonerDesigner.Design.NoHat);
                    break;
                case Selection.Type.Design_HatCape:
                    OnboardingManager.Instance.SetWizardDesign((int)SummonerDesigner.Design.Complete);
                    break;
                case Selection.Type.Design_NoCape:
                    OnboardingManager.Instance.SetWizardDesign((int)SummonerDesigner.Design.NoCape);
                    break;
                // Passes a plain 0, which the manager's analytics label reports as Regular because
                // that code only checks the sign.
                case Selection.Type.Design_NoHatOrCape:
                    OnboardingManager.Instance.SetWizardDesign(0);
                    break;
                case Selection.Type.Color_Blue:
                    OnboardingManager.Instance.SetWizardColor((int)SummonerDesigner.Color.Blue);
                    break;
                case Selection.Type.Color_Green:
                    OnboardingManager.Instance.SetWizardColor((int)SummonerDesigner.Color.Green);
                    break;
                case Selection.Type.Color_Red:
                    OnboardingManager.Instance.SetWizardColor((int)SummonerDesigner.Color.Red);
                    break;
                case Selection.Type.Equipment_Ring:
                    OnboardingManager.Instance.SetWizardEquipment(OnboardingManager.Equipment.Ring);
                    break;
                case Selection.Type.Equipment_Staff:
                    OnboardingManager.Instance.SetWizardEquipment(OnboardingManager.Equipment.Staff);
                    break;
                case Selection.Type.Equipment_Sword:
                    OnboardingManager.Instance.SetWizardEquipment(OnboardingManager.Equipment.Sword);
                    break;
                default:
                    break;
            }
        }
    }
}
