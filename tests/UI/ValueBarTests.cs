/*
 * Checks that ValueBar follows a getter it polls each frame, easing its fill and colour towards
 * the value. Also checks that UIAnimSequenceYieldInstruction waits until a DOTween sequence has
 * played through.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Pangolin.Tests.UI
{
    public class ValueBarTests
    {
        [Fact]
        public void TheBarTweensItsFillAndColourToTheValueItIsGiven()
        {
            EngineLoop.Reset();
            var health = 1f;
            var bar = new GameObject("HealthBar").AddComponent<ValueBar>();
            bar.FillImage = new GameObject("Fill").AddComponent<Image>();
            var gradient = new Gradient();
            // Green at 0 and red at 1, fully opaque.
            gradient.SetKeys(new[] { new GradientColorKey(Color.green, 0f), new GradientColorKey(Color.red, 1f) }, new[] { new GradientAlphaKey(1f, 0f) });
            bar.ColorGradients = new[] { gradient };
            bar.SetValueGetter(() => health);
            // Always picks gradient index 0, the only one set.
            bar.SetGradientSetter(() => 0);

            health = 0.25f;
            EngineLoop.RunFrames(3);
            // After three frames the fill must be partway between 1 and 0.25, neither end.
            Assert.InRange(bar.FillImage.fillAmount, 0.26f, 0.99f);

            EngineLoop.RunFrames(30);
            Assert.Equal(0.25f, bar.FillImage.fillAmount, 3);
            // The colour is sampled at 1 - 0.25 = 0.75, so the gradient runs by the share lost:
            // full is green and empty is red.
            Assert.Equal(gradient.Evaluate(0.75f), bar.FillImage.color);
        }

        [Fact]
        public void AnAnimSequenceYieldHoldsUntilTheSequenceCompletes()
        {
            EngineLoop.Reset();
            var done = false;
            float x = 0f;
            // A half-second tween, plus a callback at 0.5 s that marks the end of the sequence.
            var sequence = DOTween.Sequence().Append(DOTween.To(() => x, v => x = v, 1f, 0.5f)).InsertCallback(0.5f, () => done = true);
            var wait = new UIAnimSequenceYieldInstruction(sequence);

            EngineLoop.RunFrames(5);
            // Five frames must fall short of the sequence's end.
            Assert.True(wait.keepWaiting);
            // RunUntil is expected to return true once the condition holds within 60 frames.
            Assert.True(EngineLoop.RunUntil(() => !wait.keepWaiting, 60));
            Assert.True(done);
        }
    }
}
