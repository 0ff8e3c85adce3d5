/*
 * Runs a two-slot drone picker. On start it shows the current vehicle, listens for focus events
 * from DroneSelector and fills each side panel from the garage's equipped drones. Choosing a side
 * plays the active and inactive sequences on the two panels and points DroneSelector at slot 0 or
 * 1. Focused drones go through RefreshDroneItem, which passes over unowned drones and plays the
 * pop sequence when the drone differs from the one the panel holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using UnityEngine;
using UnityEngine.UI;


public class DroneSideSelector : MonoBehaviour
{
	[Serializable]
	public class SideSettings
	{
		public GameObject Root;
		public string ActiveSequence;
		public string InactiveSequence;
		public string PopSequence;
		public Image Icon;
		public Image Locked;
		public Text Text;

		public DroneItem DroneItem;
	}

	public enum SelectedSides
	{
		None,
		Left,
		Right
	}

	public SideSettings Left;
	public SideSettings Right;

	public SelectedSides SelectedSide
	{
		get;
		private set;
	}

	public DroneSelector DroneSelector;

	public VehicleItem PlayerVehicle;

	public Pop Pop;

	/// <summary>
	/// Unity runs this as a coroutine. The first SelectLeft waits 0.2 seconds. SelectedSide starts
	/// as None, so that first call always passes the change check in Select and triggers Refresh.
	/// </summary>
	public IEnumerator Start()
	{
		PlayerVehicle.Init(App.Instance.Profile.Garage.CurrentVehicle);

		DroneSelector.OnDroneFocused.AddListener(onDroneFocused);

		var leftDrone = App.Instance.Profile.Garage.EquippedDrones[0];
		// Index 0 fills the left panel and index 1 the right. An empty slot passes a null
		// template, which clears that panel.
		RefreshDroneItem(0, leftDrone == null ? null : GameConfigHandler.Instance.GetDroneById(leftDrone.Template));

		var rightDrone = App.Instance.Profile.Garage.EquippedDrones[1];
		RefreshDroneItem(1, rightDrone == null ? null : GameConfigHandler.Instance.GetDroneById(rightDrone.Template));

		yield return new WaitForSeconds(0.2f);

		SelectLeft();
	}

	private void onDroneFocused(int slot, DroneTemplate drone)
	{
		RefreshDroneItem(slot, drone);
	}

	public void SelectLeft()
	{
		Select(SelectedSides.Left);
	}

	public void SelectRight()
	{
		Select(SelectedSides.Right);
	}

	public void Select(SelectedSides side)
	{
		// Selecting the side that is already chosen does nothing. Call Refresh directly to replay
		// the sequences.
		if (SelectedSide != side)
		{
			SelectedSide = side;

			Refresh();
		}
	}

	public void Refresh()
	{
		if (SelectedSide == SelectedSides.Left)
		{
			UIAnimSequence.OnTriggerSequence(Left.Root, Left.ActiveSequence);
			UIAnimSequence.OnTriggerSequence(Right.Root, Right.InactiveSequence);
			DroneSelector.Slot = 0;
		}
		else
		{
			// This branch covers Right and also None, so any state other than Left maps to slot 1.
			UIAnimSequence.OnTriggerSequence(Left.Root, Left.InactiveSequence);
			UIAnimSequence.OnTriggerSequence(Right.Root, Right.ActiveSequence);
			DroneSelector.Slot = 1;
		}

		// Both lock images are hidden on every refresh, whichever side is chosen.
		Left.Locked.enabled = false;
		Right.Locked.enabled = false;

		if (this.Pop)
		{
			this.Pop.PopBegin(false);
		}
	}

	private void RefreshDroneItem(int slot, DroneTemplate drone)
	{
		var owned = GameConfigHandler.Instance.GetDroneIfOwned(App.Instance.Profile.Garage, drone);

		// A drone the garage does not own leaves the panel as it is. A null drone still goes on to
		// the switch.
		if (drone != null && owned == null)
		{
			return;
		}

		// Slot numbers other than 0 and 1 match no case and change nothing.
		switch (slot)
		{
			case 0:
				if (Left.DroneItem.DroneProfileState != owned)
				{
					UIAnimSequence.OnTriggerSequence(Left.Root, Left.PopSequence);
					Debug.LogFormat("Playing {1} on {0}!", Left.Root, Left.PopSequence);
				}
				Left.DroneItem.Init(owned);
				// The placeholder icon and text show only while the slot holds no owned drone.
				Left.Icon.enabled = owned == null;
				Left.Text.enabled = owned == null;
				break;
			case 1:
				if (Right.DroneItem.DroneProfileState != owned)
				{
					UIAnimSequence.OnTriggerSequence(Right.Root, Right.PopSequence);
					Debug.LogFormat("Playing {1} on {0}!", Right.Root, Right.PopSequence);
				}
				Right.DroneItem.Init(owned);
				Right.Icon.enabled = owned == null;
				Right.Text.enabled = owned == null;
				break;
		}
	}
}
