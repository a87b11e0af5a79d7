using System.Collections;
using UnityEngine;

namespace SummonersLeague {
  public class TargetArrow : MonoBehaviour {
    /// <summary>
    /// Stays null until the match-start callback runs, which is why every lifecycle method below
    /// checks initialized first.
    /// </summary>
    CoroutineWrapper interpolateRoutine;
    
    [SerializeField]
    HoverIndicator target;
    [SerializeField]
    GameObject arrow;
    [SerializeField]
    float speed = 1f;
    Spell summoner;
    bool initialized;

    void Start() {
      arrow.SetActive(false);

      GameManager.SafeGetGameManager((gm) => {
        gm.MatchStartCallback += () => {
          summoner = UnitManager.GetSummoner(ProfileManager.Instance.playerNet.netId.Value);

          target.newHoverTargetCallback += (newTarget) => {
            // Hovering the player's own summoner hides the arrow; any other hover target shows it.
            arrow.SetActive(newTarget != summoner);
          };

          interpolateRoutine = new CoroutineWrapper(this);
          initialized = true;
          // Already enabled at match start, it starts as enabling would.
          if (isActiveAndEnabled)
            OnEnable();
        };
      });
    }

    void OnEnable() {
      if (!initialized)
        return;

      arrow.SetActive(true);
      interpolateRoutine.Start(InterpolateToTarget(), null, null);
    }

    void OnDisable() {
      if (!initialized)
        return;

      arrow.SetActive(false);
      interpolateRoutine.Stop();
    }

    void OnDestroy() {
      if (!initialized)
        return;

      interpolateRoutine.Stop();
    }

    IEnumerator InterpolateToTarget() {
      // Starting at 0.5 places the arrow halfway between the summoner and the target on its first
      // frame.
      float t = 0.5f;
      // Both endpoints keep the arrow's own height, so it moves only across the horizontal plane.
      Vector3 from = new Vector3(summoner.transform.position.x, transform.position.y, summoner.transform.position.z);
      Vector3 to = new Vector3(target.transform.position.x, transform.position.y, target.transform.position.z);
      float length = (to - from).magnitude;
      float lengthScale = 1f / length;

      while (summoner != null && target != null) {
        from = new Vector3(summoner.transform.position.x, transform.position.y, summoner.transform.position.z);
        to = new Vector3(target.transform.position.x, transform.position.y, target.transform.position.z);
        length = (to - from).magnitude;
        lengthScale = 1f / length;
        // Dividing by length turns speed into world units per second. For example, with speed 1,
        // length 5 and a 0.5 s frame, t grows by 0.1.
        t += (Time.deltaTime * speed) * lengthScale;

        transform.position = Vector3.Lerp(from, to, t);
        transform.LookAt(to, Vector3.up);

        // Past the target, the arrow restarts from the summoner only when they are more than 4
        // units apart. Otherwise t keeps growing, Lerp clamps it, and the arrow rests on the
        // target.
        if (t >= 1f && length > 4f)
          t = 0f;

        yield return null;
      }
    }
  }
}
