/*
 * Shows help text asked for over the app's event bus: the label is cleared and the new text is
 * typed in over 0.85 seconds with an InOutQuad ease, then the pop effect starts if one is
 * assigned.
 */
using pelvotro.pangolin;
using pelvotro.pangolin.events;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.UI
{
    public class HelpTextHandler : MonoBehaviour
    {
        public Text HelpLabel;
        public Pop HelpPop;

        private void Start()
        {
            App.Instance.Bus.AddListener<HelpTextRequest>(OnHelpTextRequested);
        }

        private void OnHelpTextRequested(HelpTextRequest request)
        {
            if(HelpLabel != null)
            {
                // Killing first keeps an earlier, unfinished typing tween from writing over the
                // new text.
                HelpLabel.DOKill();
                HelpLabel.text = string.Empty;
                HelpLabel.DOText(request.text, 0.85f).SetEase(Ease.InOutQuad);
                if(HelpPop != null)
                {
                    HelpPop.PopBegin();
                }
            }
        }
    }
}
