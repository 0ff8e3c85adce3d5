/*
 * Coroutine that shows one reward: it activates the object, sets the reward proxy, waits a frame,
 * plays the rewarding animation and waits for it to finish, then hides itself again.
 */
using System.Collections;
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Vault
{
    public class VaultRewardDisplay : MonoBehaviour
    {
        [SerializeField]
        private RewardProxy rewardProxy;
        [SerializeField]
        private UIAnimSequence rewardingSequence;

        public IEnumerator RunReward(PlayerProfile profile, Reward reward)
        {
            this.gameObject.SetActive(true);
            this.rewardProxy.Set(reward);
            yield return null;

            // Without a sequence, the object hides again after one frame.
            if (this.rewardingSequence)
            {
                this.rewardingSequence.OnTriggerSequence();

                while (this.rewardingSequence.IsPlaying())
                {
                    yield return null;
                }
            }

            this.gameObject.SetActive(false);
        }
    }
}
