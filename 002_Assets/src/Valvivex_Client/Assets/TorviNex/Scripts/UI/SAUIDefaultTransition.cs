/*
 * Fullscreen black fade. It fills its parent with a black image that starts transparent and adds a
 * centred text label. Each frame it raises or lowers the image's alpha by unscaled frame time
 * divided by FadeInTime or FadeOutTime, calling OnFadedIn at full opacity and OnFadedOut at zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.unityui
{
    public class SAUIDefaultTransition : SAUITransition
    {
        public static float FadeInTime = 0.5f;
        public static float FadeOutTime = 0.75f;

        private RawImage img;
        private Texture2D texture;

        private void Awake()
        {
            texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            texture.SetPixel(0, 0, Color.black);
            texture.Apply();

            img = gameObject.AddComponent<RawImage>();
            img.texture = texture;
            // Negative padding makes the image extend 10 units past each edge of the parent.
            img.rectTransform.StretchToParent(new Vector2(-10, -10));
            img.color = new Color(0, 0, 0, 0);

            TextLbl = new GameObject().AddComponent<Text>();
            TextLbl.transform.SetParent(transform, false);
            TextLbl.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
            TextLbl.rectTransform.StretchToParent();
            TextLbl.alignment = TextAnchor.MiddleCenter;
            TextLbl.fontSize = 42;
        }

        protected override void OnDestroy()
        {
            // The runtime texture is destroyed explicitly, since destroying the GameObject does
            // not free it.
            if (texture != null)
                Destroy(texture);
        }

        protected override void DoFadeIn(bool instantly) { }

        protected override void DoFadeOut(bool instantly) { }

        /// <summary>
        /// Unscaled time keeps the fade running when timeScale is 0. Example: FadeInTime 0.5 at
        /// 0.02 s per frame adds 0.04 per frame and reaches 1 after 25 frames. A zero or negative
        /// time jumps straight to the end in one frame.
        /// </summary>
        private void Update()
        {
            var a = img.color;
            if (State == SAUITranstionState.FadingIn)
            {
                a.a = Mathf.Min(1, a.a + (FadeInTime > 0 ? Time.unscaledDeltaTime / FadeInTime : 1));
                if (a.a >= 1)
                    OnFadedIn();
            }
            else if (State == SAUITranstionState.FadingOut)
            {
                a.a = Mathf.Max(0, a.a - (FadeOutTime > 0 ? Time.unscaledDeltaTime / FadeOutTime : 1));
                if (a.a <= 0)
                    OnFadedOut();
            }
            img.color = a;
        }
    }
}
