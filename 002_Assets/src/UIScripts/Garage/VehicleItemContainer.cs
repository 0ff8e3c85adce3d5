/*
 * Keeps one VehicleItem on screen for a vehicle template and replaces it with a fresh clone
 * whenever a matching skin-change or body-attach event arrives. Both Init overloads store the
 * provider and template, rename the GameObject, subscribe to the provider's UpgradeBus and the app
 * bus, then initialise the current item. On a matching event, any running transition is forced to
 * finish, the current item is cloned under the same parent, and the clone becomes the tracked
 * item. A coroutine then plays a UIAnimSequence and destroys the old item when that sequence
 * completes. The two Sequence fields are shared across these coroutines so that a later event can
 * finish an earlier transition.
 */
using System;
using System.Collections;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui.Garage {
public class VehicleItemContainer : MonoBehaviour {
	[SerializeField] private VehicleItem vehicleItem = default;
	[SerializeField] private Texture2D wipeGradient = default;

	/// <summary>
	/// Skin events are matched against this template by id, body events by reference; while it is
	/// null, skin events are ignored.
	/// </summary>
	private config.VehicleTemplate vehicleTemplate = null;
	/// <summary>
	/// Main sequence of the transition now playing; CompletePreviousSequences finishes it before a
	/// new clone is made.
	/// </summary>
	private Sequence transitioningSequence = null;
	private Sequence transitioningSequenceUnder = null;
	/// <summary>
	/// Set by Init and handed to every clone, so it must be assigned before any event is handled.
	/// </summary>
	[CanBeNull] private IVehicleProfileProvider vehicleProvider = null;

	internal void Init(
		config.VehicleTemplate template,
		IVehicleProfileProvider vehicleProvider) {

		this.vehicleProvider = vehicleProvider;
		vehicleTemplate = template;
		SetName();
		vehicleProvider.UpgradeBus
			.AddListener<CurrentVehicleSkinChanged>(HandleSkinChanged, gameObject);
		App.Instance.Bus
			.AddListener<BodyAttachedEvent>(HandleBodyAttached, gameObject);
		vehicleItem.Init(template, vehicleProvider);
	}

	internal void Init(
		VehicleProfileTO vehicleProfile,
		IVehicleProfileProvider vehicleProvider) {

		this.vehicleProvider = vehicleProvider;
		// The template is looked up from the profile and may be null, which SetName renders as
		// "VIC NULL".
		vehicleTemplate = Util.VehicleUtil.GetVehicleTemplate(vehicleProfile);
		SetName();
		vehicleProvider.UpgradeBus
			.AddListener<CurrentVehicleSkinChanged>(HandleSkinChanged, gameObject);
		App.Instance.Bus
			.AddListener<BodyAttachedEvent>(HandleBodyAttached, gameObject);
		vehicleItem.Init(vehicleProfile, vehicleProvider);
	}

	private void SetName() {
		name = $"VIC {(vehicleTemplate == null ? "NULL" : vehicleTemplate.name)}";
	}

	private void HandleSkinChanged(CurrentVehicleSkinChanged change) {
		if (vehicleTemplate != null &&
			string.Equals(change.currentVehicle.Template, vehicleTemplate.id, StringComparison.Ordinal)) {
			// Finishing earlier sequences first runs their completion listeners, which show hidden
			// cars and destroy old items, so clones do not pile up.
			CompletePreviousSequences();

			var prevItem = vehicleItem;
			var newItem = Instantiate(vehicleItem, vehicleItem.transform.parent);
			newItem.gameObject.name = vehicleTemplate.id + "_" + change.currentVehicle.CurrentLivery + "_" + change.currentVehicle.CurrentSkin;
			vehicleItem = newItem;

			newItem.Init(change.currentVehicle, vehicleProvider);

			// A previous body means the body is being removed: the clone moves to sibling index 0
			// so it is drawn behind the old item, and the old item plays its removal animation
			// over the clone's revealed underbody.
			var bodyRemoval = change.prevBody != null;
			if (bodyRemoval) {
				newItem.transform.SetSiblingIndex(0);
				StartCoroutine(TransitionTask(prevItem, prevItem, prevItem.BodyRemoveAnim, newItem.UnderBodyRevealedAnim));
			}
			else {
				StartCoroutine(PaintTransitionTask(prevItem, newItem, newItem.PaintChangeAnim));
			}
		}
	}

	private void CompletePreviousSequences() {
		// Complete(true) also fires the sequence's callbacks, which is what destroys the item it
		// was replacing.
		if (transitioningSequence != null && transitioningSequence.IsPlaying()) {
			transitioningSequence.Complete(true);
		}
		if (transitioningSequenceUnder != null && transitioningSequenceUnder.IsPlaying()) {
			transitioningSequenceUnder.Complete(true);
		}
	}

	private void HandleBodyAttached(BodyAttachedEvent attach) {
		if (attach.vehicleTemplate == vehicleTemplate) {
			CompletePreviousSequences();

			var prevItem = vehicleItem;
			var newItem = Instantiate(vehicleItem, vehicleItem.transform.parent);
			newItem.gameObject.name = attach.vehicleTemplate.id + "_" + attach.profileVehicleTo.CurrentBody;
			vehicleItem = newItem;

			newItem.Init(attach.profileVehicleTo, vehicleProvider);

			// A CurrentBody of 0 takes the removal path, the same as a skin event that carries a
			// previous body.
			var bodyChange = attach.profileVehicleTo.CurrentBody != 0;
			if (bodyChange) {
				// The clone is hidden while BodyChangeAnim plays, and the old item plays
				// UnderBodyReplacedAnim at the same time.
				StartCoroutine(TransitionTask(prevItem, newItem, newItem.BodyChangeAnim, prevItem.UnderBodyReplacedAnim));
			}
			else {
				newItem.transform.SetSiblingIndex(0);
				StartCoroutine(TransitionTask(prevItem, prevItem, prevItem.BodyRemoveAnim, newItem.UnderBodyRevealedAnim));
			}
		}
	}

	/// <summary>
	/// Hides the new item, plays its paint animation and, on each frame while it plays, advances an
	/// alpha wipe on the new item's spray mask; the old item is destroyed and the new one shown
	/// when the sequence completes.
	/// </summary>
	private IEnumerator PaintTransitionTask(VehicleItem oldItemToDestroy, VehicleItem newCarToPaint, UIAnimSequence anim) {
		// hide new item until we want to reveal it.
		if (newCarToPaint) {
			newCarToPaint.HideCar();
		}

		transitioningSequence = anim.OnTriggerSequence();
		anim.Events.OnSequenceComplete.AddListener(() => {
			// Show and clean up our orig.
			if (newCarToPaint) {
				newCarToPaint.ShowCar();
			}

			Destroy(oldItemToDestroy.gameObject);
		});
		// No under-animation here, so the field is cleared and a later CompletePreviousSequences
		// skips it.
		transitioningSequenceUnder = null;

		var duration = transitioningSequence.Duration(true);

		Material wipeMat = null;
		Image vehicleFillMaskImage = null;
		if (newCarToPaint.VehicleDisplay) {
			vehicleFillMaskImage = newCarToPaint.VehicleDisplay.VehicleSprayMask;
			if (vehicleFillMaskImage) {
				// The mask's material is copied so the wipe settings change only this image, not
				// the shared material.
				wipeMat = Instantiate(vehicleFillMaskImage.material);
				wipeMat.SetFloat("_UseAlphaWipe", 1f);
				wipeMat.EnableKeyword("ALPHA_WIPE");
				wipeMat.SetTexture("_AlphaWipeTex", wipeGradient);
			}
		}

		while (transitioningSequence.IsPlaying()) {
			if (wipeMat && vehicleFillMaskImage) {
				// The threshold follows the sequence's progress: with a duration of 2 s and a
				// position of 0.5 s it is set to 0.25.
				var percentageComplete = transitioningSequence.fullPosition / duration;
				wipeMat.SetFloat("_AlphaThreshold", percentageComplete);
				vehicleFillMaskImage.material = wipeMat;
				vehicleFillMaskImage.SetMaterialDirty();
			}
			yield return null;
		}
	}

	/// <summary>
	/// Plays anim with carToHideWhilePlaying hidden, starts the optional under-animation alongside
	/// it, and destroys the old item on completion; with no anim the old item is destroyed at once.
	/// </summary>
	private IEnumerator TransitionTask(
		VehicleItem oldItemToDestroy,
		VehicleItem carToHideWhilePlaying,
		UIAnimSequence anim,
		UIAnimSequence animUnder) {
		if (anim) {
			// hide new item until we want to reveal it.
			if (carToHideWhilePlaying) {
				carToHideWhilePlaying.HideCar();
			}

			transitioningSequence = anim.OnTriggerSequence();
			anim.Events.OnSequenceComplete.AddListener(
				() => {
					// Show and clean up our orig.
					if (carToHideWhilePlaying) {
						carToHideWhilePlaying.ShowCar();
					}
					Destroy(oldItemToDestroy.gameObject);
				});
			transitioningSequenceUnder = animUnder ? animUnder.OnTriggerSequence() : null;

			while (transitioningSequence.IsPlaying()) {
				yield return null;
			}
		}
		else {
			Destroy(oldItemToDestroy.gameObject);
		}
	}


}
}
