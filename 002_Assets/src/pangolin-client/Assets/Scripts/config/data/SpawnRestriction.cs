using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config {
	/// <summary>
	/// Spawn condition set read from and written to the keyed proto stream. Each field equal to its
	/// default (None, 0, false or empty) is left out on write and restored from the initializer on
	/// read.
	/// </summary>
	public class SpawnRestriction : ValvivexItem {
	
		/// <summary>
		/// Enums travel as their uint value: a uint cast on write and ReadUint on read. Renumbering
		/// UpgradeType or StatType members changes what stored data means.
		/// </summary>
		[System.ComponentModel.DefaultValue(UpgradeType.None)]
		public UpgradeType playerUpgradeType = UpgradeType.None;
	
		[System.ComponentModel.DefaultValue(0)]
		public int playerUpgradeLevel = 0;
	
		[System.ComponentModel.DefaultValue(UpgradeType.None)]
		public UpgradeType playerVehicleUpgradeType = UpgradeType.None;
	
		[System.ComponentModel.DefaultValue(0)]
		public int playerVehicleUpgradeLevel = 0;
	
		[System.ComponentModel.DefaultValue(0)]
		public int playerVehicleLevel = 0;
	
		[System.ComponentModel.DefaultValue(0)]
		public int playerLevel = 0;
	
		[System.ComponentModel.DefaultValue(false)]
		public bool playerUpgradeUnlocked = false;
	
		[System.ComponentModel.DefaultValue(false)]
		public bool playerVehicleUpgradeUnlocked = false;
	
		[System.ComponentModel.DefaultValue(0)]
		public int dronesUnlocked = 0;
	
		[System.ComponentModel.DefaultValue(StatType.None)]
		public StatType statType = StatType.None;
	
		[System.ComponentModel.DefaultValue(0)]
		public int transformationsUnlocked = 0;
	
		/// <summary>
		/// Controls the visibility of stats spawns (eg: Coins collected).
		/// <para>Provides the amount to this Stat Ban that the Client must have before being removed. </para>
		/// </summary>
		[System.ComponentModel.DefaultValue(0L)]
		public long statAmount = 0L;
	
		[System.ComponentModel.DefaultValue("")]
		public string activeEvent_id = string.Empty;
		private EventTemplate _activeEvent;
	
		/// <summary>
		/// Provides:
		/// <para>1) The maximum number of active vehicles of type `maxActiveVehicleTemplate` to be active in the game</para>
		/// <para>2) The maximum number of active vehicles of ALL types to be active in the game</para>
		/// </summary>
		[System.ComponentModel.DefaultValue(0L)]
		public long maxActiveVehicle = 0L;
	
		/// <summary>
		/// Provides the template to be used to contextualize the `maxActiveVehicles` operation.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string maxActiveVehicleTemplate_id = string.Empty;
		private VehicleTemplate _maxActiveVehicleTemplate;
	
		/// <summary>
		/// Provides a list of Missions that must be active in the game.
		/// </summary>
		public string[] activeMissions_id = new string[0];
		private MissionTemplate[] _activeMissions;
	
		/// <summary>
		/// Provides an indication (when [true]) that an individual Mission has been activated by an Event.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool anyEventMission = false;
	
		/// <summary>
		/// Provides the reference to the Player Buff that an Event requires to spawn.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string activePlayerBuff_id = string.Empty;
		private PlayerBuffTemplate _activePlayerBuff;
	
		/// <summary>
		/// Provides the reference to the Player Buff Tag that an Event requires to spawn.
		/// <para>ie: Any Player Buff that has this tag applied must be active to spawn for the Event.</para>
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string activePlayerBuffTag_id = string.Empty;
		private Tag _activePlayerBuffTag;
	

		/// <summary>
		/// The single-id lookups below re-query through _IsPropertyDirty with the stored id.
		/// Assigning null stores an empty id.
		/// </summary>
		[JsonIgnore]
		public EventTemplate activeEvent { get {
			if (_IsPropertyDirty (_activeEvent, activeEvent_id))
				_activeEvent = GetDb<GameConfig>().GetEventDatabaseById(activeEvent_id);
			return _activeEvent;
		} set {
			activeEvent_id = value != null ? value.id : string.Empty;
			_activeEvent = value; } }
		[JsonIgnore]
		public VehicleTemplate maxActiveVehicleTemplate { get {
			if (_IsPropertyDirty (_maxActiveVehicleTemplate, maxActiveVehicleTemplate_id))
				_maxActiveVehicleTemplate = GetDb<GameConfig>().GetNpcVehicleDatabaseById(maxActiveVehicleTemplate_id);
			return _maxActiveVehicleTemplate;
		} set {
			maxActiveVehicleTemplate_id = value != null ? value.id : string.Empty;
			_maxActiveVehicleTemplate = value; } }
		/// <summary>
		/// activeMissions resolves only while its cache is null. Editing activeMissions_id
		/// afterwards does not change what it returns.
		/// </summary>
		[JsonIgnore]
		public MissionTemplate[] activeMissions { get {
			if (_activeMissions == null)
				_activeMissions = GetDb<GameConfig>().GetMissionDatabaseList(activeMissions_id);
			return _activeMissions;
		} set {
			activeMissions_id = _GetListIds(value, (MissionTemplate o) => o.id);
			_activeMissions = value; } }
		/// <summary>
		/// PlayerBuffTemplate exposes its key as Id, not id, so this setter reads value.Id.
		/// </summary>
		[JsonIgnore]
		public PlayerBuffTemplate activePlayerBuff { get {
			if (_IsPropertyDirty (_activePlayerBuff, activePlayerBuff_id))
				_activePlayerBuff = GetDb<GameConfig>().GetPlayerBuffTemplateById(activePlayerBuff_id);
			return _activePlayerBuff;
		} set {
			activePlayerBuff_id = value != null ? value.Id : string.Empty;
			_activePlayerBuff = value; } }
		[JsonIgnore]
		public Tag activePlayerBuffTag { get {
			if (_IsPropertyDirty (_activePlayerBuffTag, activePlayerBuffTag_id))
				_activePlayerBuffTag = GetDb<GameConfig>().GetTagById(activePlayerBuffTag_id);
			return _activePlayerBuffTag;
		} set {
			activePlayerBuffTag_id = value != null ? value.id : string.Empty;
			_activePlayerBuffTag = value; } }
	
		public SpawnRestriction() {
		}
	
		public SpawnRestriction(ValvivexRoot root) : base(root) {
		}
	
		/// <summary>
		/// Keys 7, 12 and 16 are not read here. They and any other unknown key go to Skip, and a
		/// repeated key keeps its last value.
		/// </summary>
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch(_key) {
			case 1:
				playerUpgradeType = (UpgradeType)_input.ReadUint ();
				break;
			case 2:
				playerUpgradeLevel = _input.ReadInt ();
				break;
			case 3:
				playerVehicleUpgradeType = (UpgradeType)_input.ReadUint ();
				break;
			case 4:
				playerVehicleUpgradeLevel = _input.ReadInt ();
				break;
			case 5:
				playerVehicleLevel = _input.ReadInt ();
				break;
			case 6:
				playerLevel = _input.ReadInt ();
				break;
			case 8:
				playerUpgradeUnlocked = _input.ReadBool ();
				break;
			case 9:
				playerVehicleUpgradeUnlocked = _input.ReadBool ();
				break;
			case 10:
				dronesUnlocked = _input.ReadInt ();
				break;
			case 11:
				statType = (StatType)_input.ReadUint ();
				break;
			case 13:
				transformationsUnlocked = _input.ReadInt ();
				break;
			case 14:
				statAmount = _input.ReadLong ();
				break;
			case 15:
				activeEvent_id = _input.ReadString ();
				break;
			case 17:
				maxActiveVehicle = _input.ReadLong ();
				break;
			case 18:
				maxActiveVehicleTemplate_id = _input.ReadString ();
				break;
			case 19:
				activeMissions_id = _input.ReadStrings ();
				break;
			case 20:
				anyEventMission = _input.ReadBool ();
				break;
			case 21:
				activePlayerBuff_id = _input.ReadString ();
				break;
			case 22:
				activePlayerBuffTag_id = _input.ReadString ();
				break;
			default:
				_input.Skip ();
				break;
			}
		}
	
		/// <summary>
		/// Write must match ReadKey key for key. The enum keys 1, 3 and 11 need the uint cast so
		/// that ReadUint decodes them.
		/// </summary>
		public override void Write(ProtoOutput _output) {
			if (playerUpgradeType != UpgradeType.None)
				_output.Write (1, (uint)playerUpgradeType);
			if (playerUpgradeLevel != 0)
				_output.Write (2, playerUpgradeLevel);
			if (playerVehicleUpgradeType != UpgradeType.None)
				_output.Write (3, (uint)playerVehicleUpgradeType);
			if (playerVehicleUpgradeLevel != 0)
				_output.Write (4, playerVehicleUpgradeLevel);
			if (playerVehicleLevel != 0)
				_output.Write (5, playerVehicleLevel);
			if (playerLevel != 0)
				_output.Write (6, playerLevel);
			if (playerUpgradeUnlocked)
				_output.Write (8, playerUpgradeUnlocked);
			if (playerVehicleUpgradeUnlocked)
				_output.Write (9, playerVehicleUpgradeUnlocked);
			if (dronesUnlocked != 0)
				_output.Write (10, dronesUnlocked);
			if (statType != StatType.None)
				_output.Write (11, (uint)statType);
			if (transformationsUnlocked != 0)
				_output.Write (13, transformationsUnlocked);
			if (statAmount != 0)
				_output.Write (14, statAmount);
			if (!string.IsNullOrEmpty(activeEvent_id))
				_output.Write (15, activeEvent_id);
			if (maxActiveVehicle != 0)
				_output.Write (17, maxActiveVehicle);
			if (!string.IsNullOrEmpty(maxActiveVehicleTemplate_id))
				_output.Write (18, maxActiveVehicleTemplate_id);
			// Always written, even when empty.
			_output.Write (19, activeMissions_id);
			if (anyEventMission)
				_output.Write (20, anyEventMission);
			if (!string.IsNullOrEmpty(activePlayerBuff_id))
				_output.Write (21, activePlayerBuff_id);
			if (!string.IsNullOrEmpty(activePlayerBuffTag_id))
				_output.Write (22, activePlayerBuffTag_id);
		}
	}
}
