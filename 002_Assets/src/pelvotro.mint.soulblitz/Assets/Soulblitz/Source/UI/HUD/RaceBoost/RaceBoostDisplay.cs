/*
 * Renders one boost template: name, description, card, imposter textures and owned quantity. Setup
 * may receive no profile; then quantity comes only from the optional argument and no resource
 * events are heard. With a profile, an added resource of the boost's currency auto-selects the
 * boost, refreshes the quantity and plays an increase animation. If the object is inactive when
 * the event arrives, the event is held and handled on the next Update. StartActivateSequence
 * delays the activate animation until UI transitions finish. The clone methods hide the quantity
 * text during card stacking.
 */
using System.Collections;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.ui;
using pelvotro.pangolin.View;
using pelvotro.sharedlang;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI.HUD.RaceBoost
{
    public class RaceBoostDisplay : MonoBehaviour, IStackAnimatedCard
    {
        [SerializeField] private RaceBoostCard card;
        [SerializeField] private RawImage[] imposterCards;
        [SerializeField] private Material postEffect;
        [SerializeField] private Text nameText;
        [SerializeField] private Text descText;
        [SerializeField] private GameObject descriptionRoot;

        [SerializeField] private ResourceSymbol resourceSymbol;
        [SerializeField] private Text quantityText;
        [SerializeField] private GameObject haveBoosts;
        [SerializeField] private GameObject haveNoBoosts;
        [SerializeField] internal UIAnimSequence activateSequence;
        [SerializeField] private UIAnimSequence quantityIncreaseSequence;

        private PlayerProfile playerProfile;
        internal RaceBoostTemplate template;
        /// <summary>
        /// Holds only the latest pending event, so a second event while inactive replaces the
        /// first.
        /// </summary>
        private ResourceAddedEvent? incomingResourceAddedEvent;

        public void Setup(PlayerProfile player, RaceBoostTemplate template, int? quantity = null)
        {
            Logger.InfoCh("RaceBoost", "RaceBoostDisplay.Setup");
            this.template = template;
            this.playerProfile = player;

            if (resourceSymbol && this.playerProfile != null)
            {
                resourceSymbol.SetTrackResource(template.quantityCurrency);
            }

            if (card)
            {
                card.Setup(template);
            }

            Refresh();

            // Applied after Refresh, so an explicit quantity overrides the profile's value in the
            // text.
            if (quantity != null)
            {
                SetQuantityText(quantity.Value);
            }

            if (this.playerProfile != null)
            {
                this.playerProfile.EventBus.AddListener<ResourceAddedEvent>(HandleResourceAdded, this.gameObject);
            }
        }

        public void StartActivateSequence(float delay)
        {
            StartCoroutine(ActivateSequenceAfterTransition(delay));
        }

        /// <summary>
        /// Same waiting pattern as the actionable item, but it ends once the animation finishes,
        /// without applying selection state.
        /// </summary>
        private IEnumerator ActivateSequenceAfterTransition(float showDelay)
        {
            if (activateSequence)
            {
                activateSequence.OnTriggerSequence();
                activateSequence.Sequence.Pause();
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

            if (activateSequence)
            {
                activateSequence.Sequence.Play();
            }
            if (activateSequence)
            {
                while (activateSequence.IsPlaying())
                {
                    yield return null;
                }
            }
        }

        private void HandleResourceAdded(ResourceAddedEvent add)
        {
            if (add.type == template.quantityCurrency)
            {
                if (isActiveAndEnabled)
                {
                    HandleResourceAddedWhenActive(add);
                }
                else
                {
                    incomingResourceAddedEvent = add;
                }
            }
        }

        /// <summary>
        /// Update runs only while the component is enabled, so a held event is processed on the
        /// first active frame.
        /// </summary>
        void Update()
        {
            if (incomingResourceAddedEvent.HasValue)
            {
                HandleResourceAddedWhenActive(incomingResourceAddedEvent.Value);
                incomingResourceAddedEvent = null;
            }
        }

        /// <summary>
        /// Reached only from the listener, which exists only when a profile was given, so
        /// playerProfile is set here. Any added resource selects the boost if not already selected.
        /// The increase animation plays only for a positive delta.
        /// </summary>
        void HandleResourceAddedWhenActive(ResourceAddedEvent add)
        {
            if (!playerProfile.RaceBoosts.IsSelected(template))
            {
                playerProfile.RaceBoosts.ToggleBoost(template);
            }

            RefreshProfileQuantity();

            if (add.delta > 0 && quantityIncreaseSequence)
            {
                quantityIncreaseSequence.OnTriggerSequence();
            }
        }

        private void Refresh()
        {
            if (nameText)
            {
                nameText.text = Lang.Tran(template.name);
            }
            if (descText)
            {
                descText.text = Lang.Tran(template.description);
            }

            if (card)
            {
                card.Refresh();
            }
            // The imposter texture is built once, for the first non-null image, and shared by the
            // rest. Before building, the effect's _PixelDirection is set to one pixel of that
            // image's width, so 200 wide gives 0.005.
            if (imposterCards != null)
            {
                Texture2D imposter = null;
                foreach (var imposterCard in imposterCards)
                {
                    if (imposterCard)
                    {
                        if (imposter == null)
                        {
                            if (postEffect)
                            {
                                postEffect.SetVector("_PixelDirection",
                                    new Vector4(1F / imposterCard.rectTransform.rect.width, 0F, 0F, 0F));
                            }

                            imposter = ImposterCache.LoadImposterCard(imposterCard, template, postEffect,
                                ResourceCache.Scope.Permanent);
                        }
                        imposterCard.texture = imposter;
                    }
                }
            }

            if (this.playerProfile != null)
            {
                RefreshProfileQuantity();
            }
        }

        private void RefreshProfileQuantity()
        {
            var quantity = playerProfile.Resources.Get(template.quantityCurrency);
            // Exactly one root is shown: haveBoosts above zero, haveNoBoosts at zero or below.
            haveBoosts.SetActiveIfExists(quantity > 0);
            haveNoBoosts.SetActiveIfExists(quantity <= 0);
            SetQuantityText(quantity);
        }

        private void SetQuantityText(int quantity)
        {
            if (quantityText)
            {
                quantityText.text = StringUtils.AddCommasToInt(quantity);
            }
        }

        public void ToggleDescription()
        {
            this.descriptionRoot.SetActive(!descriptionRoot.activeSelf);
        }

        /// <summary>
        /// Hides the quantity while acting as a stacked clone; AnimationComplete shows it again.
        /// </summary>
        public void SetAsClone()
        {
            quantityText.SetActiveIfExists(false);
        }

        public void AnimationComplete()
        {
            quantityText.SetActiveIfExists(true);
        }
    }
}
