// Stand-in for DOTween's shortcut tweens on uGUI components (DG.Tweening.ShortcutExtensions46): image fill,
// graphic colour, text typed out, scroll position. Only what the game's files call.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions46
    {
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Tweens.Float(target, () => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Tweens.Tint(target, () => target.color, v => target.color = v, endValue, duration);
        }

        /// <summary>Types the new text out over the tween, from its first character to its last.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            string end = endValue ?? string.Empty;
            return Tweens.Float(target, () => 0f, v => target.text = end.Substring(0, Mathf.Clamp((int)System.Math.Round(v * end.Length), 0, end.Length)), 1f, duration);
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration)
        {
            return Tweens.Float(target, () => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = v, endValue, duration);
        }
    }
}
