/*
 * Plays the first UIAnimSequence found in its children as soon as it is enabled and destroys this
 * object when that animation completes. Setup shows a signed whole number.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui
{
    public class TextExplosion : MonoBehaviour
    {
        [SerializeField]
        private Text text;

        private void OnEnable()
        {
            UIAnimSequence anim = GetComponentInChildren<UIAnimSequence>();
            anim.OnTriggerSequence().OnComplete(() => Destroy(gameObject));
        }

        public void Setup(int increment)
        {
            // The first section covers positive numbers and zero, the second covers negatives: 5
            // becomes "+5", 0 becomes "+0" and -3 becomes "-3".
            text.text = increment.ToString("+0;-#"); // "+0;-#" ensures we show a '+' in front of positive numbers.
        }
    }
}
