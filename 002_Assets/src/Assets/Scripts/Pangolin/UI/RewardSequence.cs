/*
 * Holds optional appear and disappear animations that RewardEffects plays.
 */
using UnityEngine;

namespace pelvotro.pangolin.UI
{
    public class RewardSequence : MonoBehaviour
    {
        public UIAnimSequence AppearSequence;
        public UIAnimSequence DisappearSequence;
    }
}
