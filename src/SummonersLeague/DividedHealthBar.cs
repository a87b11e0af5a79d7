/*
 * Draws a row of HealthBox divisions for the Health component in a parent object and animates them
 * as that Health changes. Start finds the Health, and HookupToHealth sizes the bar and subscribes
 * to its health and max-health events. Each new health list is compared with the last target, and
 * the changed boxes are queued. One coroutine fades them one after another while curHealthList
 * follows what is shown. When every box has reached the same level the bar hides itself, after a
 * short delay once a match has started. Divisions and dividers are pooled, so resizing reuses and
 * deactivates objects.
 */
using System;
using System.Collections;
using Collections = System.Collections.Generic;

using UnityEngine;

using Yielder = SummonersLeague.Utils.Yielder;

namespace SummonersLeague {

public class DividedHealthBar : MonoBehaviour {

	[SerializeField]
	protected float healthBoxWidthScale = 2.0f;

	[SerializeField]
	protected SpriteRenderer frame; // The frame containing the health divisions

	[SerializeField]
	protected Transform healthBarParent; // Parent object of all the health divisions.

	[SerializeField]
	protected Transform dividerParent; // Parent object of all the dividers.

	[SerializeField]
	protected HealthBox healthDivisionPrefab; // prefab of a health division.

	[SerializeField]
	protected GameObject dividerPrefab; // Prefab of a divider

	[SerializeField]
	protected Transform lowerLeftLimit; // Used to determine scaling of health divisions

	[SerializeField]
	protected Transform upperRightLimit; // Used to determine scaling of health divisions

	[SerializeField]
	protected Transform leftHealthLimit; // Used to determine scaling of the frame.

	[SerializeField]
	protected Transform rightHealthLimit; // Used to determine scaling of the frame.

	[SerializeField]
	protected Transform leftEnd; // left end of the bar

	[SerializeField]
	protected Transform rightEnd; // right end of the bar

	[SerializeField]
	protected SpriteRenderer healthLeftEnd;

	[SerializeField]
	protected SpriteRenderer healthRightEnd;

	protected bool mySummoner = false;

	protected GameObject spell;

	protected Collections.List<HealthBox> healthDivisions = new Collections.List<HealthBox>();

	protected Collections.List<GameObject> dividers = new Collections.List<GameObject>();

	protected Vector3 offset = Vector3.zero;

	protected Vector3 dir = Vector3.left;

	/// <summary>
	/// The levels currently displayed, updated as each queued fade finishes; HideBarCheck reads it.
	/// </summary>
	private Collections.List<Int32> curHealthList = new Collections.List<Int32>();
	private CoroutineWrapper HealthWrapper;
	/// <summary>
	/// The fade in progress as a (division index, new level) pair; it stays set if the coroutine is
	/// stopped mid-fade, so the restarted coroutine finishes it first.
	/// </summary>
	private Pair<Int32,Int32> current;
	/// <summary>
	/// Pending fades, holding at most one entry per division index because of AddToQueue.
	/// </summary>
	private Collections.List<Pair<Int32,Int32>> queue = new Collections.List<Pair<Int32,Int32>>();
	/// <summary>
	/// The last health list received, used to decide which divisions changed.
	/// </summary>
	private Collections.List<Int32> targetHealth = new Collections.List<Int32>();

	protected CoroutineWrapper displayNewHealth;

	protected CoroutineWrapper delayRoutine;
	protected const float delayDeactivationTime = 0.4f;

	private float lerp = 0.0f;

	void Start () {
		Health CurHealth = GetComponentInParent<Health>();
		if (CurHealth != null) {
            delayRoutine = new CoroutineWrapper(this);
            Spell spell = CurHealth.GetComponent<Spell>();
			// Only a summoner belonging to the local player gets its bar moved along with the
			// spell in LateUpdate.
			if (spell != null && spell.Data == "Summoner") {
				if (spell.clientID == ProfileManager.Instance.playerNet.netId.Value) {
					mySummoner = true;
					this.spell = spell.gameObject;
					// The offset is measured once here; dir points right when the bar starts at an
					// x of zero or more, left otherwise.
					offset = transform.position - this.spell.transform.position;
					dir = transform.position.x >= 0.0f ? Vector3.right : Vector3.left;
				}
			}
			curHealthList = new Collections.List<Int32>(CurHealth.HealthList);
			HookupToHealth(CurHealth);
		}
	}

	/// <summary>
	/// The HealthCallback subscription binds the list overload of SetHealth, because that event
	/// passes a list, while the first call uses the int overload to show or hide the bar by count.
	/// </summary>
	public void HookupToHealth(Health health) {
		SetupHealthbar(health.MaxHealth);
		SetHealth(health.CurHealth,health.MaxHealth);
		health.HealthCallback += SetHealth;
		health.MaxHealthCallback += SetupHealthbar;
	}

	/// <summary>
	/// Turns the bar toward the camera at the bar's own height, so only the yaw changes and the bar
	/// never tilts.
	/// </summary>
	private void LateUpdate() {
		Vector3 cameraPos = Camera.main.transform.position;
		cameraPos.y = transform.position.y;
		transform.LookAt(cameraPos);
		if (mySummoner) {
			// Keeps the owner's bar three units along dir beyond its starting offset from the
			// spell.
			transform.position = spell.transform.position + offset + dir * 3.0f;
		}
	}

	protected void SetHealth(Collections.List<int> health) {
		if (health.Count != healthDivisions.Count) {
			SetupHealthbar(health.Count);
		}
		// Pads the shown and target lists when the bar grows, counting new divisions as level 1 so
		// they fade from white.
		for (int i=curHealthList.Count;i<health.Count;++i) {
			curHealthList.Add(1);
		}
		for (int i=targetHealth.Count;i<health.Count;++i) {
			targetHealth.Add(curHealthList[i]);
		}
		// Stopping the pending deactivation keeps an earlier hide from firing during this update.
		delayRoutine.Stop();
		gameObject.SetActive(true);
		HandleHealthUpdate(health);
	}

	protected void HandleHealthUpdate(Collections.List<int> health) {
		if (HealthWrapper == null) {
			HealthWrapper = new CoroutineWrapper(this);
		}
		// Rises are queued first, from the right end, then drops from the left end; going from
		// [1,1,2] to [0,1,3] queues index 2 and then index 0.
		for (int i=health.Count-1;i>=0;--i) {
			if (targetHealth[i] < health[i]) {
				AddToQueue(new Pair<Int32,Int32>(i,health[i]));
			}
		}
		for (int i=0;i<health.Count;++i) {
			if (targetHealth[i] > health[i]) {
				AddToQueue(new Pair<Int32,Int32>(i,health[i]));
			}
		}
		targetHealth = new Collections.List<int>(health);
		// A fade cut short here is replayed from t of zero by the new coroutine, since current is
		// still set and BeginLerp is skipped.
		HealthWrapper.Stop();
		HealthWrapper.Start(UpdateToNewHealth(0.1f));
    }

    protected IEnumerator UpdateToNewHealth(float swapTime) {
        // With the 0.1 second swap time the speed is 10, so each division takes about a tenth of a
        // second and divisions change one at a time.
        float speed = 1.0f/swapTime;
        while (queue.Count > 0 || current != null) {
            if (current == null) {
                current = queue[0];
                queue.RemoveAt(0);
                healthDivisions[current.First].BeginLerp(current.Second,curHealthList[current.First]);
            }
            if (speed > 0.0f) {
                yield return SwapRoutine(healthDivisions[current.First],speed);
            }
            healthDivisions[current.First].EndLerp(current.Second);
            curHealthList[current.First] = current.Second;
            current = null;
        }
        HideBarCheck();
    }

    protected IEnumerator SwapRoutine(HealthBox box,float speed) {
        lerp = 0.0f;
        // The last step may push lerp past 1; Color.Lerp clamps t, so the box lands on the end
        // color.
        while (lerp < 1.0f) {
            lerp += Time.deltaTime*speed;
            box.LerpToNewLevel(lerp);
            yield return null;
        }
    }

    /// <summary>
    /// A newer target for the same division replaces the pending one and moves to the back, so the
    /// box fades straight to its latest level.
    /// </summary>
    protected void AddToQueue(Pair<Int32,Int32> pair) {
        Int32 i = -1;
        for (Int32 j=0;j<queue.Count;++j) {
            if (queue[j].First == pair.First) {
                i = j;
                break;
            }
        }
        if (i > -1) {
            queue.RemoveAt(i);
        }
        queue.Add(pair);
    }

    protected void SetHealth(int health,int maxHealth) {
        // An empty or full bar is hidden; otherwise divisions past the current count are
        // deactivated.
        if (health <= 0 || health >= maxHealth) {
            gameObject.SetActive(false);
        } else {
            gameObject.SetActive(true);
            for (int i=0;i<healthDivisions.Count;++i) {
                healthDivisions[i].gameObject.SetActive(i < health);
            }
        }
    }

    protected void SetHealthDivision(int index, int value) {
        if (index >= healthDivisions.Count) return;
        healthDivisions[index].SetHealthLevel(value);
    }

    /// <summary>
    /// Example: four divisions, a limit height of 0.5 and the default width scale of 2 give a total
    /// width of 4. With a frame width of 2 the frame scales by 2 and each box by 0.25 times 2 =
    /// 0.5. Box centers sit at -1.5, -0.5, 0.5 and 1.5, with dividers at -1, 0 and 1.
    /// </summary>
    protected void SetupHealthbar(int numberOfDivisions) {
        SetNumberOfHealthDivisions(numberOfDivisions);
        SetNumberOfDividers(numberOfDivisions-1);
        // Zero divisions still runs the pool sizing above, which deactivates every division and
        // divider, but skips the layout.
        if (numberOfDivisions == 0) return;

        // The end offsets are read before the frame is rescaled and reapplied after it, so each
        // end keeps the same offset from its limit transform.
        Vector3 leftOffset = leftEnd.position - lowerLeftLimit.position;
        Vector3 rightOffset = rightEnd.position - upperRightLimit.position;

        float boxWidth = 1.0f/((float) numberOfDivisions);

        float height = Mathf.Abs(lowerLeftLimit.localPosition.y - upperRightLimit.localPosition.y);

        float totalBarWidth = healthBoxWidthScale*height*numberOfDivisions;

        float frameWidth = Mathf.Abs(leftHealthLimit.localPosition.x - rightHealthLimit.localPosition.x);

        float frameScaling = totalBarWidth/frameWidth;

        frame.transform.localScale = new Vector3(frameScaling,1.0f,1.0f);

        boxWidth *= frameScaling;

        leftEnd.position = lowerLeftLimit.position + leftOffset;
        rightEnd.position = upperRightLimit.position + rightOffset;

        float boxOffset = totalBarWidth/((float) numberOfDivisions);

        for (int i=0;i<numberOfDivisions;++i) {
            healthDivisions[i].transform.localPosition = new Vector3(boxOffset*(float) i - totalBarWidth/2.0f + boxOffset/2.0f,0.0f,0.0f);
            healthDivisions[i].transform.localScale = new Vector3(boxWidth,1.0f,1.0f);
            healthDivisions[i].transform.localRotation = Quaternion.identity;
            if (i > 0) {
                dividers[i-1].transform.localPosition = new Vector3(boxOffset*(float) i - totalBarWidth/2.0f,0.0f,0.0f);
                dividers[i-1].transform.localScale = Vector3.one;
                dividers[i-1].transform.localRotation = Quaternion.identity;
            }
        }
    }

    protected void HideBarCheck() {
        Boolean sameLevel = true;
        // Fewer than two entries count as the same level, so an empty or single-division bar hides
        // too.
        for (Int32 i=0;i<curHealthList.Count-1;++i) {
            if (curHealthList[i] != curHealthList[i+1]) {
                sameLevel = false;
                break;
            }
        }
        if (sameLevel) {
            if (GameManager.Instance.matchStarted) {
                delayRoutine.Start(DelayedDeactivation(delayDeactivationTime));
            } else {
                gameObject.SetActive(false);
            }
        }
    }

    protected IEnumerator DelayedDeactivation(float time) {
        yield return Yielder.WaitForSeconds(time);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// End caps are removed from every division first, so only the new first and last divisions
    /// carry them; with one division both ends go on division 0.
    /// </summary>
    protected void SetNumberOfHealthDivisions(int numberOfDivisions) {
        for (int i=0;i<healthDivisions.Count;++i) {
            healthDivisions[i].ClearHealthBoxEnds();
        }
        for (int i=healthDivisions.Count;i<numberOfDivisions;++i) {
            // The pool only grows; surplus divisions are deactivated below rather than removed.
            healthDivisions.Add(Instantiate(healthDivisionPrefab,healthBarParent));
        }
        for (int i=0;i<healthDivisions.Count;++i) {
            healthDivisions[i].gameObject.SetActive(i < numberOfDivisions);
            if (i == 0) {
                healthDivisions[i].AddHealthBoxEnd(healthLeftEnd);
            }
            if (i == numberOfDivisions-1) {
                healthDivisions[i].AddHealthBoxEnd(healthRightEnd);
            }
        }
    }

    protected void SetNumberOfDividers(int numberOfDividers) {
        for (int i=dividers.Count;i<numberOfDividers;++i) {
            // The divider pool grows the same way, and extras are deactivated.
            dividers.Add(Instantiate(dividerPrefab,dividerParent));
        }
        for (int i=0;i<dividers.Count;++i) {
            dividers[i].gameObject.SetActive(i < numberOfDividers);
        }
    }
}
}
