/*
 * Shows the current vehicle's liveries as decal buttons and the player's unlocked skins as spray
 * cans, and keeps both sets of states in step with the garage profile. Start subscribes to bus
 * events and to the vehicle selector; a vehicle change or a skin unlock runs Setup and then
 * UpdateStates. Clicking a can or a decal writes the choice to the profile and then calls
 * SetActive. SetActive starts a coroutine that slides the cans out in a direction set by livery
 * rank, refreshes the states and slides them back in. The activeLivery and activeSkin fields are
 * shared by all of these steps: they decide which cans are visible and which decals are suggested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using DG.Tweening;
using pangolin.Utility;
using UnityEngine;

public class PaintJobPanel : MonoBehaviour, ITabContent
{
	/// <summary>
	/// Hues of up to the first three colours of a skin; numHues says how many of h0 to h2 are set.
	/// </summary>
	private struct SkinHues
	{
		internal byte numHues;

		internal float h0;

		internal float h1;

		internal float h2;
	}

	[SerializeField]
	private SprayCanItem sprayCanPrefab;

	[SerializeField]
	private DecalItem decalPrefab;

	[SerializeField]
	private RectTransform sprayCanSelector;

	[SerializeField]
	private RectTransform decalSelector;

	private PlayerProfile profile;

	[SerializeField]
	private UIAnimSequence paintCansOutToLeft;

	[SerializeField]
	private UIAnimSequence paintCansOutToRight;

	[SerializeField]
	private UIAnimSequence paintCansInFromLeft;

	[SerializeField]
	private UIAnimSequence paintCansInFromRight;

	[SerializeField]
	private VehicleSelector vehicleSelector;

	private VehicleTemplate vehicleTemplate;

	[SerializeField]
	private GameObject allLockedObject;

	/// <summary>
	/// Filters which spray cans are visible, and its rank against the new livery picks the slide
	/// direction.
	/// </summary>
	private LiverySlot activeLivery;

	/// <summary>
	/// Set to null when a body is attached, so no decal is marked as suggested.
	/// </summary>
	private SkinConfig activeSkin;

	private readonly List<SprayCanItem> sprayCanUis = new List<SprayCanItem>();

	private readonly List<DecalItem> decalUis = new List<DecalItem>();

	private Coroutine movingPaintCansTask;

	private Sequence outSequence;

	private Sequence inSequence;

	private UIAnimSequence outAnimSequence;

	private UIAnimSequence inAnimSequence;

	/// <summary>
	/// Set only by TabContentActivated, so OnDisable marks skins as seen only once the tab has been
	/// opened.
	/// </summary>
	private bool tabWasActivated;

	/// <summary>
	/// Static and keyed by skin id, so each id's hues are computed once and shared by every panel.
	/// </summary>
	private static Dictionary<uint, SkinHues> skinHueCache = new Dictionary<uint, SkinHues>();

	private void Start()
	{
		App.Instance.Bus.AddListener<CurrentVehicleSkinChanged>(HandleSkinChanged, base.gameObject);
		App.Instance.Bus.AddListener<BodyAttachedEvent>(HandleBodyAttached, base.gameObject);
		App.Instance.Bus.AddListener<SkinUnlockedEvent>(HandleSkinUnlocked, base.gameObject);
		// The profile must be assigned before SetVehicleTemplate, because that method does nothing
		// while profile is null.
		profile = App.Instance.Profile;
		SetVehicleTemplate(profile.Garage.GetCurrentVehicleTemplate());
		vehicleSelector.OnVehicleFocused.AddListener(HandleVehicleChanged);
		Setup();
		UpdateStates();
	}

	private void OnDisable()
	{
		if (tabWasActivated)
		{
			App.Instance.Profile.Skins.SetSeenSkins();
		}
	}

	public void TabContentActivated()
	{
		tabWasActivated = true;
	}

	public void TabContentDisabled()
	{
	}

	private void SetVehicleTemplate(VehicleTemplate newVehicleTemplate)
	{
		vehicleTemplate = newVehicleTemplate;
		if (!(profile == null))
		{
			VehicleProfileTO vehicleTO = profile.Garage.GetVehicleTO(newVehicleTemplate);
			if (vehicleTO != null)
			{
				activeLivery = vehicleTO.CurrentLivery;
				// The skin is read only when no body is fitted; otherwise activeSkin keeps its
				// previous value.
				if (vehicleTO.CurrentBody == 0)
				{
					activeSkin = GameConfigHandler.Instance.Data.GetSkinConfigById(vehicleTO.CurrentSkin);
				}
			}
		}
	}

	private void HandleVehicleChanged(VehicleTemplate vehicleTemplate)
	{
		SetVehicleTemplate(vehicleTemplate);
		Setup();
		UpdateStates();
	}

	/// <summary>
	/// Decal items are destroyed and rebuilt on every call, while spray cans are reused by index.
	/// For example, with 5 existing cans and 3 unlocked skins, cans 0 to 2 get new skins and cans 3
	/// and 4 are destroyed and removed. SkinSelected is subscribed only when a can is created, so
	/// reused cans never get a second handler.
	/// </summary>
	private void Setup()
	{
		PlayerSkins skins = profile.Skins;
		if (decalPrefab && decalSelector)
		{
			decalUis.Clear();
			decalSelector.gameObject.DestroyChildren();
			VehicleLiveryTemplate[] liveries = vehicleTemplate.liveries;
			foreach (VehicleLiveryTemplate livery in liveries)
			{
				AddLivery(vehicleTemplate, livery);
			}
		}
		SkinConfig[] unlockedSkins = skins.UnlockedSkins.ToArray();
		if (sprayCanPrefab && sprayCanSelector)
		{
			SortSkins(unlockedSkins);
			int index = 0;
			for (; index < unlockedSkins.Length; index++)
			{
				SkinConfig skin = unlockedSkins[index];
				SprayCanItem sprayCanItem;
				if (index < sprayCanUis.Count)
				{
					sprayCanItem = sprayCanUis[index];
				}
				else
				{
					sprayCanItem = UnityEngine.Object.Instantiate(sprayCanPrefab, sprayCanSelector);
					sprayCanItem.SkinSelected += SetSelectedSkin;
					sprayCanUis.Add(sprayCanItem);
				}
				sprayCanItem.Setup(skin);
			}
			// Every existing can was reused, so nothing is left to trim.
			if (index >= sprayCanUis.Count)
			{
				return;
			}
			int skinCount = index;
			for (; index < sprayCanUis.Count; index++)
			{
				UnityEngine.Object.Destroy(sprayCanUis[index].gameObject);
			}
			sprayCanUis.RemoveRange(skinCount, sprayCanUis.Count - skinCount);
		}
	}

	/// <summary>
	/// Converts each colour to HSV and keeps only the hue, so a skin with 5 colours stores 3 hues.
	/// </summary>
	private static SkinHues GetSkinHue(SkinConfig skin)
	{
		if (!skinHueCache.TryGetValue(skin.id, out var value))
		{
			value.numHues = (byte)Mathf.Min(3, skin.colours.Length);
			for (int i = 0; i < value.numHues; i++)
			{
				Color colorFromHexString = skin.colours[i].GetColorFromHexString();
				float h;
				float s;
				float v;
				Color.RGBToHSV(colorFromHexString, out h, out s, out v);
				switch (i)
				{
				case 0:
					value.h0 = h;
					break;
				case 1:
					value.h1 = h;
					break;
				case 2:
					value.h2 = h;
					break;
				}
			}
			skinHueCache[skin.id] = value;
		}
		return value;
	}

	/// <summary>
	/// Sorts by colour count first, so a one-colour skin precedes a two-colour one. Ties are then
	/// broken by the first, second and third hue wherever both skins have that hue, and finally by
	/// id.
	/// </summary>
	private static void SortSkins(SkinConfig[] allSkins)
	{
		Array.Sort(allSkins, delegate(SkinConfig a, SkinConfig b)
		{
			int order = a.colours.Length - b.colours.Length;
			if (order != 0)
			{
				return order;
			}
			SkinHues skinHue = GetSkinHue(a);
			SkinHues skinHue2 = GetSkinHue(b);
			if (0 < skinHue.numHues && 0 < skinHue2.numHues)
			{
				order = skinHue.h0.CompareTo(skinHue2.h0);
				if (order != 0)
				{
					return order;
				}
			}
			if (1 < skinHue.numHues && 1 < skinHue2.numHues)
			{
				order = skinHue.h1.CompareTo(skinHue2.h1);
				if (order != 0)
				{
					return order;
				}
			}
			if (2 < skinHue.numHues && 2 < skinHue2.numHues)
			{
				order = skinHue.h2.CompareTo(skinHue2.h2);
				if (order != 0)
				{
					return order;
				}
			}
			order = a.id.CompareTo(b.id);
			return order;
		});
	}

	private static void SortSkins(SkinConfig[] allSkins, SkinConfig[] unlockedSkins)
	{
		Array.Sort(allSkins, delegate(SkinConfig a, SkinConfig b)
		{
			// Comparing b's flag to a's places unlocked skins first: with a unlocked and b locked,
			// false.CompareTo(true) gives −1. Colours are then compared pairwise by hue without
			// using the cache, and id breaks any remaining tie.
			int order = ArrayUtils.Contains(unlockedSkins, b).CompareTo(ArrayUtils.Contains(unlockedSkins, a));
			for (int i = 0; order == 0 && i < a.colours.Length && i < b.colours.Length; i++)
			{
				Color colorFromHexString = a.colours[i].GetColorFromHexString();
				Color colorFromHexString2 = b.colours[i].GetColorFromHexString();
				Color.RGBToHSV(colorFromHexString, out var H, out var _, out var _);
				Color.RGBToHSV(colorFromHexString2, out var H2, out var _, out var _);
				order = H.CompareTo(H2);
			}
			if (order == 0)
			{
				order = a.id.CompareTo(b.id);
			}
			return order;
		});
	}

	private void AddLivery(VehicleTemplate vehicleTemplate, VehicleLiveryTemplate livery)
	{
		DecalItem decalItem = UnityEngine.Object.Instantiate(decalPrefab, decalSelector);
		decalItem.Setup(vehicleTemplate, livery);
		decalItem.Button.SetOnClick(delegate
		{
			// Each click handler captures its own livery; a null livery selects LiverySlot.None.
			SetSelectedLivery((livery != null) ? livery.slot : LiverySlot.None);
		});
		decalUis.Add(decalItem);
	}

	private void HandleSkinUnlocked(SkinUnlockedEvent newSkinConfig)
	{
		Setup();
		UpdateStates();
	}

	private void HandleSkinChanged(CurrentVehicleSkinChanged ev)
	{
		SetActive(profile.Garage.GetActiveSkin(), profile.Garage.GetActiveLivery());
	}

	private void HandleBodyAttached(BodyAttachedEvent attach)
	{
		if (attach.bodyConfig != null)
		{
			SetActive(null, profile.Garage.GetActiveLivery());
		}
	}

	/// <summary>
	/// Reads the current vehicle from the profile, not the vehicleTemplate field, and falls back to
	/// the template's default skin when the skin id is 0 and to its default livery when the slot is
	/// None.
	/// </summary>
	private void UpdateStates()
	{
		uint currentSkinId = profile.Garage.CurrentVehicle.GetCurrentSkinId();
		VehicleTemplate currentVehicleTemplate = profile.Garage.GetCurrentVehicleTemplate();
		if (currentSkinId == 0)
		{
			currentSkinId = currentVehicleTemplate.GetDefaultSkinId();
		}
		LiverySlot liverySlot = profile.Garage.CurrentVehicle.CurrentLivery;
		if (liverySlot == LiverySlot.None)
		{
			liverySlot = currentVehicleTemplate.defaultLivery;
		}
		int unlockedLiveriesMask = profile.Skins.GetUnlockedLiveriesMask();
		bool noneShown = true;
		foreach (SprayCanItem sprayCanUi in sprayCanUis)
		{
			SprayCanItem.State state;
			if (sprayCanUi.Skin.id == currentSkinId)
			{
				state = ((!profile.Skins.IsSkinUnseen(sprayCanUi.Skin)) ? SprayCanItem.State.Selected : SprayCanItem.State.NewAndSelected);
			}
			else if (profile.Skins.IsSkinUnlocked(sprayCanUi.Skin))
			{
				state = ((!profile.Skins.IsSkinUnseen(sprayCanUi.Skin)) ? SprayCanItem.State.Available : SprayCanItem.State.NewlyAvailable);
			}
			else
			{
				state = SprayCanItem.State.Locked;
			}
			sprayCanUi.SetState(state);
			// For example, an activeLivery value of 2 tests bit 4, so a skin whose liveries value
			// is 5 (bits 0 and 2) is shown.
			bool showsActiveLivery = (sprayCanUi.Skin.liveries & (1 << (int)activeLivery)) != 0;
			if (sprayCanUi.gameObject.activeSelf != showsActiveLivery)
			{
				sprayCanUi.gameObject.SetActive(showsActiveLivery);
			}
			if (showsActiveLivery)
			{
				noneShown = false;
			}
		}
		// Shown only when no spray can passes the livery filter.
		allLockedObject.SetActiveIfExists(noneShown);
		foreach (DecalItem decalUi in decalUis)
		{
			DecalItem.State state2;
			if (liverySlot == decalUi.Livery)
			{
				state2 = DecalItem.State.Selected;
			}
			else if ((1 << (int)decalUi.Livery & unlockedLiveriesMask) != 0)
			{
				// An unlocked decal is marked as suggested only if the active skin accepts that
				// livery.
				state2 = ((activeSkin != null && activeSkin.IsLiveryValid(decalUi.Livery)) ? DecalItem.State.AvailableSuggested : DecalItem.State.AvailableBackground);
			}
			else
			{
				state2 = DecalItem.State.Locked;
			}
			decalUi.SetState(state2);
		}
	}

	private void SetSelectedLivery(LiverySlot livery)
	{
		profile.Garage.SetActiveLivery(livery);
		SetActive(profile.Garage.GetActiveSkin(), livery);
	}

	private void SetSelectedSkin(SkinConfig skin)
	{
		// A skin that does not support the current livery switches to its lowest set bit; liveries
		// 6 selects slot 1. A skin with no bits set leaves the livery unchanged.
		if (!skin.IsLiveryValid(activeLivery))
		{
			for (int i = 0; i < 32; i++)
			{
				if ((skin.liveries & (1 << i)) != 0)
				{
					LiverySlot liverySlot = (LiverySlot)i;
					profile.Garage.SetActiveLivery(liverySlot);
					break;
				}
			}
		}
		profile.Garage.SetActiveSkin(skin);
		SetActive(profile.Garage.GetActiveSkin(), profile.Garage.GetActiveLivery());
	}

	/// <summary>
	/// A running move is stopped before the fields change, so only the newest selection is
	/// animated. The coroutine starts only while the object is active in the hierarchy. Otherwise
	/// the fields update but UpdateStates is not called here.
	/// </summary>
	private void SetActive(SkinConfig newSkinConfig, LiverySlot newActiveLivery)
	{
		if (movingPaintCansTask != null)
		{
			Debug.Log("Cancelling coroutine");
			StopCoroutine(movingPaintCansTask);
		}
		LiverySlot previousLivery = activeLivery;
		activeSkin = newSkinConfig;
		activeLivery = newActiveLivery;
		if (base.gameObject.activeInHierarchy)
		{
			movingPaintCansTask = StartCoroutine(UpdateActiveSkins(previousLivery, newActiveLivery));
		}
	}

	private IEnumerator UpdateActiveSkins(LiverySlot previousLivery, LiverySlot newLivery)
	{
		int rank = previousLivery.GetLiveryRank();
		int rank2 = newLivery.GetLiveryRank();
		// Moving to a higher rank slides the cans out to the left and brings them in from the
		// right. Equal ranks keep the sequences from the last run and start no out animation.
		if (rank < rank2)
		{
			outAnimSequence = paintCansOutToLeft;
			inAnimSequence = paintCansInFromRight;
		}
		else if (rank > rank2)
		{
			outAnimSequence = paintCansOutToRight;
			inAnimSequence = paintCansInFromLeft;
		}
		// A sequence left behind by a cancelled run blocks starting a new one, and this run then
		// waits on that existing sequence instead.
		if (rank != rank2 && outAnimSequence && outSequence == null && inSequence == null)
		{
			outSequence = outAnimSequence.OnTriggerSequence();
			Debug.Log("Started " + outAnimSequence.SequenceTag + " @" + Time.time);
		}
		bool shouldRunInSequence = outSequence != null;
		if (outSequence != null)
		{
			while (!outSequence.IsComplete())
			{
				yield return null;
			}
			Debug.Log("Finished out sequence @" + Time.time);
			outAnimSequence.Reset();
			outSequence = null;
		}
		// States are refreshed between the out and in animations, so the cans are refiltered while
		// they are off screen.
		UpdateStates();
		if (shouldRunInSequence && inAnimSequence)
		{
			inSequence = inAnimSequence.OnTriggerSequence();
			Debug.Log("Started " + inAnimSequence.SequenceTag + " @" + Time.time);
		}
		if (inSequence != null)
		{
			while (!inSequence.IsComplete())
			{
				yield return null;
			}
			Debug.Log("Finished in sequence @" + Time.time);
			inSequence = null;
		}
	}
}
