/*
 * Describes one currency that a vault can collect. It is filled key by key from a ProtoInput and
 * written back to a ProtoOutput under the same keys. ReadKey and Write must stay paired: each
 * field's key and its read/write variant on one side must match the other side. IsCollectable and
 * IsSourceMatch work out eligibility from the loaded fields without changing them.
 */
using System;
using System.ComponentModel;
using UnityEngine;
using Random = UnityEngine.Random;
using valvivex;
using pelvotro.sharedlang;

namespace pelvotro.pangolin.config
{
	public class VaultCurrency : ValvivexItem
	{
		#pragma warning restore 0414

		[DefaultValue(ResourceType.NA)]
		public ResourceType resource;
		[DefaultValue(0)]
		public int preloadedStartAmount;
		[DefaultValue(0)]
		public int minimumRequiredToPermitOpening;
		[DefaultValue(0)]
		public int maximumStorable;
		[DefaultValue(0f)]
		public float awardMultiplier;
		[DefaultValue(false)]
		public bool racePickup;
		[DefaultValue(false)]
		public bool videoAdReward;
		[DefaultValue(false)]
		public bool missionReward;
		[DefaultValue(false)]
		public bool eventMissionReward;
		[DefaultValue(false)]
		public bool levelUpReward;

		public VaultCurrency()
		{}

		public VaultCurrency(ValvivexRoot root) : base(root)
		{}

		/// <summary>
		/// Called once per incoming key. Keys with no case, including any from 6 to 15, are
		/// skipped, so data carrying extra fields still loads.
		/// </summary>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: resource = (ResourceType)_input.ReadUint(); break;
				case 2: preloadedStartAmount = _input.ReadIntZ(); break;
				case 3: minimumRequiredToPermitOpening = _input.ReadIntZ(); break;
				case 4: maximumStorable = _input.ReadIntZ(); break;
				case 5: awardMultiplier = _input.ReadFloat(); break;
				case 16: racePickup = _input.ReadBool(); break;
				case 17: videoAdReward = _input.ReadBool(); break;
				case 18: missionReward = _input.ReadBool(); break;
				case 19: eventMissionReward = _input.ReadBool(); break;
				case 20: levelUpReward = _input.ReadBool(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			// Fields still holding their zero or false default are not written. A reader that
			// leaves them unset therefore ends up with the same values.
			if (resource != 0)
			{
				_output.Write(1, (uint)resource);
			}
			if (preloadedStartAmount != 0)
			{
				_output.WriteZ(2, (int)preloadedStartAmount);
			}
			if (minimumRequiredToPermitOpening != 0)
			{
				_output.WriteZ(3, (int)minimumRequiredToPermitOpening);
			}
			if (maximumStorable != 0)
			{
				_output.WriteZ(4, (int)maximumStorable);
			}
			if (awardMultiplier != 0f)
			{
				_output.Write(5, (float)awardMultiplier);
			}
			if (racePickup)
			{
				_output.Write(16, (bool)racePickup);
			}
			if (videoAdReward)
			{
				_output.Write(17, (bool)videoAdReward);
			}
			if (missionReward)
			{
				_output.Write(18, (bool)missionReward);
			}
			if (eventMissionReward)
			{
				_output.Write(19, (bool)eventMissionReward);
			}
			if (levelUpReward)
			{
				_output.Write(20, (bool)levelUpReward);
			}
		}

		/// <summary>
		/// True only with a positive multiplier, a positive capacity and at least one source flag.
		/// For example, multiplier 1.5, capacity 100 and missionReward set gives true, but capacity
		/// 0 gives false whatever the flags are.
		/// </summary>
		public bool IsCollectable => (awardMultiplier > 0 &&
		                              maximumStorable > 0 && (eventMissionReward || missionReward ||
		                                                      levelUpReward || racePickup || videoAdReward));

		/// <summary>
		/// Maps a reward source to its flag. There is no RewardTerminal case for racePickup here,
		/// and any source outside the four listed yields false.
		/// </summary>
		public bool IsSourceMatch(RewardTerminal source) => source switch
		{
			RewardTerminal.EventMission => eventMissionReward,
			RewardTerminal.Mission => missionReward,
			RewardTerminal.LevelUp => levelUpReward,
			RewardTerminal.VideoAd => videoAdReward,
			_ => false
		};
	}
}
