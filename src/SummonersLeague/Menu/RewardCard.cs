/*
 * A reward card image that can be copied and flown to a target. Clone makes an active copy of this
 * template at the same anchors, position and scale with a new sprite, then hides the template.
 * Goto moves and shrinks the copy toward a target over time and passes it to a callback on
 * arrival.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SummonersLeague.Menu
{
    [RequireComponent(typeof(RectTransform))]
    public class RewardCard : MonoBehaviour
    {
        [SerializeField]
        Image image;

        RectTransform myRectTransform;

        [SerializeField]
        float speed = 1;
        [SerializeField]
        float targetScale = 0.1f;

        private void Awake()
        {
            if (myRectTransform == null)
                myRectTransform = GetComponent<RectTransform>();
        }


        public RewardCard Clone(int imageID)
        {
            // Activated so the copy is created active and its Awake runs to fetch its
            // RectTransform before the next lines use it; the template is hidden again afterwards.
            gameObject.SetActive(true);

            if (myRectTransform == null)
                myRectTransform = GetComponent<RectTransform>();

            RewardCard newCard = Instantiate(this, transform.parent);
            newCard.myRectTransform.anchorMax = myRectTransform.anchorMax;
            newCard.myRectTransform.anchorMin = myRectTransform.anchorMin;
            newCard.myRectTransform.anchoredPosition = myRectTransform.anchoredPosition;
            newCard.myRectTransform.localScale = myRectTransform.localScale;
            
            newCard.SetImage(imageID);
            gameObject.SetActive(false);

            return newCard;
        }

        public void SetImage(int imageID)
        {
            if (ResourceManager.Instance.SquareSpellSprites.ContainsKey(imageID))
            {
                image.sprite = ResourceManager.Instance.SquareSpellSprites[imageID];
            }
        }

        public void Goto(RectTransform target, System.Action<RewardCard> OnTargetReached)
        {
            StartCoroutine(GotoRoutine(target, OnTargetReached));
        }

        IEnumerator GotoRoutine(RectTransform target, System.Action<RewardCard> OnTargetReached)
        {
            float t = 0;
            Vector2 startPos = myRectTransform.anchoredPosition;
            // The target is the current position shifted by the gap between the two local
            // positions.
            Vector2 targetPos = myRectTransform.anchoredPosition + (Vector2)(target.localPosition - myRectTransform.localPosition);

            Vector3 startScale = myRectTransform.localScale;
            Vector3 targetScale = new Vector3(this.targetScale, this.targetScale, this.targetScale);

            while (t < 1)
            {
                // With speed 1 the move takes about a second, and with speed 2 about half that. t
                // can pass 1 on the last frame, but Lerp clamps, so the card ends exactly on
                // target at targetScale.
                t += Time.deltaTime * speed;

                myRectTransform.anchoredPosition = Vector2.Lerp(startPos, targetPos, t);
                myRectTransform.localScale = Vector3.Lerp(startScale, targetScale, t);
                yield return null;
            }
            // Called once, after the final frame.
            OnTargetReached.Invoke(this);
        }
    }
}
