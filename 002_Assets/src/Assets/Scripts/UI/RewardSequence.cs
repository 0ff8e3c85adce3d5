/*
 * Holds the UI animation sequences that show and hide a reward.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace pelvotro.pangolin.ui
{
	public class RewardSequence : MonoBehaviour{

        public UIAnimSequence AppearSequence, DisappearSequence;
        

	}
}
