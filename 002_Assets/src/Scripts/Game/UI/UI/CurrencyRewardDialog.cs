/*
 * Plays a chest's rewards on the dialog's own sequence runner. After showing the open-chest
 * sprite, it queues a wait for the opening transition, one overlay step per reward in array order,
 * and the overlay teardown. When autoClose is set it also queues a close step. The runner is then
 * driven by the app's coroutine runner.
 */
using System.Collections;
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyRewardDialog : BaseDialog, IChestRewardDialog
{
    public Image OpenChest;

    [SerializeField]
    private RewardEffects rewardOverlay;

    public readonly SequenceRunner SequenceRunner = new SequenceRunner();

    [SerializeField]
    private float CloseDelay = 0.45f;
    
    [SerializeField]
    private bool autoClose = true;

    /// <summary>
    /// Waits until no transition is active, then waits CloseDelay seconds (0.45 by default) before
    /// closing.
    /// </summary>
    private IEnumerator CloseSequence()
    {
        while (IsTransitionActive())
        {
            yield return null;
        }
        yield return new WaitForSeconds(CloseDelay);
        Close();
    }
    
	public void Show(ChestTemplate chest, Reward[] rewards, int playerLevelAtTimeOfReward, bool useConfirmButton)
    {
		ResourceCache.LoadSpriteIntoImage(chest.ChestOpenSprite, OpenChest);
		this.SequenceRunner.QueueAppend(WaitForTransitionEnded);
		if (rewardOverlay) {
			for (int i = 0; i < rewards.Length; i++) {
				var reward = rewards[i];
				this.SequenceRunner.QueueAppend(rewardOverlay.AddReward, reward, playerLevelAtTimeOfReward, useConfirmButton, true);
			}
			this.SequenceRunner.QueueAppend(rewardOverlay.Teardown);
		}
		if (autoClose) {
            this.SequenceRunner.QueueAppend(CloseSequence);
        }
        this.SequenceRunner.Activate(App.Instance.CoroutineRunner);
    }

    private IEnumerator WaitForTransitionEnded()
    {
        while (IsTransitionActive())
        {
            yield return null;
        }
    }
}
