/*
 * Dialog that presents a finished holiday's result: the tier rewards, the leaderboard entry and a
 * claim button, followed by the reward sequence. Setup fills the display and wires the claim
 * button. Show queues the presentation steps on a SequenceRunner, which runs them one after
 * another through a PangolinCoroutineRunner on this object while the dialog is enabled.
 * ClaimRequested reports the claim click, and IsRunning reports whether queued steps remain.
 */
using System.Collections;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using UnityEngine;
using UnityEngine.Events;

namespace pelvotro.pangolin.ui.holiday
{
    public class HolidayRewardDialog : BaseDialog, IRewardInterceptDialog
    {
        [SerializeField] private HolidayFlavourUI flavourUi = null;
        [SerializeField] private HolidayTierRewards tierRewards = null;
        [SerializeField] private HolidayTierRewards tierRewardsLarge = null;
        [SerializeField] private LeaderboardElement leaderboardElement = null;
        [SerializeField] private ButtonSymbol claimButton = null;
        [SerializeField] private UnityEngine.UI.Image openChest = null;
        [SerializeField] private UIAnimSequence claimingSeq = null;
        [SerializeField] private RewardEffects rewardOverlay = null;
        [SerializeField] private Animator animator = null;
        [SerializeField] private OverlayHider overlayHider = null;

        /// <summary>
        /// Created in Awake and bound to the coroutine runner only between OnEnable and OnDisable,
        /// so queued steps advance only while the dialog is enabled.
        /// </summary>
        private SequenceRunner sequenceRunner;
        private PangolinCoroutineRunner coroutineRunner;

        public bool ClaimRequested { get; private set; }
        /// <summary>
        /// Reads false as soon as the dialog is disabled, even if steps are still queued.
        /// </summary>
        public bool IsRunning => isActiveAndEnabled && sequenceRunner.HasAnythingToDo();

        protected override void Awake( )
        {
            base.Awake( );
            sequenceRunner = new SequenceRunner( "HolidayRewards" );
            // Unity calls Awake before OnEnable, so both runners exist by the time OnEnable
            // activates the sequence.
            coroutineRunner = gameObject.AddMissingComponent<PangolinCoroutineRunner>( );
        }

        protected override void OnEnable( )
        {
            base.OnEnable( );
            sequenceRunner.Activate( coroutineRunner );
        }

        private void OnDisable( )
        {
            sequenceRunner.Deactivate( );
        }

        /// <summary>
        /// Every display part is optional. tierIndex is passed to both tier reward views, which use
        /// it to index the holiday's reward tiers.
        /// </summary>
        public void Setup( HolidayConfig holidayConfig, int tierIndex, int rank, LeagueRoomEntryTO leaderboardEntry )
        {
            if( flavourUi )
            {
                flavourUi.Setup( holidayConfig.flavour );
            }

            if( tierRewards )
            {
                tierRewards.Setup( holidayConfig, tierIndex );
            }

            if( tierRewardsLarge )
            {
                tierRewardsLarge.Setup( holidayConfig, tierIndex );
            }

            if( leaderboardElement )
            {
                leaderboardElement.Set( rank, leaderboardEntry, holidayConfig );
            }

            if( claimButton )
            {
                claimButton.SetOnClick( ( ) =>
                {
                    // Repeated clicks do nothing, so the claim sequence triggers at most once for
                    // this dialog, because nothing here resets ClaimRequested.
                    if( ClaimRequested )
                    {
                        return;
                    }

                    claimButton.Interactable = false;
                    ClaimRequested = true;

                    if( claimingSeq )
                    {
                        claimingSeq.OnTriggerSequence();
                    }
                }
                );
            }
        }

        public void Show( IRewardsSourceInfo chest, IRewardProxy[] rewards, int playerLevelAtTimeOfReward,
            bool useConfirmButton )
        {
            // Steps run in queue order: ChestIn, then one AddReward per reward in array order,
            // then Teardown, then ChestOut. For example, two rewards with both an animator and a
            // reward overlay give five steps.
            if( animator )
            {
                sequenceRunner.QueueAppend<string>( PlayAnimation, "ChestIn" );
            }

            if( overlayHider )
            {
                overlayHider.SetHideChannel( OverlayHidable.OverlayChannel.Resources, false );
            }

            if( rewardOverlay )
            {
                for( int i = 0; i < rewards.Length; i++ )
                {
                    IRewardProxy reward = rewards[i];
                    sequenceRunner.QueueAppend<IRewardProxy, int, bool, bool>( rewardOverlay.AddReward, reward,
                        playerLevelAtTimeOfReward, useConfirmButton, true );
                }

                sequenceRunner.QueueAppend( rewardOverlay.Teardown );
            }

            if( animator )
            {
                sequenceRunner.QueueAppend<string>( PlayAnimation, "ChestOut" );
            }
        }

        /// <summary>
        /// Coroutine step for the queue; it finishes once the animator has left the named state.
        /// </summary>
        IEnumerator PlayAnimation( string animationName )
        {
            int animHash = Animator.StringToHash( animationName );
            animator.Play( animHash );
            // Update(0) applies the Play at once, so the check below sees the requested state
            // rather than the previous one and does not end the step on its first frame.
            animator.Update( 0 );

            // Compares short name hashes on layer 0, so the wait ends when the animator moves to
            // any other state.
            while( animator.GetCurrentAnimatorStateInfo( 0 ).shortNameHash == animHash )
            {
                yield return null;
            }
        }

        /// <summary>
        /// Accepts every reward batch, whatever its source or contents.
        /// </summary>
        public bool CanIntercept( IRewardsSourceInfo chest, IRewardProxy[] rewards )
        {
            return true;
        }
    }


}
