using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SummonersLeague.Utils;

namespace SummonersLeague.Menu
{
    /// <summary>
    /// Flies a copy of the reward card template to the target for each reward, one after another.
    /// </summary>
    public class AnimationLayer : MonoBehaviour
    {
        [SerializeField]
        private RewardCard rewardCardTemplate = null;
        /// <summary>
        /// Must share the template's parent, as RewardCard.Goto expects.
        /// </summary>
        [SerializeField]
        private RectTransform rewardTarget = null;
        [SerializeField]
        private float timeBetweenCards = 0.2f;

        public static AnimationLayer Instance { get; protected set; }

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// onFinished, if given, runs once every card has reached the target.
        /// </summary>
        public void ShowRewards(List<int> rewards, System.Action onFinished)
        {
            StartCoroutine(ShowRewardsRoutine(rewards, onFinished));
        }

        private IEnumerator ShowRewardsRoutine(List<int> rewards, System.Action onFinished)
        {
            int flyingCards = rewards.Count;
            if (flyingCards == 0 && onFinished != null)
                onFinished();

            for (int i = 0; i < rewards.Count; i++)
            {
                rewardCardTemplate.Clone(rewards[i]).Goto(rewardTarget, card =>
                {
                    Destroy(card.gameObject);
                    if (--flyingCards == 0 && onFinished != null)
                        onFinished();
                });
                yield return Yielder.WaitForSeconds(timeBetweenCards);
            }
        }
    }
}
