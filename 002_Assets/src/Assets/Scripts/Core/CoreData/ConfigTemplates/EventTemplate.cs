/*
 * Holds one event's configuration and moves it to and from a keyed binary stream. ReadKey assigns
 * one field per numbered key, and Write emits a key only when its field differs from its
 * initializer, so a value left out on write comes back from the initializer on read. Text and
 * mission references are stored as id strings. The JsonIgnore properties turn those ids into
 * objects on demand through GetDb lookups into LangConfig and GameConfig, caching the results in
 * private fields. The four date properties are views over millisecond counts from
 * ValvivexConstants.Epoch, so only the Int64 fields are serialized.
 */
using System;
using valvivex;
using JsonFx.Json;
using pelvotro.sharedlang;
using System.ComponentModel;

namespace pelvotro.pangolin.config
{
	/// <summary>
	/// Field initializers double as the defaults that Write compares against, so changing an
	/// initializer or a DefaultValue without changing the matching test in Write changes what an
	/// omitted key decodes to.
	/// </summary>
	public class EventTemplate : ValvivexItem
	{
		/// <summary>
		/// Written under key 1 even when empty, unlike the optional strings below that are skipped
		/// when empty.
		/// </summary>
		public string id = string.Empty;
		[DefaultValue("")]
		public string Name_id = string.Empty;
		[DefaultValue("")]
		public string Desc_id = string.Empty;
		[DefaultValue(0L)]
		public Int64 ShowDateMsecs = 0;
		[DefaultValue(0L)]
		public Int64 StartDateMsecs = 0;
		[DefaultValue(0L)]
		public Int64 EndDateMsecs = 0;
		[DefaultValue(0L)]
		public Int64 HideDateMsecs = 0;
		/// <summary>
		/// Carried on the wire as an unsigned integer; Sequence is the default, so it is never
		/// written.
		/// </summary>
		[DefaultValue(EventMissionType.Sequence)]
		public EventMissionType MissionType = EventMissionType.Sequence;
		/// <summary>
		/// Ids behind the EventMissions property; Write emits key 10 for this array without
		/// checking for null or empty.
		/// </summary>
		public string[] EventMissions_id = new string[0];
		public RewardWeightingOverride[] RewardWeightingOverrides = new RewardWeightingOverride[0];
		[DefaultValue("")]
		public string Image = string.Empty;
		[DefaultValue(false)]
		public bool Enabled;
		[DefaultValue(0)]
		public int MinPlayerLevel;
		[DefaultValue("")]
		public string CharacterSprite = string.Empty;
		[DefaultValue("")]
		public string CharacterBgSprite = string.Empty;
		[DefaultValue("")]
		public string VehicleSprite = string.Empty;
		/// <summary>
		/// Defaults to true, so Write emits key 18 only when this is false.
		/// </summary>
		[DefaultValue(true)]
		public bool MustGoOnlineToStart = true;
		[DefaultValue("")]
		public string MissionStampSprite = string.Empty;
		[DefaultValue("")]
		public string AllMissionsCompleted_id = string.Empty;
		[DefaultValue("")]
		public string EventEnded_id = string.Empty;
		[DefaultValue(null)]
		public OnboardingFlowTemplate IntroFlow = null;
		[DefaultValue(null)]
		public OnboardingFlowTemplate OutroFlow = null;
		[DefaultValue("")]
		public string PickupCurrency_General = string.Empty;
		[DefaultValue("")]
		public string PickupCurrency1 = string.Empty;
		[DefaultValue("")]
		public string PickupCurrency2 = string.Empty;
		[DefaultValue("")]
		public string PickupCurrency3 = string.Empty;
		[DefaultValue("")]
		public string EventVehiclePrefab = string.Empty;
		[DefaultValue("")]
		public string EventBigVehiclePrefab = string.Empty;
		[DefaultValue("")]
		public string CarTexture = string.Empty;
		[DefaultValue("")]
		public string Colour1 = string.Empty;
		[DefaultValue("")]
		public string Colour2 = string.Empty;
		[DefaultValue("")]
		public string Colour3 = string.Empty;
		[DefaultValue("")]
		public string DecalSprite = string.Empty;
		[DefaultValue("")]
		public string DecalTint = string.Empty;
		[DefaultValue("")]
		public string ClonedFromEventId = string.Empty;
		/// <summary>
		/// Like EventMissions_id, written under key 37 with no emptiness check.
		/// </summary>
		public string[] ClonedByEventIds = new string[0];

		/// <summary>
		/// Cached translation for Name, rebuilt from Name_id by the getter.
		/// </summary>
		private Translation _Name;
		[JsonIgnore]
		public Translation Name
		{
			get
			{
				// The LangConfig lookup runs only when _IsPropertyDirty returns true for the
				// cached value and Name_id; otherwise the cached translation is returned
				// unchanged.
				if(_IsPropertyDirty(_Name, Name_id))
				{
					_Name = GetDb<LangConfig>().GetTranslationById(Name_id);
				}
				return _Name;
			}
			set
			{
				// A null translation sets the id to an empty string, which Write then leaves out
				// of the stream.
				Name_id = value == null ? string.Empty : value.id;
				_Name = value;
			}
		}

		private Translation _Desc;
		[JsonIgnore]
		public Translation Desc
		{
			get
			{
				// Same lookup as Name, keyed by Desc_id.
				if(_IsPropertyDirty(_Desc, Desc_id))
				{
					_Desc = GetDb<LangConfig>().GetTranslationById(Desc_id);
				}
				return _Desc;
			}
			set
			{
				// Null clears Desc_id to empty, as in the Name setter.
				Desc_id = value == null ? string.Empty : value.id;
				_Desc = value;
			}
		}

		public EventTemplate()
		{}

		public EventTemplate(ValvivexRoot root) : base(root)
		{}

		/// <summary>
		/// The getter adds ShowDateMsecs to the epoch. The setter takes the difference and casts
		/// the double TotalMilliseconds to Int64, dropping any fraction; for example, 1500.7 ms is
		/// stored as 1500.
		/// </summary>
		public DateTime ShowDate
		{
			get 
			{ 
				return ValvivexConstants.Epoch.AddMilliseconds(ShowDateMsecs); 
			}
			set 
			{ 
				ShowDateMsecs = (Int64)((value - ValvivexConstants.Epoch).TotalMilliseconds); 
			}
		}

		/// <summary>
		/// Same conversion as ShowDate, over StartDateMsecs.
		/// </summary>
		public DateTime StartDate
		{
			get 
			{ 
				return ValvivexConstants.Epoch.AddMilliseconds(StartDateMsecs); 
			}
			set 
			{ 
				StartDateMsecs = (Int64)((value - ValvivexConstants.Epoch).TotalMilliseconds); 
			}
		}

		/// <summary>
		/// Same conversion as ShowDate, over EndDateMsecs.
		/// </summary>
		public DateTime EndDate
		{
			get 
			{ 
				return ValvivexConstants.Epoch.AddMilliseconds(EndDateMsecs); 
			}
			set 
			{ 
				EndDateMsecs = (Int64)((value - ValvivexConstants.Epoch).TotalMilliseconds); 
			}
		}

		/// <summary>
		/// Same conversion as ShowDate, over HideDateMsecs.
		/// </summary>
		public DateTime HideDate
		{
			get 
			{ 
				return ValvivexConstants.Epoch.AddMilliseconds(HideDateMsecs); 
			}
			set 
			{ 
				HideDateMsecs = (Int64)((value - ValvivexConstants.Epoch).TotalMilliseconds); 
			}
		}

		/// <summary>
		/// Mission templates resolved from EventMissions_id; null until first read or assignment.
		/// </summary>
		private MissionTemplate[] _EventMissions;
		[JsonIgnore]
		public MissionTemplate[] EventMissions
		{
			get 
			{
 				// Looked up only while the cache is null. After the first read, assigning
 				// EventMissions_id directly does not refresh this array, so use the setter to
 				// change both together.
 				if(_EventMissions == null)
				{
					_EventMissions = GetDb<GameConfig>().GetMissionDatabaseList(EventMissions_id);
				}
				return _EventMissions;
			}
			set
			{
				// _GetListIds maps each template to its id, so the serialized id list follows the
				// assigned array.
				EventMissions_id = _GetListIds<MissionTemplate>(value, o => o.id);
				_EventMissions = value;
			}
		}

		private Translation _AllMissionsCompleted;
		[JsonIgnore]
		public Translation AllMissionsCompleted
		{
			get
			{
				// Same dirty-check lookup as Name, keyed by AllMissionsCompleted_id.
				if(_IsPropertyDirty(_AllMissionsCompleted, AllMissionsCompleted_id))
				{
					_AllMissionsCompleted = GetDb<LangConfig>().GetTranslationById(AllMissionsCompleted_id);
				}
				return _AllMissionsCompleted;
			}
			set
			{
				AllMissionsCompleted_id = value == null ? string.Empty : value.id;
				_AllMissionsCompleted = value;
			}
		}

		private Translation _EventEnded;
		[JsonIgnore]
		public Translation EventEnded
		{
			get
			{
				// Same dirty-check lookup as Name, keyed by EventEnded_id.
				if(_IsPropertyDirty(_EventEnded, EventEnded_id))
				{
					_EventEnded = GetDb<LangConfig>().GetTranslationById(EventEnded_id);
				}
				return _EventEnded;
			}
			set
			{
				EventEnded_id = value == null ? string.Empty : value.id;
				_EventEnded = value;
			}
		}

		/// <summary>
		/// Called for each key found in the stream; a field whose key is absent keeps its
		/// initializer. Key 8 has no case and, like any other unknown key, falls through to
		/// default.
		/// </summary>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch(_key)
			{
				case 1:
				{
					id = _input.ReadString();
					return;
				}
				case 2:
				{
					Name_id = _input.ReadString();
					return;
				}
				case 3:
				{
					Desc_id = _input.ReadString();
					return;
				}
				case 4:
				{
					ShowDateMsecs = _input.ReadLong();
					return;
				}
				case 5:
				{
					StartDateMsecs = _input.ReadLong();
					return;
				}
				case 6:
				{
					EndDateMsecs = _input.ReadLong();
					return;
				}
				case 7:
				{
					HideDateMsecs = _input.ReadLong();
					return;
				}
				case 9:
				{
					// Read as an unsigned integer and cast, matching the UInt32 that Write emits
					// for key 9.
					MissionType = (EventMissionType)_input.ReadUint();
					return;
				}
				case 10:
				{
					EventMissions_id = _input.ReadStrings();
					return;
				}
				case 11:
				{
					// ReadObjects returns the decoded items, which are cast here to the concrete
					// array type.
					RewardWeightingOverrides = (RewardWeightingOverride[])_input.ReadObjects(typeof(RewardWeightingOverride));
					return;
				}
				case 12:
				{
					Image = _input.ReadString();
					return;
				}
				case 13:
				{
					Enabled = _input.ReadBool();
					return;
				}
				case 14:
				{
					MinPlayerLevel = _input.ReadInt();
					return;
				}
				case 15:
				{
					CharacterSprite = _input.ReadString();
					return;
				}
				case 16:
				{
					CharacterBgSprite = _input.ReadString();
					return;
				}
				case 17:
				{
					VehicleSprite = _input.ReadString();
					return;
				}
				case 18:
				{
					MustGoOnlineToStart = _input.ReadBool();
					return;
				}
				case 19:
				{
					MissionStampSprite = _input.ReadString();
					return;
				}
				case 20:
				{
					AllMissionsCompleted_id = _input.ReadString();
					return;
				}
				case 21:
				{
					EventEnded_id = _input.ReadString();
					return;
				}
				case 22:
				{
					IntroFlow = (OnboardingFlowTemplate)_input.ReadObject(typeof(OnboardingFlowTemplate));
					return;
				}
				case 23:
				{
					OutroFlow = (OnboardingFlowTemplate)_input.ReadObject(typeof(OnboardingFlowTemplate));
					return;
				}
				case 24:
				{
					PickupCurrency_General = _input.ReadString();
					return;
				}
				case 25:
				{
					PickupCurrency1 = _input.ReadString();
					return;
				}
				case 26:
				{
					PickupCurrency2 = _input.ReadString();
					return;
				}
				case 27:
				{
					PickupCurrency3 = _input.ReadString();
					return;
				}
				case 28:
				{
					EventVehiclePrefab = _input.ReadString();
					return;
				}
				case 29:
				{
					EventBigVehiclePrefab = _input.ReadString();
					return;
				}
				case 30:
				{
					CarTexture = _input.ReadString();
					return;
				}
				case 31:
				{
					Colour1 = _input.ReadString();
					return;
				}
				case 32:
				{
					Colour2 = _input.ReadString();
					return;
				}
				case 33:
				{
					Colour3 = _input.ReadString();
					return;
				}
				case 34:
				{
					DecalSprite = _input.ReadString();
					return;
				}
				case 35:
				{
					DecalTint = _input.ReadString();
					return;
				}
				case 36:
				{
					ClonedFromEventId = _input.ReadString();
					return;
				}
				case 37:
				{
					ClonedByEventIds = _input.ReadStrings();
					return;
				}
				default:
				{
					// Skip discards the unknown key's value so reading can continue with the next
					// key.
					_input.Skip();
					return;
				}
			}
		}
		
		/// <summary>
		/// Key numbers here must match ReadKey's cases. Each guarded field is emitted only when it
		/// differs from its initializer, so a default field produces no key and is restored by the
		/// initializer when read back.
		/// </summary>
		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, id);

			if(!string.IsNullOrEmpty(Name_id))
			{
				_output.Write(2, Name_id);
			}

			if(!string.IsNullOrEmpty(Desc_id))
			{
				_output.Write(3, Desc_id);
			}

			if(ShowDateMsecs != 0)
			{
				_output.Write(4, ShowDateMsecs);
			}

			if(StartDateMsecs != 0)
			{
				_output.Write(5, StartDateMsecs);
			}

			if(EndDateMsecs != 0)
			{
				_output.Write(6, EndDateMsecs);
			}

			if(HideDateMsecs != 0)
			{
				_output.Write(7, HideDateMsecs);
			}

			if(MissionType != EventMissionType.Sequence)
			{
				_output.Write(9, (UInt32)MissionType);
			}

			// Unconditional, like key 1 and key 37.
			_output.Write(10, EventMissions_id);

			// Guarded by null rather than by emptiness, so an empty array is still written.
			if(RewardWeightingOverrides != null)
			{
				_output.Write(11, RewardWeightingOverrides);
			}

			if(!string.IsNullOrEmpty(Image))
			{
				_output.Write(12, Image);
			}

			// Only true is emitted, because false is the initializer.
			if(Enabled != false)
			{
				_output.Write(13, Enabled);
			}

			if(MinPlayerLevel != 0)
			{
				_output.Write(14, MinPlayerLevel);
			}

			if(!string.IsNullOrEmpty(CharacterSprite))
			{
				_output.Write(15, CharacterSprite);
			}

			if(!string.IsNullOrEmpty(CharacterBgSprite))
			{
				_output.Write(16, CharacterBgSprite);
			}

			if(!string.IsNullOrEmpty(VehicleSprite))
			{
				_output.Write(17, VehicleSprite);
			}

			// Inverted default: only false is emitted.
			if(MustGoOnlineToStart != true)
			{
				_output.Write(18, MustGoOnlineToStart);
			}

			if(!string.IsNullOrEmpty(MissionStampSprite))
			{
				_output.Write(19, MissionStampSprite);
			}

			if(!string.IsNullOrEmpty(AllMissionsCompleted_id))
			{
				_output.Write(20, AllMissionsCompleted_id);
			}

			if(!string.IsNullOrEmpty(EventEnded_id))
			{
				_output.Write(21, EventEnded_id);
			}

			// A null flow writes no key 22, so ReadKey leaves IntroFlow at its null initializer.
			if(IntroFlow != null)
			{
				_output.Write(22, IntroFlow, true);
			}

			if(OutroFlow != null)
			{
				_output.Write(23, OutroFlow, true);
			}
			if (!string.IsNullOrEmpty(PickupCurrency_General))
            {
                _output.Write(24, PickupCurrency_General);
            }
            if (!string.IsNullOrEmpty(PickupCurrency1))
            {
                _output.Write(25, PickupCurrency1);
            }
            if (!string.IsNullOrEmpty(PickupCurrency2))
            {
                _output.Write(26, PickupCurrency2);
            }
            if (!string.IsNullOrEmpty(PickupCurrency3))
            {
                _output.Write(27, PickupCurrency3);
            }
            if (!string.IsNullOrEmpty(EventVehiclePrefab))
            {
                _output.Write(28, EventVehiclePrefab);
            }
            if (!string.IsNullOrEmpty(EventBigVehiclePrefab))
            {
                _output.Write(29, EventBigVehiclePrefab);
            }
			if (!string.IsNullOrEmpty(CarTexture))
            {
                _output.Write(30, CarTexture);
            }
			if (!string.IsNullOrEmpty(Colour1))
            {
                _output.Write(31, Colour1);
            }
			if (!string.IsNullOrEmpty(Colour2))
            {
                _output.Write(32, Colour2);
            }
			if (!string.IsNullOrEmpty(Colour3))
            {
                _output.Write(33, Colour3);
            }
			if (!string.IsNullOrEmpty(DecalSprite))
            {
                _output.Write(34, DecalSprite);
            }
			if (!string.IsNullOrEmpty(DecalTint))
            {
                _output.Write(35, DecalTint);
            }
			if (!string.IsNullOrEmpty(ClonedFromEventId))
            {
                _output.Write(36, ClonedFromEventId);
            }
            // Written without a check, so a null or empty ClonedByEventIds still reaches
            // ProtoOutput.
            _output.Write(37, ClonedByEventIds);
		}
	}
}
