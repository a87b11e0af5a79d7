/*
 * Hosts the onboarding step panels and slides between them. SetupOnboarding builds one panel per
 * step type, all hidden and stretched over the parent, then advances to step 0, which appears at
 * once without a slide. OnNext and OnBack change CurrentComponentID. Its setter ignores requests
 * below 0, finalizes onboarding past the last step and otherwise starts MovePanels through the
 * coroutine wrapper. While a slide runs, its target sits in _nextComponent and any further request
 * waits in _queuedComponent. The slide's callback hides the old panel, commits the target and then
 * applies the queued request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SummonersLeague.Menu.Onboarding
{
    public class SelectionScreen : MonoBehaviour
    {
		/// <summary>
		/// Multiplies the slide's time step: 1 finishes a slide in about one second, and 2 in about
		/// half a second.
		/// </summary>
		[SerializeField] private float panelMoveSpeed = 1f;

		[Header("Component prefabs")]
        [SerializeField] private ComponentPanel selectionComponentPrefab;
        [SerializeField] private ComponentPanel stringInputComponentPrefab;

		[Header("Component settings")]
        [SerializeField] private Transform componentPanelParent;
        /// <summary>
        /// Gap added to a panel's width, so the incoming panel starts one width plus this gap to
        /// the side.
        /// </summary>
        [SerializeField] private float componentOffset;

		[Header("Other")]
        [SerializeField] private OnboardingManager onboardingManager;

        /// <summary>
        /// -1 means no step is shown yet; the first OnNext turns it into 0.
        /// </summary>
        private int _currentComponentID = -1;
		/// <summary>
		/// Target of the slide in progress, or null when no slide runs.
		/// </summary>
		private System.Nullable<int> _nextComponent;
        /// <summary>
        /// Only the latest request made during a slide is kept; earlier ones are overwritten.
        /// </summary>
        private System.Nullable<int> _queuedComponent;

        private CoroutineWrapper swapRoutine;
        private List<ComponentPanel> componentList = new List<ComponentPanel>();
        private delegate void OnTargetReached(ComponentPanel oldPanel, ComponentPanel newPanel);

        private int CurrentComponentID
        {
            get 
            {
                return _currentComponentID;
            }
            set
            {
                SetCurrentComponent(value);
            }
        }

        /// <summary>
        /// Re-enabling jumps to the first step, but only after setup has run. A slide that
        /// disabling cut short is started again first, since its callback never ran.
        /// </summary>
        private void OnEnable()
        {
            if (initialized)
            {
                if (_nextComponent.HasValue)
                {
                    int cutComponent = _nextComponent.Value;
                    _nextComponent = null;
                    CurrentComponentID = cutComponent;
                }
                // If a slide was just restarted above, this request is queued and takes effect
                // when that slide ends.
                CurrentComponentID = 0;
            }
        }

        private void Awake()
        {
            swapRoutine = new CoroutineWrapper(this);
        }

        /// <summary>
        /// Stays false until Start or SetupOnboarding runs, so the OnEnable that comes before them
        /// does not jump to step 0.
        /// </summary>
        private bool initialized = false;

		// Use this for initialization
		void Start ()
        {
            initialized = true;
		}

        public void SetupOnboarding(List<ComponentPanel.Type> componentPanels)
        {
            foreach (var componentPanel in componentPanels)
            {
                var newObject = InstantiateComponentPanel(componentPanel);
                newObject.transform.localScale = Vector3.one;
                // Full-stretch anchors with zero offsets make each panel fill
                // componentPanelParent.
                newObject.Rect.anchorMin = Vector2.zero;
                newObject.Rect.offsetMin = Vector2.zero;
                newObject.Rect.anchorMax = Vector2.one;
                newObject.Rect.offsetMax = Vector2.zero;

                // The type must be set before the first activation, because the panel reads it
                // only in its Start.
                newObject.PanelType = componentPanel;
                newObject.gameObject.SetActive(false);
                newObject.name = componentPanel.ToString();
                componentList.Add(newObject);
            }
            initialized = true;
            // Moves the ID from -1 to 0; with no current panel yet, the setter shows step 0
            // directly.
            OnNext();
        }

        public void OnBack()
        {
            CurrentComponentID--;
        }

        public void OnNext()
        {
            CurrentComponentID++;
        }

        private void SetCurrentComponent(int componentID)
        {
            // Requests below 0 are ignored, so OnBack on the first step does nothing.
            if (componentID < 0)
            {
                componentID = 0;
                return;
            }
            else if(componentID > componentList.Count - 1)
            {
                onboardingManager.FinalizeOnboarding(true);
                return;
            }
			else if (!_nextComponent.HasValue)
			{
                // Reached only when no slide is running; a request for the step already shown is
                // dropped.
                if (componentID == CurrentComponentID)
                    return;
                else if (CurrentComponentID >= 0 && CurrentComponentID < componentList.Count)
                {
					_nextComponent = componentID;
                    // The third argument is true when moving forward, which makes the new panel
                    // enter from the right.
                    swapRoutine.Start(MovePanels(componentList[CurrentComponentID], componentList[_nextComponent.Value], _nextComponent != null && CurrentComponentID < _nextComponent, panelMoveSpeed, (ComponentPanel oldPanel, ComponentPanel newPanel) =>
                    {
                        // CurrentComponentID still names the old panel here, because the target is
                        // committed only on the next lines.
                        componentList[CurrentComponentID].gameObject.SetActive(false);
						if(_nextComponent.HasValue)
						{
							_currentComponentID = _nextComponent.Value;
							_nextComponent = null;
						}
                        // The queued request goes through the setter, so it may start another
                        // slide.
                        if(_queuedComponent.HasValue)
                        {
                            CurrentComponentID = _queuedComponent.Value;
                            _queuedComponent = null;
                        }
                    }));
                }
				else
				{
					// Taken when no step is shown yet (ID -1): the step appears without a slide,
					// and there is no old panel to hide.
					_currentComponentID = componentID;
				    componentList[componentID].gameObject.SetActive(true);
				}
            }
            else
            {
                _queuedComponent = componentID;
            }
		}

		private IEnumerator MovePanels(ComponentPanel oldPanel, ComponentPanel newPanel, bool moveToLeft, float speed, OnTargetReached onReachedTarget)
		{
			float direction = 1;
			if (!moveToLeft)
				direction = -1;

            // Example: a panel 800 wide with componentOffset 20, moving forward, puts the new
            // panel at x 820. Both panels then move by -820 on x, so the old one ends at -820 and
            // the new one at 0.
            float panelWidth = Mathf.Abs(oldPanel.Rect.rect.width) + componentOffset;
			newPanel.transform.localPosition = new Vector3(direction * panelWidth, oldPanel.transform.localPosition.y, oldPanel.transform.localPosition.z);
			// Only x changes, because the target keeps the old panel's y and z.
			Vector3 movementVector = new Vector3(0, oldPanel.transform.localPosition.y, oldPanel.transform.localPosition.z) - newPanel.transform.localPosition;
			newPanel.gameObject.SetActive(true);

			float epsilon = 0.001f;

			bool reachedTarget = false;
			float t = 0;

			Vector3 oldStartPos = oldPanel.transform.localPosition;
			Vector3 oldTargetPos = oldStartPos + movementVector;
			Vector3 newStartPos = newPanel.transform.localPosition;
			Vector3 newTargetPos = newStartPos + movementVector;

			while (!reachedTarget)
			{
				// Yielding first means the first movement happens on the next frame.
				yield return null;
				// Lerp clamps t at 1, so once t passes 1 both panels sit on their targets and the
				// epsilon check ends the loop.
				t += Time.deltaTime * speed;
				oldPanel.transform.localPosition = Vector3.Lerp(oldStartPos, oldTargetPos, t);
				newPanel.transform.localPosition = Vector3.Lerp(newStartPos, newTargetPos, t);

				if ((newPanel.transform.localPosition - newTargetPos).magnitude < epsilon)
				{
					newPanel.transform.localPosition = newTargetPos;
					oldPanel.transform.localPosition = oldTargetPos;
					reachedTarget = true;
				}
			}
			if (onReachedTarget != null)
			{
				// The callback runs only after both panels have been snapped to their targets.
				onReachedTarget(oldPanel, newPanel);
			}
		}

		/// <summary>
		/// The three choice steps share the selection prefab and the name step uses the string
		/// input prefab; None, or any other value, returns null.
		/// </summary>
		private ComponentPanel InstantiateComponentPanel(ComponentPanel.Type type)
		{
			ComponentPanel panel = null;
			switch (type)
			{
				case ComponentPanel.Type.WizardDesign:
				case ComponentPanel.Type.WizardColors:
				case ComponentPanel.Type.WizardEquipment:
					{
                        panel = Instantiate<ComponentPanel>(selectionComponentPrefab, componentPanelParent.transform);
						break;
					}
				case ComponentPanel.Type.WizardName:
					{
                        panel = Instantiate<ComponentPanel>(stringInputComponentPrefab, componentPanelParent.transform);
						break;
					}
				case ComponentPanel.Type.None:
				default:
					break;
			}
			return panel;
		}
    }
}
