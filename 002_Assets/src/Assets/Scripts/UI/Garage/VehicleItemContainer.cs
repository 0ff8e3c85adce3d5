/*
 * Hosts a single VehicleItem and swaps it for a freshly initialised copy whenever the vehicle's
 * skin changes or a body is attached, animating between the two. Init registers both event
 * handlers and initialises the held item. Skin changes are heard on the provider's upgrade bus
 * when a provider is given, and otherwise on the app bus; body events always come from the app
 * bus. Each swap first finishes any running transition, then clones the current item under the
 * same parent and reinitialises the clone with the new profile data. Finally a coroutine plays the
 * animation and destroys the old item once it completes.
 */
namespace pelvotro.pangolin.ui.Garage {
    using System.Collections;
    using pelvotro.pangolin.config;
    using pelvotro.pangolin.events;
    using pelvotro.pangolin.model;
    using pelvotro.pangolin.Util;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public class VehicleItemContainer : MonoBehaviour {
        /// <summary>
        /// The item currently shown; each swap replaces it, so it points at the newest clone.
        /// </summary>
        [SerializeField] private VehicleItem vehicleItem;
        [SerializeField] private Texture2D wipeGradient;

        private VehicleTemplate Template;
        /// <summary>
        /// The two sequences of the latest transition, kept so the next event can finish them
        /// before starting another.
        /// </summary>
        private Sequence transitioningSequence;
        private Sequence transitioningSequenceUnder;
        private IVehicleProfileProvider vehicleProvider;

        // A vehicle that is not the garage's (the holiday's) comes with the provider that holds it and tells its skin changes.
        internal void Init(VehicleTemplate template, IVehicleProfileProvider vehicleProvider = null) {
            this.Template = template;
            this.vehicleProvider = vehicleProvider;

            (vehicleProvider != null ? vehicleProvider.UpgradeBus : App.Instance.Bus).AddListener<CurrentVehicleSkinChanged>(this.HandleSkinChanged, this.gameObject);
            App.Instance.Bus.AddListener<BodyAttachedEvent>(this.HandleBodyAttached, this.gameObject);

            this.vehicleItem.Init(template, vehicleProvider);
        }

        internal void Init(VehicleProfileTO vehicleProfile, IVehicleProfileProvider vehicleProvider = null) {
            this.Template = VehicleUtil.GetVehicleTemplate(vehicleProfile);
            this.vehicleProvider = vehicleProvider;

            (vehicleProvider != null ? vehicleProvider.UpgradeBus : App.Instance.Bus).AddListener<CurrentVehicleSkinChanged>(this.HandleSkinChanged, this.gameObject);
            App.Instance.Bus.AddListener<BodyAttachedEvent>(this.HandleBodyAttached, this.gameObject);

            this.vehicleItem.Init(vehicleProfile, vehicleProvider);
        }

        private void HandleSkinChanged(CurrentVehicleSkinChanged change) {
            // Matches by template id string, whereas body events compare templates by reference.
            if (Template != null && string.Equals(change.currentVehicle.Template, Template.id)) {
                CompletePreviousSequences();

                var oldCarToDestroy = this.vehicleItem;

                // Instantiate with a parent places the clone as that parent's last child, so it
                // draws above the old item in UI order.
                var newCarToPaint = (VehicleItem)Instantiate(this.vehicleItem, this.vehicleItem.transform.parent);
                newCarToPaint.gameObject.name =
                    Template.id + "_" + change.currentVehicle.CurrentLivery + "_" + change.currentVehicle.CurrentSkin;
                this.vehicleItem = newCarToPaint;

                newCarToPaint.Init(change.currentVehicle, this.vehicleProvider);

                // When the previous skin had a body, the new item moves to the back. The old item
                // is hidden while its body-remove animation plays and the new item's underbody
                // reveal runs. Otherwise the swap is a paint wipe.
                if (change.prevBody != null) {
                    newCarToPaint.transform.SetSiblingIndex(0);
                    StartCoroutine(this.TransitionTask(oldCarToDestroy, oldCarToDestroy, oldCarToDestroy.BodyRemoveAnim,
                        newCarToPaint.UnderBodyRevealedAnim));
                } else {
                    StartCoroutine(this.PaintTransitionTask(oldCarToDestroy, newCarToPaint,
                        newCarToPaint.PaintChangeAnim));
                }
            }
        }

        /// <summary>
        /// Complete(true) jumps each still-playing sequence to its end and fires its callbacks, so
        /// the previous transition's cleanup happens before a new clone is made.
        /// </summary>
        private void CompletePreviousSequences() {
            if (this.transitioningSequence != null && this.transitioningSequence.IsPlaying()) {
                this.transitioningSequence.Complete(true);
            }

            if (this.transitioningSequenceUnder != null && this.transitioningSequenceUnder.IsPlaying()) {
                this.transitioningSequenceUnder.Complete(true);
            }
        }

        private void HandleBodyAttached(BodyAttachedEvent attach) {
            if (attach.vehicleTemplate == Template) {
                CompletePreviousSequences();

                var oldCarToDestroy = this.vehicleItem;

                var newCarToAttachBody = (VehicleItem)Instantiate(this.vehicleItem, this.vehicleItem.transform.parent);
                newCarToAttachBody.gameObject.name = attach.vehicleTemplate.id + "_" + attach.profileVehicleTo.CurrentBody;
                this.vehicleItem = newCarToAttachBody;

                newCarToAttachBody.Init(attach.profileVehicleTo, this.vehicleProvider);

                // A non-zero CurrentBody means a body was fitted. The new item stays on top and is
                // hidden while its body-change animation plays, and the old item's
                // underbody-replaced animation plays alongside. Zero means the body was removed,
                // which is handled like a skin change with a previous body.
                if (attach.profileVehicleTo.CurrentBody != 0) {
                    StartCoroutine(this.TransitionTask(oldCarToDestroy, newCarToAttachBody, newCarToAttachBody.BodyChangeAnim,
                        oldCarToDestroy.UnderBodyReplacedAnim));
                } else {
                    newCarToAttachBody.transform.SetSiblingIndex(0);
                    StartCoroutine(this.TransitionTask(oldCarToDestroy, oldCarToDestroy, oldCarToDestroy.BodyRemoveAnim,
                        newCarToAttachBody.UnderBodyRevealedAnim));
                }
            }
        }

        /// <summary>
        /// Hides the new item while the paint animation plays, then on completion shows it and
        /// destroys the old one. The wipe runs on a copy of the spray mask material, so the shared
        /// material stays unchanged.
        /// </summary>
        private IEnumerator PaintTransitionTask(VehicleItem oldItemToDestroy, VehicleItem newCarToPaint, UIAnimSequence anim) {
            if (newCarToPaint) {
                newCarToPaint.HideCar();
            }

            this.transitioningSequence = anim.OnTriggerSequence();
            anim.Events.OnSequenceComplete.AddListener(() => {
                if (newCarToPaint) {
                    newCarToPaint.ShowCar();
                }

                Destroy(oldItemToDestroy.gameObject);
            });

            this.transitioningSequenceUnder = null;

            float duration = this.transitioningSequence.Duration(true);

            Material material = null;
            Image sprayMask = null;

            if (newCarToPaint.VehicleDisplay) {
                sprayMask = newCarToPaint.VehicleDisplay.VehicleSprayMask;
                if (sprayMask) {
                    material = Instantiate(sprayMask.material);
                    material.SetFloat("_UseAlphaWipe", 1);
                    material.EnableKeyword("ALPHA_WIPE");
                    material.SetTexture("_AlphaWipeTex", wipeGradient);
                }
            }

            // Each frame sets the wipe threshold to the sequence's progress; a 2 second sequence
            // at 0.5 s gives 0.25. The loop ends as soon as the sequence stops playing, including
            // when it is completed early.
            while (this.transitioningSequence.IsPlaying()) {
                if (material && sprayMask) {
                    var alphaThreshold = this.transitioningSequence.fullPosition / duration;
                    material.SetFloat("_AlphaThreshold", alphaThreshold);
                    sprayMask.material = material;
                    sprayMask.SetMaterialDirty();
                }

                yield return null;
            }
        }

        /// <summary>
        /// Without an animation, the old item is destroyed at once and the new one stays as
        /// initialised. Otherwise, when the main sequence completes, the hidden car is shown again
        /// and the old item is destroyed. The under sequence runs alongside and is stored so it can
        /// be finished early.
        /// </summary>
        private IEnumerator TransitionTask(VehicleItem oldItemToDestroy, VehicleItem carToHideWhilePlaying, UIAnimSequence anim, UIAnimSequence animUnder) {
            if (anim) {
                if (carToHideWhilePlaying) {
                    carToHideWhilePlaying.HideCar();
                }

                this.transitioningSequence = anim.OnTriggerSequence();
                anim.Events.OnSequenceComplete.AddListener(() => {
                    if (carToHideWhilePlaying) {
                        carToHideWhilePlaying.ShowCar();
                    }

                    Destroy(oldItemToDestroy.gameObject);
                });

                this.transitioningSequenceUnder = animUnder ? animUnder.OnTriggerSequence() : null;

                while (this.transitioningSequence.IsPlaying()) {
                    yield return null;
                }
            } else {
                Destroy(oldItemToDestroy.gameObject);
            }
        }
    }
}
