/*
 * Listens on the app bus for help-text requests and types each request's text into the label over
 * 0.85 seconds, then pops the help panel in.
 */
using UnityEngine;
using UnityEngine.UI;
using pelvotro.pangolin.events;
using DG.Tweening;

namespace pelvotro.pangolin.ui {
public class HelpTextHandler : MonoBehaviour {
    public Text HelpLabel;
    public Pop HelpPop;

    void Start() {
        App.Instance.Bus.AddListener<HelpTextRequest>(this.OnHelpTextRequested);
    }

    void OnHelpTextRequested(HelpTextRequest request) {
        if (this.HelpLabel != null) {
            // Killing the running tween stops an earlier request from still writing into the
            // label; clearing the text makes DOText type in from empty.
            this.HelpLabel.DOKill();
            this.HelpLabel.text = string.Empty;
            this.HelpLabel.DOText(request.text, 0.85f)
                .SetEase(Ease.InOutQuad);

            if (this.HelpPop != null) {
                this.HelpPop.PopBegin(true);
            }
        }
    }
}
}
