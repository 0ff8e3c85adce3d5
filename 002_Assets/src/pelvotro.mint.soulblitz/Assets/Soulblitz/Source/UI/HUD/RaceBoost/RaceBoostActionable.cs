/*
 * Wraps a RaceBoostDisplay for one boost template as a tappable item. Setup fills the display,
 * listens for RaceBoostSelected and starts a coroutine. That coroutine holds the activate
 * animation at its start until UI transitions settle and a per-item delay passes, then shows the
 * current selection state. Selection events play the select or deselect animation and swap the
 * button text. A tap toggles the boost when the player owns any, or else opens an upsell dialog.
 */
using System.Collections;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.sharedlang;
using DG.Tweening;
using UnityEngine;

namespace UI.HUD.RaceBoost
{
    public class RaceBoostActionable : MonoBehaviour
    {
        [SerializeField] private RaceBoostDisplay display;
        [SerializeField] private ButtonSymbol button;
        [SerializeField] private BoostUpsellDialog upsellDialogPrefab;
        /// <summary>
        /// These hold translation ids, not display text, and are assigned to the button's TextId.
        /// </summary>
        [UnityReference(typeof(LangConfig), typeof(Translation))]
        [SerializeField] private string buttonTextUse = "button-use";
        [UnityReference(typeof(LangConfig), typeof(Translation))]
        [SerializeField] private string buttonTextUnuse = "button-cancel";
        [SerializeField] private UIAnimSequence selectSequence;
        [SerializeField] private UIAnimSequence deselectSequence;

        private PlayerProfile playerProfile;

        public void Setup(PlayerProfile player, RaceBoostTemplate template, float delay)
        {
            this.playerProfile = player;
            display.Setup(player, template);
            Logger.InfoCh("RaceBoost", "RaceBoostDisplay.Setup");
            // Passing this object as owner ties the listener to it, so no matching removal appears
            // here.
            this.playerProfile.EventBus.AddListener<RaceBoostSelected>(HandleRaceBoostSelected, this.gameObject);
            StartCoroutine(ActivateSequenceAfterTransition(delay));
        }

        /// <summary>
        /// Triggering then pausing holds the animation at its first pose while waiting. The delay
        /// is counted down in frame time, so a 0.24 s stagger ends after about that much real play.
        /// The state check needs the transition state to be at least Active in enum order.
        /// </summary>
        private IEnumerator ActivateSequenceAfterTransition(float showDelay)
        {
            if (display.activateSequence)
            {
                display.activateSequence.OnTriggerSequence();
                display.activateSequence.Sequence.Pause();
            }

            while (App.Instance.RootUI.Transitions.Transitioning || App.Instance.RootUI.Transitions.State < UIManagerTransitions.TransitionState.Active)
            {
                yield return null;
            }

            while (showDelay > 0)
            {
                showDelay -= Time.deltaTime;
                yield return null;
            }

            if (display.activateSequence)
            {
                display.activateSequence.Sequence.Play();
            }
            if (this.deselectSequence)
            {
                this.deselectSequence.Reset();
            }
            if (display.activateSequence)
            {
                while (display.activateSequence.IsPlaying())
                {
                    yield return null;
                }
            }

            // The selection state is applied without animation: the select sequence is triggered
            // and skipped to its end, or reset if the boost is not selected.
            bool isSelected = playerProfile.RaceBoosts.IsSelected(display.template);
            if (this.selectSequence)
            {
                if (isSelected)
                {
                    this.selectSequence.OnTriggerSequence();
                    this.selectSequence.Skip();
                }
                else
                {
                    this.selectSequence.Reset();
                }
            }

            if (this.button)
            {
                this.button.TextId = isSelected ? this.buttonTextUnuse : this.buttonTextUse;
            }
        }

        /// <summary>
        /// Ignores events for other templates. A still-playing opposite animation is skipped to its
        /// end before the new one starts, so the two never overlap.
        /// </summary>
        private void HandleRaceBoostSelected(RaceBoostSelected selected)
        {
            if (selected.template == display.template)
            {
                UIAnimSequence playAnim;
                UIAnimSequence skipAnim;
                var isSelected = selected.isSelected;
                if (isSelected)
                {
                    playAnim = this.selectSequence;
                    skipAnim = this.deselectSequence;
                }
                else
                {
                    playAnim = this.deselectSequence;
                    skipAnim = this.selectSequence;
                }

                if (skipAnim && skipAnim.IsPlaying())
                {
                    skipAnim.Skip();
                }
                if (playAnim)
                {
                    playAnim.OnTriggerSequence();
                }
                if (this.button)
                {
                    this.button.TextId = isSelected ? this.buttonTextUnuse : this.buttonTextUse;
                }
            }
        }

        /// <summary>
        /// With a quantity above zero the boost is toggled. At zero or below, the upsell dialog
        /// opens only if the template lists upsells; otherwise the tap does nothing.
        /// </summary>
        public void Tapped()
        {
            var template = display.template;
            if (template != null)
            {
                var quantity = playerProfile.Resources.Get(template.quantityCurrency);
                if (quantity > 0)
                {
                    playerProfile.RaceBoosts.ToggleBoost(template);
                }
                else if(template.upsells != null && template.upsells.Length > 0)
                {
                    var dialog = App.Instance.RootUI.AddDialogPrefab(upsellDialogPrefab);
                    dialog.Setup(template.upsells, template.id);
                }
            }
        }
    }
}
