/*
 * A holiday's presentation config. Text fields hold translation ids, and the matching Translation
 * properties look them up in LangConfig, caching one result per field and fetching again only when
 * _IsPropertyDirty flags the cache for that id. ReadKey fills fields by key 1 to 30, and Write
 * emits only fields that differ from their defaults, using the same key numbers.
 */
using System.ComponentModel;
using JsonFx.Json;
using pelvotro.sharedlang;
using valvivex;

namespace pelvotro.pangolin.config
{
	/// <summary>
	/// How a holiday looks and reads: its texts, images and accent colour, the tint of each reward tier, the skin,
	/// livery and body of its vehicle, and the onboarding flow shown at each stage.
	/// </summary>
	public class HolidayFlavour : ValvivexItem
	{
		/// <summary>
		/// Key 1; the *_id fields after it up to finishedText_id are translation ids for keys 2 to
		/// 14.
		/// </summary>
		[DefaultValue("")] public string id = string.Empty;
		[DefaultValue("")] public string name_id = string.Empty;
		[DefaultValue("")] public string sloganText_id = string.Empty;
		[DefaultValue("")] public string hypeText_id = string.Empty;
		[DefaultValue("")] public string rulesText_id = string.Empty;
		[DefaultValue("")] public string holidayRewardCongrats_id = string.Empty;
		[DefaultValue("")] public string ticketOriginCode_id = string.Empty;
		[DefaultValue("")] public string ticketDestinationCode_id = string.Empty;
		[DefaultValue("")] public string ticketDestinationName_id = string.Empty;
		[DefaultValue("")] public string raceIntroText_id = string.Empty;
		[DefaultValue("")] public string startingSoonText_id = string.Empty;
		[DefaultValue("")] public string missedRegistrationText_id = string.Empty;
		[DefaultValue("")] public string processingResultsText_id = string.Empty;
		[DefaultValue("")] public string finishedText_id = string.Empty;
		/// <summary>
		/// Keys 15 to 21 hold plain strings used as they are, with no translation lookup.
		/// </summary>
		[DefaultValue("")] public string bannerImage = string.Empty;
		[DefaultValue("")] public string backgroundWashImage = string.Empty;
		[DefaultValue("")] public string ticketsBackground = string.Empty;
		[DefaultValue("")] public string topBottomBorderBanner = string.Empty;
		[DefaultValue("")] public string loadingBanner = string.Empty;
		[DefaultValue("")] public string accentButtonSprite = string.Empty;
		[DefaultValue("")] public string accentColour = string.Empty;
		/// <summary>
		/// Starts as an empty array rather than null.
		/// </summary>
		public HolidayRewardTierFlavour[] tiers = new HolidayRewardTierFlavour[0];
		/// <summary>
		/// Null when the config gives no skin; Write then leaves key 23 out, and the same applies
		/// to the body id at key 25.
		/// </summary>
		[DefaultValue(null)] public uint? playerVehicleSkin_id;
		/// <summary>
		/// None is the default and is never written.
		/// </summary>
		[DefaultValue(LiverySlot.None)] public LiverySlot playerVehicleLivery = LiverySlot.None;
		[DefaultValue(null)] public uint? playerVehicleBody_id;
		/// <summary>
		/// The five flows stay null unless keys 26 to 30 are read.
		/// </summary>
		[DefaultValue(null)] public OnboardingFlowTemplate preFlow;
		[DefaultValue(null)] public OnboardingFlowTemplate registrationFlow;
		[DefaultValue(null)] public OnboardingFlowTemplate runningFlow;
		[DefaultValue(null)] public OnboardingFlowTemplate runningReminderFlow;
		[DefaultValue(null)] public OnboardingFlowTemplate resultsFlow;

		/// <summary>
		/// Caches filled by Tran, one per translated property.
		/// </summary>
		private Translation _name, _sloganText, _hypeText, _rulesText, _holidayRewardCongrats, _ticketOriginCode,
			_ticketDestinationCode, _ticketDestinationName, _raceIntroText, _startingSoonText, _missedRegistrationText,
			_processingResultsText, _finishedText;

		/// <summary>
		/// JsonIgnore keeps the looked-up Translation out of JSON, so only the id field is
		/// serialized.
		/// </summary>
		[JsonIgnore] public Translation name { get { return Tran(ref _name, name_id); } }
		[JsonIgnore] public Translation sloganText { get { return Tran(ref _sloganText, sloganText_id); } }
		[JsonIgnore] public Translation hypeText { get { return Tran(ref _hypeText, hypeText_id); } }
		[JsonIgnore] public Translation rulesText { get { return Tran(ref _rulesText, rulesText_id); } }
		[JsonIgnore] public Translation holidayRewardCongrats { get { return Tran(ref _holidayRewardCongrats, holidayRewardCongrats_id); } }
		[JsonIgnore] public Translation ticketOriginCode { get { return Tran(ref _ticketOriginCode, ticketOriginCode_id); } }
		[JsonIgnore] public Translation ticketDestinationCode { get { return Tran(ref _ticketDestinationCode, ticketDestinationCode_id); } }
		[JsonIgnore] public Translation ticketDestinationName { get { return Tran(ref _ticketDestinationName, ticketDestinationName_id); } }
		[JsonIgnore] public Translation raceIntroText { get { return Tran(ref _raceIntroText, raceIntroText_id); } }
		[JsonIgnore] public Translation startingSoonText { get { return Tran(ref _startingSoonText, startingSoonText_id); } }
		[JsonIgnore] public Translation missedRegistrationText { get { return Tran(ref _missedRegistrationText, missedRegistrationText_id); } }
		[JsonIgnore] public Translation processingResultsText { get { return Tran(ref _processingResultsText, processingResultsText_id); } }
		[JsonIgnore] public Translation finishedText { get { return Tran(ref _finishedText, finishedText_id); } }

		public HolidayFlavour()
		{}

		public HolidayFlavour(ValvivexRoot root) : base(root)
		{}

		/// <summary>
		/// Takes the cache by reference so each property updates its own field.
		/// </summary>
		private Translation Tran(ref Translation cached, string translationId)
		{
			if (_IsPropertyDirty(cached, translationId))
			{
				// Looks the id up in the LangConfig database and stores the result for later
				// reads.
				cached = GetDb<LangConfig>().GetTranslationById(translationId);
			}
			return cached;
		}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch(_key)
			{
				case 1: id = _input.ReadString(); break;
				case 2: name_id = _input.ReadString(); break;
				case 3: sloganText_id = _input.ReadString(); break;
				case 4: hypeText_id = _input.ReadString(); break;
				case 5: rulesText_id = _input.ReadString(); break;
				case 6: holidayRewardCongrats_id = _input.ReadString(); break;
				case 7: ticketOriginCode_id = _input.ReadString(); break;
				case 8: ticketDestinationCode_id = _input.ReadString(); break;
				case 9: ticketDestinationName_id = _input.ReadString(); break;
				case 10: raceIntroText_id = _input.ReadString(); break;
				case 11: startingSoonText_id = _input.ReadString(); break;
				case 12: missedRegistrationText_id = _input.ReadString(); break;
				case 13: processingResultsText_id = _input.ReadString(); break;
				case 14: finishedText_id = _input.ReadString(); break;
				case 15: bannerImage = _input.ReadString(); break;
				case 16: backgroundWashImage = _input.ReadString(); break;
				case 17: ticketsBackground = _input.ReadString(); break;
				case 18: topBottomBorderBanner = _input.ReadString(); break;
				case 19: loadingBanner = _input.ReadString(); break;
				case 20: accentButtonSprite = _input.ReadString(); break;
				case 21: accentColour = _input.ReadString(); break;
				// Tiers are read as a whole array in one key.
				case 22: tiers = (HolidayRewardTierFlavour[])_input.ReadObjects(typeof(HolidayRewardTierFlavour)); break;
				// The nullable field gets a value only when key 23 is present.
				case 23: playerVehicleSkin_id = _input.ReadUint(); break;
				// The livery is stored as a uint and cast back to the enum.
				case 24: playerVehicleLivery = (LiverySlot)_input.ReadUint(); break;
				case 25: playerVehicleBody_id = _input.ReadUint(); break;
				case 26: preFlow = (OnboardingFlowTemplate)_input.ReadObject(typeof(OnboardingFlowTemplate)); break;
				case 27: registrationFlow = (OnboardingFlowTemplate)_input.ReadObject(typeof(OnboardingFlowTemplate)); break;
				case 28: runningFlow = (OnboardingFlowTemplate)_input.ReadObject(typeof(OnboardingFlowTemplate)); break;
				case 29: runningReminderFlow = (OnboardingFlowTemplate)_input.ReadObject(typeof(OnboardingFlowTemplate)); break;
				case 30: resultsFlow = (OnboardingFlowTemplate)_input.ReadObject(typeof(OnboardingFlowTemplate)); break;
				// Unknown keys are skipped.
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			// The array order sets the key numbers: index i is written as key i+1 (accentColour,
			// at index 20, becomes key 21), so inserting or reordering entries changes the keys.
			string[] strings =
			{
				id, name_id, sloganText_id, hypeText_id, rulesText_id, holidayRewardCongrats_id, ticketOriginCode_id,
				ticketDestinationCode_id, ticketDestinationName_id, raceIntroText_id, startingSoonText_id,
				missedRegistrationText_id, processingResultsText_id, finishedText_id, bannerImage, backgroundWashImage,
				ticketsBackground, topBottomBorderBanner, loadingBanner, accentButtonSprite, accentColour
			};
			for (int i = 0; i < strings.Length; i++)
			{
				// Empty strings are not written and read back as empty.
				if (!string.IsNullOrEmpty(strings[i])) _output.Write((uint)(i + 1), strings[i]);
			}
			// Written whenever tiers is not null, including an empty array.
			if (tiers != null) _output.Write(22, (ProtoItem[])tiers);
			// Only a set value is written.
			if (playerVehicleSkin_id.HasValue) _output.Write(23, playerVehicleSkin_id.Value);
			if (playerVehicleLivery != LiverySlot.None) _output.Write(24, (uint)playerVehicleLivery);
			if (playerVehicleBody_id.HasValue) _output.Write(25, playerVehicleBody_id.Value);
			if (preFlow != null) _output.Write(26, preFlow, true);
			if (registrationFlow != null) _output.Write(27, registrationFlow, true);
			if (runningFlow != null) _output.Write(28, runningFlow, true);
			if (runningReminderFlow != null) _output.Write(29, runningReminderFlow, true);
			if (resultsFlow != null) _output.Write(30, resultsFlow, true);
		}
	}
}
