/*
 * Defines config records that read themselves from a tagged binary stream and write themselves
 * back to one, with fields keyed by small integer tags. ReadKey handles one key at a time: it
 * stores the matching field and passes any other key to Skip. Write emits the same tags and mostly
 * leaves out fields still at their declared default, so a fresh object plus the keys read rebuilds
 * the same values. Nested records go through ReadObject/ReadObjects and the ProtoItem overloads of
 * Write; for example, DroneTemplate carries DroneChargeSystem and DroneBuffSystem. Fields ending
 * in _id hold the serialized reference, while JsonIgnore properties resolve it to a template from
 * the GameConfig database and keep the id in step when set.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;
using valvivex;

namespace pelvotro.pangolin.config {
  /// <summary>
  /// Links an id and a schemeRef string to a chest reward stored by id; all three strings are
  /// optional on the wire and are written only when non-empty.
  /// </summary>
  public class DeeplinkReward : ValvivexItem {
    
    /// <summary>
    /// Cache for the resolved chest; reward_id is the value that is serialized, and this field
    /// never is.
    /// </summary>
    private ChestTemplate _reward;
    
    [DefaultValue("")]
    public string id = string.Empty;
    
    [DefaultValue("")]
    public string schemeRef = string.Empty;
    
    [DefaultValue("")]
    public string reward_id = string.Empty;
    
    public DeeplinkReward() {
    }
    
    public DeeplinkReward(ValvivexRoot root) : 
            base(root) {
    }
    
    /// <summary>
    /// JsonIgnore keeps the resolved object out of JSON output, so only reward_id is stored there.
    /// </summary>
    [JsonIgnore()]
    public ChestTemplate reward {
      get {
        // Looks the chest up again only when _IsPropertyDirty reports the cache out of step with
        // reward_id, so repeated reads reuse one lookup.
        if (this._IsPropertyDirty(this._reward, this.reward_id)) {
          this._reward = base.GetDb<GameConfig>().GetChestDatabaseById(this.reward_id);
        }
        return this._reward;
      }
      set {
        // Setting null stores an empty id, which Write then omits, so a cleared reward reads back
        // as no key 3 and an empty reward_id.
        this.reward_id = ((value == null)
                    ? string.Empty
                    : value.id);
        this._reward = value;
      }
    }
    
    /// <summary>
    /// Each case replaces its field, so a repeated key leaves the last value read; any other key
    /// goes to Skip instead of being stored.
    /// </summary>
    protected override void ReadKey(int _key, ProtoInput _input) {
      switch (_key) {
        case 0x1:
          this.id = _input.ReadString();
          break;
        case 0x2:
          this.schemeRef = _input.ReadString();
          break;
        case 0x3:
          this.reward_id = _input.ReadString();
          break;
        default:
          _input.Skip();
          break;
      }
    }
    
    /// <summary>
    /// Empty strings are not written; reading them back leaves the field at its string.Empty
    /// initializer, so the round trip still matches.
    /// </summary>
    public override void Write(ProtoOutput _output) {
      if (!string.IsNullOrEmpty(this.id)) {
        _output.Write(1, this.id);
      }
      if (!string.IsNullOrEmpty(this.schemeRef)) {
        _output.Write(2, this.schemeRef);
      }
      if (!string.IsNullOrEmpty(this.reward_id)) {
        _output.Write(3, this.reward_id);
      }
    }
  }
  
  /// <summary>
  /// Describes a prefab together with a maximum and a minimum float threshold.
  /// </summary>
  public class DestructionItem : ValvivexItem {
    
    [DefaultValue(0f)]
    public float maxHealthThreshold;
    
    [DefaultValue(0f)]
    public float minHealthThreshold;
    
    [DefaultValue("")]
    public string prefab = string.Empty;
    
    public DestructionItem() {
    }
    
    public DestructionItem(ValvivexRoot root) : 
            base(root) {
    }
    
    /// <summary>
    /// Tag order need not follow declaration order: prefab is key 1 though it is declared last.
    /// </summary>
    protected override void ReadKey(int _key, ProtoInput _input) {
      switch (_key) {
        case 0x1:
          this.prefab = _input.ReadString();
          break;
        case 0x2:
          this.maxHealthThreshold = _input.ReadFloat();
          break;
        case 0x3:
          this.minHealthThreshold = _input.ReadFloat();
          break;
        default:
          _input.Skip();
          break;
      }
    }
    
    /// <summary>
    /// Zero thresholds are skipped; e.g. max 0.75 and min 0 writes only key 2 (plus key 1 if prefab
    /// is set), and a reader left at the 0f initializer gets the same min back. The compare is
    /// exact, so -0f is also skipped and reads back as 0f.
    /// </summary>
    public override void Write(ProtoOutput _output) {
      if (!string.IsNullOrEmpty(this.prefab)) {
        _output.Write(1, this.prefab);
      }
      if ((this.maxHealthThreshold != 0f)) {
        _output.Write(2, this.maxHealthThreshold);
      }
      if ((this.minHealthThreshold != 0f)) {
        _output.Write(3, this.minHealthThreshold);
      }
    }
  }
  
  /// <summary>
  /// Groups an id with an ordered array of DestructionItem levels.
  /// </summary>
  public class DestructionTemplate : ValvivexItem {
    
    public string id = string.Empty;
    
    /// <summary>
    /// Starts as an empty array rather than null, so callers can iterate it even when no key 2 was
    /// read.
    /// </summary>
    public DestructionItem[] destructionLevels = new DestructionItem[0];
    
    public DestructionTemplate() {
    }
    
    public DestructionTemplate(ValvivexRoot root) : 
            base(root) {
    }
    
    protected override void ReadKey(int _key, ProtoInput _input) {
      switch (_key) {
        case 0x1:
          this.id = _input.ReadString();
          break;
        case 0x2:
          // Replaces the whole array with the items ReadObjects returns.
          this.destructionLevels = ((DestructionItem[])(_input.ReadObjects(typeof(DestructionItem))));
          break;
        default:
          _input.Skip();
          break;
      }
    }
    
    public override void Write(ProtoOutput _output) {
      // The id is written even when empty, unlike the optional strings in the other records.
      _output.Write(1, this.id);
      // A non-null array, including an empty one, is passed on; only null skips key 2.
      if ((this.destructionLevels != null)) {
        _output.Write(2, ((ProtoItem[])(this.destructionLevels)));
      }
    }
  }
  
  /// <summary>
  /// Holds an id, a list of device model strings, per-orientation settings and an optional
  /// AspectRatioMatcher.
  /// </summary>
  public class DeviceUiConfig : ValvivexItem {
    
    /// <summary>
    /// Null by default and written only when set, so absence on the wire means null.
    /// </summary>
    [DefaultValue(null)]
    public AspectRatioMatcher aspectRatioMatcher;
    
    public string id = string.Empty;
    
    public string[] deviceModels = new string[0];
    
    public DeviceUiScreenOrientationConfig[] orientationConfig = new DeviceUiScreenOrientationConfig[0];
    
    public DeviceUiConfig() {
    }
    
    public DeviceUiConfig(ValvivexRoot root) : 
            base(root) {
    }
    
    protected override void ReadKey(int _key, ProtoInput _input) {
      switch (_key) {
        case 0x1:
          this.id = _input.ReadString();
          break;
        case 0x2:
          // ReadStrings replaces the whole model list in one step.
          this.deviceModels = _input.ReadStrings();
          break;
        case 0x3:
          this.orientationConfig = ((DeviceUiScreenOrientationConfig[])(_input.ReadObjects(typeof(DeviceUiScreenOrientationConfig))));
          break;
        case 0x4:
          // Read as a nested record; if key 4 never appears the field stays null.
          this.aspectRatioMatcher = ((AspectRatioMatcher)(_input.ReadObject(typeof(AspectRatioMatcher))));
          break;
        default:
          _input.Skip();
          break;
      }
    }
    
    public override void Write(ProtoOutput _output) {
      _output.Write(1, this.id);
      // deviceModels goes to Write with no null or empty check; the string[0] initializer keeps it
      // non-null unless code assigns null.
      _output.Write(2, this.deviceModels);
      if ((this.orientationConfig != null)) {
        _output.Write(3, ((ProtoItem[])(this.orientationConfig)));
      }
      if ((this.aspectRatioMatcher != null)) {
        _output.Write(4, ((ProtoItem)(this.aspectRatioMatcher)), true);
      }
    }
  }
  
  /// <summary>
  /// Holds safe-region insets, scaler and camera values and an input multiplier, tagged with the
  /// screen orientations they apply to.
  /// </summary>
  public class DeviceUiScreenOrientationConfig : ValvivexItem {
    
    [DefaultValue(0)]
    public int safeRegionTop;
    
    [DefaultValue(0)]
    public int safeRegionBottom;
    
    [DefaultValue(0)]
    public int safeRegionLeft;
    
    [DefaultValue(0)]
    public int safeRegionRight;
    
    [DefaultValue(0f)]
    public float scalerMatchWidthOrHeight;
    
    [DefaultValue(0f)]
    public float inGameCameraZoom;
    
    /// <summary>
    /// Orientations are held as enum values but travel as unsigned integers under key 2.
    /// </summary>
    public UiConfigScreenOrientation[] ScreenOrientation = new UiConfigScreenOrientation[0];
    
    /// <summary>
    /// The only non-zero default in this record: the initializer, the attribute and the 0.36f
    /// compare in Write must agree, or a reader would restore a different value for an omitted key.
    /// </summary>
    [DefaultValue(0.36f)]
    public float inGameInputMultiplier = 0.36F;
    
    public DeviceUiScreenOrientationConfig() {
    }
    
    public DeviceUiScreenOrientationConfig(ValvivexRoot root) : 
            base(root) {
    }
    
    /// <summary>
    /// Keys 1 and 3 have no case and are skipped like any unknown key.
    /// </summary>
    protected override void ReadKey(int _key, ProtoInput _input) {
      switch (_key) {
        case 0x2:
          // The list arrives as uints, and each is cast through int to the enum, so a value of 2
          // becomes (UiConfigScreenOrientation)2 whether or not the enum names it.
          uint[] values = _input.ReadUints();
          this.ScreenOrientation = new UiConfigScreenOrientation[values.Length];
          // The loop runs from the last index down but writes each value to the same index, so
          // order is kept: values {0, 1} give orientations {(0), (1)}.
          for (int i = (this.ScreenOrientation.Length - 1); (i >= 0); i--) {
            this.ScreenOrientation[i] = ((UiConfigScreenOrientation)(((int)(values[i]))));
          }
          break;
        case 0x4:
          this.safeRegionTop = _input.ReadInt();
          break;
        case 0x5:
          this.safeRegionBottom = _input.ReadInt();
          break;
        case 0x6:
          this.safeRegionLeft = _input.ReadInt();
          break;
        case 0x7:
          this.safeRegionRight = _input.ReadInt();
          break;
        case 0x8:
          this.scalerMatchWidthOrHeight = _input.ReadFloat();
          break;
        case 0x9:
          this.inGameCameraZoom = _input.ReadFloat();
          break;
        case 0xa:
          this.inGameInputMultiplier = _input.ReadFloat();
          break;
        default:
          _input.Skip();
          break;
      }
    }
    
    public override void Write(ProtoOutput _output) {
      // Each orientation is written as its own key-2 uint entry, in array order; an empty or null
      // array writes nothing.
      if (((this.ScreenOrientation != null) 
                  && (this.ScreenOrientation.Length > 0))) {
        for (int i = 0; (i < this.ScreenOrientation.Length); i++) {
          _output.Write(2, ((uint)(this.ScreenOrientation[i])));
        }
      }
      if ((this.safeRegionTop != 0)) {
        _output.Write(4, this.safeRegionTop);
      }
      if ((this.safeRegionBottom != 0)) {
        _output.Write(5, this.safeRegionBottom);
      }
      if ((this.safeRegionLeft != 0)) {
        _output.Write(6, this.safeRegionLeft);
      }
      if ((this.safeRegionRight != 0)) {
        _output.Write(7, this.safeRegionRight);
      }
      if ((this.scalerMatchWidthOrHeight != 0f)) {
        _output.Write(8, this.scalerMatchWidthOrHeight);
      }
      if ((this.inGameCameraZoom != 0f)) {
        _output.Write(9, this.inGameCameraZoom);
      }
      // Compared against 0.36f, not zero: 0.36 is left out, while 0 is written as key 10 so a
      // reader does not fall back to 0.36.
      if ((this.inGameInputMultiplier != 0.36f)) {
        _output.Write(10, this.inGameInputMultiplier);
      }
    }
  }
  
  /// <summary>
  /// Ties an upgrade type to a list of buff templates referenced by id.
  /// </summary>
  public class DroneBuffSystem : ValvivexItem {
    
    [DefaultValue(UpgradeType.None)]
    public UpgradeType upgradeType = UpgradeType.None;
    
    /// <summary>
    /// Cached list resolved from chargeBuff_id; null means it has not been looked up yet.
    /// </summary>
    private BuffTemplate[] _chargeBuff;
    
    public string[] chargeBuff_id = new string[0];
    
    public DroneBuffSystem() {
    }
    
    public DroneBuffSystem(ValvivexRoot root) : 
            base(root) {
    }
    
    [JsonIgnore()]
    public BuffTemplate[] chargeBuff {
      get {
        // Unlike the single-reference properties, this lookup runs only while the cache is null,
        // so assigning chargeBuff_id directly after a read keeps returning the earlier list until
        // the setter replaces it.
        if ((this._chargeBuff == null)) {
          this._chargeBuff = base.GetDb<GameConfig>().GetBuffDatabaseList(this.chargeBuff_id);
        }
        return this._chargeBuff;
      }
      set {
        // _GetListIds maps each template to its id with the given lambda, keeping the id list and
        // the cache in step.
        this.chargeBuff_id = this._GetListIds(value, ((Func<BuffTemplate, string>)((BuffTemplate o) => o.id)));
        this._chargeBuff = value;
      }
    }
    
    protected override void ReadKey(int _key, ProtoInput _input) {
      switch (_key) {
        case 0x1:
          // Enums come in as uint and are cast through int; Write casts them back to uint, so the
          // numeric value survives the round trip.
          this.upgradeType = ((UpgradeType)(((int)(_input.ReadUint()))));
          break;
        case 0x2:
          this.chargeBuff_id = _input.ReadStrings();
          break;
        default:
          _input.Skip();
          break;
      }
    }
    
    public override void Write(ProtoOutput _output) {
      // None is the default and is left out; any other type is written as key 1.
      if ((this.upgradeType != UpgradeType.None)) {
        _output.Write(1, ((uint)(this.upgradeType)));
      }
      // The id list is always written, even when empty.
      _output.Write(2, this.chargeBuff_id);
    }
  }
  
  /// <summary>
  /// Describes a charge setup: an upgrade type, a stat type, an optional buff and pickup referenced
  /// by id, and a list of long values.
  /// </summary>
  public class DroneChargeSystem : ValvivexItem {
    
    [DefaultValue(UpgradeType.None)]
    public UpgradeType upgradeType = UpgradeType.None;
    
    private BuffTemplate _chargeBuff;
    
    [DefaultValue("")]
    public string chargeBuff_id = string.Empty;
    
    [DefaultValue(StatType.None)]
    public StatType chargeType = StatType.None;
    
    private PickupTemplate _chargePickup;
    
    [DefaultValue("")]
    public string chargePickup_id = string.Empty;
    
    /// <summary>
    /// Starts empty and is written under key 6 on every Write, without a check.
    /// </summary>
    public long[] chargeValues = new long[0];
    
    public DroneChargeSystem() {
    }
    
    public DroneChargeSystem(ValvivexRoot root) : 
            base(root) {
    }
    
    [JsonIgnore()]
    public BuffTemplate chargeBuff {
      get {
        // Resolved from the buff database only when the cache is stale against chargeBuff_id.
        if (this._IsPropertyDirty(this._chargeBuff, this.chargeBuff_id)) {
          this._chargeBuff = base.GetDb<GameConfig>().GetBuffDatabaseById(this.chargeBuff_id);
        }
        return this._chargeBuff;
      }
      set {
        // Null clears the id to empty, which Write then drops.
        this.chargeBuff_id = ((value == null)
                    ? string.Empty
                    : value.id);
        this._chargeBuff = value;
      }
    }
    
    [JsonIgnore()]
    public PickupTemplate chargePickup {
      get {
        // Same lazy pattern as chargeBuff, but resolved from the pickup database.
        if (this._IsPropertyDirty(this._chargePickup, this.chargePickup_id)) {
          this._chargePickup = base.GetDb<GameConfig>().GetPickupDatabaseById(this.chargePickup_id);
        }
        return this._chargePickup;
      }
      set {
        this.chargePickup_id = ((value == null)
                    ? string.Empty
                    : value.id);
        this._chargePickup = value;
      }
    }
    
    /// <summary>
    /// Key 4 has no case here and is skipped like any unknown key.
    /// </summary>
    protected override void ReadKey(int _key, ProtoInput _input) {
      switch (_key) {
        case 0x1:
          this.upgradeType = ((UpgradeType)(((int)(_input.ReadUint()))));
          break;
        case 0x2:
          this.chargeBuff_id = _input.ReadString();
          break;
        case 0x3:
          this.chargeType = ((StatType)(((int)(_input.ReadUint()))));
          break;
        case 0x5:
          this.chargePickup_id = _input.ReadString();
          break;
        case 0x6:
          this.chargeValues = _input.ReadLongs();
          break;
        default:
          _input.Skip();
          break;
      }
    }
    
    public override void Write(ProtoOutput _output) {
      if ((this.upgradeType != UpgradeType.None)) {
        _output.Write(1, ((uint)(this.upgradeType)));
      }
      if (!string.IsNullOrEmpty(this.chargeBuff_id)) {
        _output.Write(2, this.chargeBuff_id);
      }
      if ((this.chargeType != StatType.None)) {
        _output.Write(3, ((uint)(this.chargeType)));
      }
      if (!string.IsNullOrEmpty(this.chargePickup_id)) {
        _output.Write(5, this.chargePickup_id);
      }
      _output.Write(6, this.chargeValues);
    }
  }
  
  /// <summary>
  /// Config for one drone: identity, unlock cost and requirements, visuals, placement and offsets,
  /// weapon hardpoints, upgrade options, colours and optional charge and buff systems.
  /// </summary>
  public class DroneTemplate : ValvivexItem {
    
    public string id = string.Empty;
    
    [DefaultValue("")]
    public string name = string.Empty;
    
    [DefaultValue(null)]
    public Resource unlock_cost;
    
    public WeaponHardpointItem[] weaponHardpoints = new WeaponHardpointItem[0];
    
    /// <summary>
    /// A non-empty default: Write omits the value only when it equals this exact path, so the
    /// initializer, the attribute and the compare in Write must change together.
    /// </summary>
    [DefaultValue("Sprites/Explosions/DroneExplosion_01")]
    public string explosionPrefab = "Sprites/Explosions/DroneExplosion_01";
    
    [DefaultValue("")]
    public string prefab = string.Empty;
    
    [DefaultValue(0f)]
    public float worldSize;
    
    public UpgradeItem[] upgradeOptions = new UpgradeItem[0];
    
    [DefaultValue(0f)]
    public float horizontalOffset;
    
    [DefaultValue(0f)]
    public float duration;
    
    /// <summary>
    /// Defaults to true, so only false is written as key 15; a missing key reads back as true.
    /// </summary>
    [DefaultValue(true)]
    public bool permanent = true;
    
    [DefaultValue(null)]
    public VehicleUnlockRequirementOtherVehicle requireOtherVehicle;
    
    [DefaultValue(null)]
    public VehicleUnlockRequirementPlayerLevel requirePlayerLevel;
    
    [DefaultValue(null)]
    public VehicleUnlockRequirementStat requireStat;
    
    /// <summary>
    /// There is no initializer, so the field starts at the enum's zero value, while Write leaves it
    /// out only when it equals Linear.
    /// </summary>
    [DefaultValue(DronePlacementType.Linear)]
    public DronePlacementType placementType;
    
    [DefaultValue(0f)]
    public float verticalOffset;
    
    public ColorTemplate[] colors = new ColorTemplate[0];
    
    [DefaultValue(null)]
    public DroneChargeSystem droneChargeSystem;
    
    [DefaultValue(null)]
    public DroneBuffSystem droneBuffSystem;
    
    [DefaultValue("")]
    public string blurryImage = string.Empty;
    
    public DroneTemplate() {
    }
    
    public DroneTemplate(ValvivexRoot root) : 
            base(root) {
    }
    
    /// <summary>
    /// Tags 3, 7, 8 and 0xA have no case and go to Skip; the hex tags match the decimal ones in
    /// Write, e.g. 0xB is 11 and 0x18 is 24.
    /// </summary>
    protected override void ReadKey(int _key, ProtoInput _input) {
      switch (_key) {
        case 0x1:
          this.id = _input.ReadString();
          break;
        case 0x2:
          this.name = _input.ReadString();
          break;
        case 0x4:
          this.unlock_cost = ((Resource)(_input.ReadObject(typeof(Resource))));
          break;
        case 0x5:
          this.weaponHardpoints = ((WeaponHardpointItem[])(_input.ReadObjects(typeof(WeaponHardpointItem))));
          break;
        case 0x6:
          this.explosionPrefab = _input.ReadString();
          break;
        case 0x9:
          this.prefab = _input.ReadString();
          break;
        case 0xB:
          this.worldSize = _input.ReadFloat();
          break;
        case 0xC:
          this.upgradeOptions = ((UpgradeItem[])(_input.ReadObjects(typeof(UpgradeItem))));
          break;
        case 0xD:
          this.horizontalOffset = _input.ReadFloat();
          break;
        case 0xE:
          this.duration = _input.ReadFloat();
          break;
        case 0xF:
          this.permanent = _input.ReadBool();
          break;
        case 0x10:
          this.requireOtherVehicle = ((VehicleUnlockRequirementOtherVehicle)(_input.ReadObject(typeof(VehicleUnlockRequirementOtherVehicle))));
          break;
        case 0x11:
          this.requirePlayerLevel = ((VehicleUnlockRequirementPlayerLevel)(_input.ReadObject(typeof(VehicleUnlockRequirementPlayerLevel))));
          break;
        case 0x12:
          this.requireStat = ((VehicleUnlockRequirementStat)(_input.ReadObject(typeof(VehicleUnlockRequirementStat))));
          break;
        case 0x13:
          this.placementType = ((DronePlacementType)(((int)(_input.ReadUint()))));
          break;
        case 0x14:
          this.verticalOffset = _input.ReadFloat();
          break;
        case 0x15:
          this.colors = ((ColorTemplate[])(_input.ReadObjects(typeof(ColorTemplate))));
          break;
        case 0x16:
          this.droneChargeSystem = ((DroneChargeSystem)(_input.ReadObject(typeof(DroneChargeSystem))));
          break;
        case 0x17:
          this.droneBuffSystem = ((DroneBuffSystem)(_input.ReadObject(typeof(DroneBuffSystem))));
          break;
        case 0x18:
          this.blurryImage = _input.ReadString();
          break;
        default:
          _input.Skip();
          break;
      }
    }
    
    public override void Write(ProtoOutput _output) {
      // id is written unconditionally, even when empty.
      _output.Write(1, this.id);
      if (!string.IsNullOrEmpty(this.name)) {
        _output.Write(2, this.name);
      }
      // Nested objects are written only when non-null, so a null requirement or system reads back
      // as null.
      if ((this.unlock_cost != null)) {
        _output.Write(4, ((ProtoItem)(this.unlock_cost)), true);
      }
      if ((this.weaponHardpoints != null)) {
        _output.Write(5, ((ProtoItem[])(this.weaponHardpoints)));
      }
      if ((this.explosionPrefab != "Sprites/Explosions/DroneExplosion_01")) {
        _output.Write(6, this.explosionPrefab);
      }
      if (!string.IsNullOrEmpty(this.prefab)) {
        _output.Write(9, this.prefab);
      }
      if ((this.worldSize != 0f)) {
        _output.Write(11, this.worldSize);
      }
      if ((this.upgradeOptions != null)) {
        _output.Write(12, ((ProtoItem[])(this.upgradeOptions)));
      }
      if ((this.horizontalOffset != 0f)) {
        _output.Write(13, this.horizontalOffset);
      }
      if ((this.duration != 0f)) {
        _output.Write(14, this.duration);
      }
      if ((this.permanent != true)) {
        _output.Write(15, this.permanent);
      }
      if ((this.requireOtherVehicle != null)) {
        _output.Write(16, ((ProtoItem)(this.requireOtherVehicle)), true);
      }
      if ((this.requirePlayerLevel != null)) {
        _output.Write(17, ((ProtoItem)(this.requirePlayerLevel)), true);
      }
      if ((this.requireStat != null)) {
        _output.Write(18, ((ProtoItem)(this.requireStat)), true);
      }
      if ((this.placementType != DronePlacementType.Linear)) {
        _output.Write(19, ((uint)(this.placementType)));
      }
      if ((this.verticalOffset != 0f)) {
        _output.Write(20, this.verticalOffset);
      }
      if ((this.colors != null)) {
        _output.Write(21, ((ProtoItem[])(this.colors)));
      }
      if ((this.droneChargeSystem != null)) {
        _output.Write(22, ((ProtoItem)(this.droneChargeSystem)), true);
      }
      if ((this.droneBuffSystem != null)) {
        _output.Write(23, ((ProtoItem)(this.droneBuffSystem)), true);
      }
      if (!string.IsNullOrEmpty(this.blurryImage)) {
        _output.Write(24, this.blurryImage);
      }
    }
  }
  
  /// <summary>
  /// Pairs a bool value with an environment string and an envGroup string.
  /// </summary>
  public class EnvironmentBool : ValvivexItem {
    
    [DefaultValue(false)]
    public bool value;
    
    [DefaultValue("")]
    public string environment = string.Empty;
    
    [DefaultValue("")]
    public string envGroup = string.Empty;
    
    public EnvironmentBool() {
    }
    
    public EnvironmentBool(ValvivexRoot root) : 
            base(root) {
    }
    
    protected override void ReadKey(int _key, ProtoInput _input) {
      switch (_key) {
        case 0x1:
          this.environment = _input.ReadString();
          break;
        case 0x2:
          this.envGroup = _input.ReadString();
          break;
        case 0x3:
          this.value = _input.ReadBool();
          break;
        default:
          _input.Skip();
          break;
      }
    }
    
    public override void Write(ProtoOutput _output) {
      if (!string.IsNullOrEmpty(this.environment)) {
        _output.Write(1, this.environment);
      }
      if (!string.IsNullOrEmpty(this.envGroup)) {
        _output.Write(2, this.envGroup);
      }
      // False is the default and is left out, so an item with value false and both strings empty
      // writes no keys at all.
      if ((this.value != false)) {
        _output.Write(3, this.value);
      }
    }
  }
  
  /// <summary>
  /// Same layout as EnvironmentBool, with a long value under key 3.
  /// </summary>
  public class EnvironmentLong : ValvivexItem {
    
    [DefaultValue(((long)(0)))]
    public long value;
    
    [DefaultValue("")]
    public string environment = string.Empty;
    
    [DefaultValue("")]
    public string envGroup = string.Empty;
    
    public EnvironmentLong() {
    }
    
    public EnvironmentLong(ValvivexRoot root) : 
            base(root) {
    }
    
    protected override void ReadKey(int _key, ProtoInput _input) {
      switch (_key) {
        case 0x1:
          this.environment = _input.ReadString();
          break;
        case 0x2:
          this.envGroup = _input.ReadString();
          break;
        case 0x3:
          this.value = _input.ReadLong();
          break;
        default:
          _input.Skip();
          break;
      }
    }
    
    public override void Write(ProtoOutput _output) {
      if (!string.IsNullOrEmpty(this.environment)) {
        _output.Write(1, this.environment);
      }
      if (!string.IsNullOrEmpty(this.envGroup)) {
        _output.Write(2, this.envGroup);
      }
      // Zero is omitted; e.g. value 5 with environment set writes keys 1 and 3 only.
      if ((this.value != ((long)(0)))) {
        _output.Write(3, this.value);
      }
    }
  }
  
  /// <summary>
  /// Holds per-id string overrides for pickup currencies, prefabs, sprites and a link, plus
  /// optional intro and outro onboarding flows.
  /// </summary>
  public class EventOverridesTemplate : ValvivexItem {
    
    public string id = string.Empty;
    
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
    public string BackgroundImage = string.Empty;
    
    [DefaultValue("")]
    public string CharacterSprite = string.Empty;
    
    [DefaultValue("")]
    public string CharacterBgSprite = string.Empty;
    
    [DefaultValue("")]
    public string VehicleSprite = string.Empty;
    
    [DefaultValue("")]
    public string MissionStampSprite = string.Empty;
    
    [DefaultValue("")]
    public string ExternalLinkUrl = string.Empty;
    
    [DefaultValue(null)]
    public OnboardingFlowTemplate IntroFlow;
    
    [DefaultValue(null)]
    public OnboardingFlowTemplate OutroFlow;
    
    public EventOverridesTemplate() {
    }
    
    public EventOverridesTemplate(ValvivexRoot root) : 
            base(root) {
    }
    
    /// <summary>
    /// Keys 1 to 15 map one-to-one onto fields in declaration order, with 0xA to 0xF standing for
    /// 10 to 15.
    /// </summary>
    protected override void ReadKey(int _key, ProtoInput _input) {
      switch (_key) {
        case 0x1:
          this.id = _input.ReadString();
          break;
        case 0x2:
          this.PickupCurrency_General = _input.ReadString();
          break;
        case 0x3:
          this.PickupCurrency1 = _input.ReadString();
          break;
        case 0x4:
          this.PickupCurrency2 = _input.ReadString();
          break;
        case 0x5:
          this.PickupCurrency3 = _input.ReadString();
          break;
        case 0x6:
          this.EventVehiclePrefab = _input.ReadString();
          break;
        case 0x7:
          this.EventBigVehiclePrefab = _input.ReadString();
          break;
        case 0x8:
          this.BackgroundImage = _input.ReadString();
          break;
        case 0x9:
          this.CharacterSprite = _input.ReadString();
          break;
        case 0xA:
          this.CharacterBgSprite = _input.ReadString();
          break;
        case 0xB:
          this.VehicleSprite = _input.ReadString();
          break;
        case 0xC:
          this.MissionStampSprite = _input.ReadString();
          break;
        case 0xD:
          this.ExternalLinkUrl = _input.ReadString();
          break;
        case 0xE:
          this.IntroFlow = ((OnboardingFlowTemplate)(_input.ReadObject(typeof(OnboardingFlowTemplate))));
          break;
        case 0xF:
          this.OutroFlow = ((OnboardingFlowTemplate)(_input.ReadObject(typeof(OnboardingFlowTemplate))));
          break;
        default:
          _input.Skip();
          break;
      }
    }
    
    public override void Write(ProtoOutput _output) {
      // id is always written; each override string is written only when non-empty, so an empty
      // override and an absent one read back the same.
      _output.Write(1, this.id);
      if (!string.IsNullOrEmpty(this.PickupCurrency_General)) {
        _output.Write(2, this.PickupCurrency_General);
      }
      if (!string.IsNullOrEmpty(this.PickupCurrency1)) {
        _output.Write(3, this.PickupCurrency1);
      }
      if (!string.IsNullOrEmpty(this.PickupCurrency2)) {
        _output.Write(4, this.PickupCurrency2);
      }
      if (!string.IsNullOrEmpty(this.PickupCurrency3)) {
        _output.Write(5, this.PickupCurrency3);
      }
      if (!string.IsNullOrEmpty(this.EventVehiclePrefab)) {
        _output.Write(6, this.EventVehiclePrefab);
      }
      if (!string.IsNullOrEmpty(this.EventBigVehiclePrefab)) {
        _output.Write(7, this.EventBigVehiclePrefab);
      }
      if (!string.IsNullOrEmpty(this.BackgroundImage)) {
        _output.Write(8, this.BackgroundImage);
      }
      if (!string.IsNullOrEmpty(this.CharacterSprite)) {
        _output.Write(9, this.CharacterSprite);
      }
      if (!string.IsNullOrEmpty(this.CharacterBgSprite)) {
        _output.Write(10, this.CharacterBgSprite);
      }
      if (!string.IsNullOrEmpty(this.VehicleSprite)) {
        _output.Write(11, this.VehicleSprite);
      }
      if (!string.IsNullOrEmpty(this.MissionStampSprite)) {
        _output.Write(12, this.MissionStampSprite);
      }
      if (!string.IsNullOrEmpty(this.ExternalLinkUrl)) {
        _output.Write(13, this.ExternalLinkUrl);
      }
      // The flows are nested records, written only when set and left null on read when their key
      // is missing.
      if ((this.IntroFlow != null)) {
        _output.Write(14, ((ProtoItem)(this.IntroFlow)), true);
      }
      if ((this.OutroFlow != null)) {
        _output.Write(15, ((ProtoItem)(this.OutroFlow)), true);
      }
    }
  }
}
