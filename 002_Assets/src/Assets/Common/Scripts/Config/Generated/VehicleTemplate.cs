/*
 * Holds one vehicle's configuration record and moves it to and from a keyed binary stream. ReadKey
 * receives one numbered key at a time and stores the matching value into a field. Write emits each
 * field under the same key, but skips any value equal to what the field holds on a fresh instance.
 * Links to other records are kept as id fields: strings, except for the nullable skin id. The
 * JsonIgnore properties turn those ids into objects by looking them up in the GameConfig database
 * and caching the result in a private field. Setting such a property rewrites its id, so the id is
 * always what gets serialized.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;
using valvivex;
namespace pelvotro.pangolin.config
{
  public class VehicleTemplate : ValvivexItem
  {
    /// <summary>
    /// id has no DefaultValueAttribute, and Write emits it under key 1 even when it is empty; no
    /// other field of this class is written unconditionally.
    /// </summary>
    public String id = String.Empty;
    [DefaultValueAttribute("")]
    public String name = String.Empty;
    [DefaultValueAttribute(0)]
    public Int32 collisionDamage;
    [DefaultValueAttribute(0)]
    public Int32 health;
    [DefaultValueAttribute("")]
    public String prefab = String.Empty;
    [DefaultValueAttribute("")]
    public String explosionPrefab = String.Empty;
    [DefaultValueAttribute("")]
    public String lootTable_id = String.Empty;
    /// <summary>
    /// Cache behind the lootTable property. It is never serialized: only lootTable_id is read and
    /// written. The other private fields named after a link (_moveSequence, _destruction and so on)
    /// play the same role for their properties.
    /// </summary>
    private LootTableTemplate _lootTable;
    [DefaultValueAttribute(0f)]
    public Single worldSize;
    [DefaultValueAttribute(0f)]
    public Single speed;
    [DefaultValueAttribute(null)]
    public Resource unlockCost;
    [DefaultValueAttribute(0L)]
    public Int64 pointsValue;
    [DefaultValueAttribute(0f)]
    public Single level;
    [DefaultValueAttribute("")]
    public String moveSequence_id = String.Empty;
    private MoveSequenceTemplate _moveSequence;
    [DefaultValueAttribute("")]
    public String destruction_id = String.Empty;
    private DestructionTemplate _destruction;
    [DefaultValueAttribute(0f)]
    public Single weighting;
    /// <summary>
    /// Colors, upgradeOptions and liveries start as empty arrays rather than null. ReadKey replaces
    /// them only when key 20, 22 or 61 appears. Write emits them whenever they are non-null, so an
    /// empty array is still written.
    /// </summary>
    public ColorTemplate[] Colors = new ColorTemplate[0];
    [DefaultValueAttribute(null)]
    public ExplodeSettings explodeSettings;
    public UpgradeItem[] upgradeOptions = new UpgradeItem[0];
    [DefaultValueAttribute(0f)]
    public Single minDistance;
    [DefaultValueAttribute(0f)]
    public Single nextSpawnDelay;
    [DefaultValueAttribute(HealthType.Scaling)]
    public HealthType healthType;
    [DefaultValueAttribute(HandlingType.Fixed)]
    public HandlingType handlingType;
    [DefaultValueAttribute(0f)]
    public Single handlingPosition;
    /// <summary>
    /// Starts at 1f, and Write omits it only at exactly 1f, so a stream without key 30 reads back
    /// as 1f rather than 0.
    /// </summary>
    [DefaultValueAttribute(1f)]
    public Single handlingMultiplier = 1f;
    [DefaultValueAttribute(null)]
    public VehicleUnlockRequirementOtherVehicle requireOtherVehicle;
    [DefaultValueAttribute(null)]
    public VehicleUnlockRequirementPlayerLevel requirePlayerLevel;
    [DefaultValueAttribute(null)]
    public VehicleUnlockRequirementStat requireStat;
    [DefaultValueAttribute("")]
    public String forcedZoneChange_id = String.Empty;
    private ZoneTemplate _forcedZoneChange;
    [DefaultValueAttribute("")]
    public String activeBuff_id = String.Empty;
    private BuffTemplate _activeBuff;
    /// <summary>
    /// Starts at 2, and Write skips it only at 2. For example, 3 goes out under key 36, while 2
    /// produces no key and a reader's fresh instance keeps its own 2.
    /// </summary>
    [DefaultValueAttribute(2)]
    public Int32 droneCount = 2;
    [DefaultValueAttribute(0f)]
    public Single duration;
    /// <summary>
    /// Starts true, and Write emits key 38 only when it is false, so a stream without that key
    /// reads back as true.
    /// </summary>
    [DefaultValueAttribute(true)]
    public Boolean permanent = true;
    [DefaultValueAttribute(0f)]
    public Single playerDriveDistance;
    [DefaultValueAttribute(false)]
    public Boolean zoom;
    [DefaultValueAttribute(HandlingDirection.Horizontal)]
    public HandlingDirection handlingDirection;
    [DefaultValueAttribute(MissionTagType.NA)]
    public MissionTagType missionTag;
    [DefaultValueAttribute(0f)]
    public Single weightingScalingFactor;
    [DefaultValueAttribute("")]
    public String explosionSfx = String.Empty;
    [DefaultValueAttribute("")]
    public String SFXLoop = String.Empty;
    [DefaultValueAttribute(null)]
    public SpawnRestriction spawnRestriction;
    /// <summary>
    /// Like handlingMultiplier, omitted by Write only at 1f, so absence of key 50 means 1f.
    /// </summary>
    [DefaultValueAttribute(1f)]
    public Single distanceScoreMultiplier = 1f;
    [DefaultValueAttribute(StatType.None)]
    public StatType DodgedStat = StatType.None;
    /// <summary>
    /// Omitted by Write only at exactly 0.5f. A value of 0 is therefore written explicitly under
    /// key 52, rather than being treated as absent.
    /// </summary>
    [DefaultValueAttribute(0.5f)]
    public Single DodgeAwardDelay = 0.5f;
    [DefaultValueAttribute(null)]
    public WeaponSystem weaponSystem;
    [DefaultValueAttribute(null)]
    public LevelSystem levelSystem;
    [DefaultValueAttribute(0f)]
    public Single handlingDelay;
    [DefaultValueAttribute(false)]
    public Boolean hasLaneRestriction;
    [DefaultValueAttribute(0f)]
    public Single laneRestriction;
    [DefaultValueAttribute("")]
    public String armorPrefab = String.Empty;
    [DefaultValueAttribute("")]
    public String shieldPrefab = String.Empty;
    [DefaultValueAttribute(false)]
    public Boolean tierFlagship;
    public VehicleLiveryTemplate[] liveries = new VehicleLiveryTemplate[0];
    [DefaultValueAttribute("")]
    public String defaultSkinOld = String.Empty;
    [DefaultValueAttribute(LiverySlot.None)]
    public LiverySlot defaultLivery;
    [DefaultValueAttribute("")]
    public String specular = String.Empty;
    [DefaultValueAttribute(EventPrefabOverrideType.None)]
    public EventPrefabOverrideType eventPrefabOverride = EventPrefabOverrideType.None;
    [DefaultValueAttribute("")]
    public String Tag_id = String.Empty;
    private Tag _Tag;
    /// <summary>
    /// Write treats both null and 0 as absent. A value of 0 therefore comes back as null after a
    /// write and read, and the defaultSkin getter then returns null without a lookup.
    /// </summary>
    [DefaultValueAttribute(0)]
    public System.Nullable<UInt32> defaultSkin_id;
    private SkinConfig _defaultSkin;
    [DefaultValueAttribute("")]
    public String uiMaterial = String.Empty;

    /// <summary>
    /// Both constructors only forward to ValvivexItem. The field initializers above run for either
    /// one, so both start with the same values.
    /// </summary>
    public VehicleTemplate() : base()
    {
    }

    public VehicleTemplate(ValvivexRoot root) : base(root)
    {
    }

    /// <summary>
    /// JsonIgnore keeps the resolved object out of JSON output, leaving lootTable_id as the stored
    /// form.
    /// </summary>
    [JsonIgnore]
    public LootTableTemplate lootTable {
      get {
        // Calls GetLootTableDatabaseById only when _IsPropertyDirty returns true for the cached
        // object and the current id. Otherwise it returns the cached object without a lookup.
        if (_IsPropertyDirty(_lootTable, lootTable_id))
        {
          _lootTable = GetDb<GameConfig>().GetLootTableDatabaseById(lootTable_id);
        }
        return _lootTable;
      }
      set {
        // Assigning null clears the id to an empty string, which Write then omits. Assigning an
        // object copies its id, so lootTable_id always matches what was last assigned.
        lootTable_id = value != null ? value.id : String.Empty;
        _lootTable = value;
      }
    }

    /// <summary>
    /// Same lazy lookup and id-rewriting setter as lootTable, resolved through
    /// GetMoveSequenceDatabaseById.
    /// </summary>
    [JsonIgnore]
    public MoveSequenceTemplate moveSequence {
      get {
        if (_IsPropertyDirty(_moveSequence, moveSequence_id))
        {
          _moveSequence = GetDb<GameConfig>().GetMoveSequenceDatabaseById(moveSequence_id);
        }
        return _moveSequence;
      }
      set {
        moveSequence_id = value != null ? value.id : String.Empty;
        _moveSequence = value;
      }
    }

    /// <summary>
    /// Same pattern, resolved through GetDestructionDatabaseById.
    /// </summary>
    [JsonIgnore]
    public DestructionTemplate destruction {
      get {
        if (_IsPropertyDirty(_destruction, destruction_id))
        {
          _destruction = GetDb<GameConfig>().GetDestructionDatabaseById(destruction_id);
        }
        return _destruction;
      }
      set {
        destruction_id = value != null ? value.id : String.Empty;
        _destruction = value;
      }
    }

    /// <summary>
    /// Same pattern, resolved through GetZoneDatabaseById.
    /// </summary>
    [JsonIgnore]
    public ZoneTemplate forcedZoneChange {
      get {
        if (_IsPropertyDirty(_forcedZoneChange, forcedZoneChange_id))
        {
          _forcedZoneChange = GetDb<GameConfig>().GetZoneDatabaseById(forcedZoneChange_id);
        }
        return _forcedZoneChange;
      }
      set {
        forcedZoneChange_id = value != null ? value.id : String.Empty;
        _forcedZoneChange = value;
      }
    }

    /// <summary>
    /// Same pattern, resolved through GetBuffDatabaseById.
    /// </summary>
    [JsonIgnore]
    public BuffTemplate activeBuff {
      get {
        if (_IsPropertyDirty(_activeBuff, activeBuff_id))
        {
          _activeBuff = GetDb<GameConfig>().GetBuffDatabaseById(activeBuff_id);
        }
        return _activeBuff;
      }
      set {
        activeBuff_id = value != null ? value.id : String.Empty;
        _activeBuff = value;
      }
    }

    /// <summary>
    /// Same pattern, resolved through GetTagById.
    /// </summary>
    [JsonIgnore]
    public Tag Tag {
      get {
        if (_IsPropertyDirty(_Tag, Tag_id))
        {
          _Tag = GetDb<GameConfig>().GetTagById(Tag_id);
        }
        return _Tag;
      }
      set {
        Tag_id = value != null ? value.id : String.Empty;
        _Tag = value;
      }
    }

    [JsonIgnore]
    public SkinConfig defaultSkin {
      get {
        if (_IsPropertyDirty(_defaultSkin, defaultSkin_id))
        {
          // A null id sets the cache to null without querying GameConfig. Otherwise the skin is
          // fetched by its numeric id.
          _defaultSkin = defaultSkin_id.HasValue ? GetDb<GameConfig>().GetSkinConfigById(defaultSkin_id.Value) : null;
        }
        return _defaultSkin;
      }
      set {
        // Null stores a null id rather than 0. Write omits it either way.
        defaultSkin_id = value != null ? value.id : (System.Nullable<UInt32>)null;
        _defaultSkin = value;
      }
    }

    /// <summary>
    /// Each case reads the same value type that Write uses for that key, so a key's type must
    /// change in both methods together. Keys with no case, such as 8, 11 or 67, fall to the default
    /// branch. A field whose key never appears keeps its initial value.
    /// </summary>
    protected override void ReadKey(Int32 _key, ProtoInput _input)
    {
      switch (_key)
      {
        case 1:
          id = _input.ReadString();
          break;
        case 2:
          name = _input.ReadString();
          break;
        case 3:
          collisionDamage = _input.ReadInt();
          break;
        case 4:
          health = _input.ReadInt();
          break;
        case 5:
          prefab = _input.ReadString();
          break;
        case 6:
          explosionPrefab = _input.ReadString();
          break;
        case 7:
          lootTable_id = _input.ReadString();
          break;
        case 9:
          worldSize = _input.ReadFloat();
          break;
        case 10:
          speed = _input.ReadFloat();
          break;
        case 12:
          // Nested records are built by ReadObject for the given type and replace whatever object
          // the field held.
          unlockCost = (Resource)_input.ReadObject(typeof(Resource));
          break;
        case 13:
          pointsValue = _input.ReadLong();
          break;
        case 15:
          level = _input.ReadFloat();
          break;
        case 17:
          moveSequence_id = _input.ReadString();
          break;
        case 18:
          destruction_id = _input.ReadString();
          break;
        case 19:
          weighting = _input.ReadFloat();
          break;
        case 20:
          // ReadObjects is given the element type, and its result is cast to the array type.
          Colors = (ColorTemplate[])_input.ReadObjects(typeof(ColorTemplate));
          break;
        case 21:
          explodeSettings = (ExplodeSettings)_input.ReadObject(typeof(ExplodeSettings));
          break;
        case 22:
          upgradeOptions = (UpgradeItem[])_input.ReadObjects(typeof(UpgradeItem));
          break;
        case 23:
          minDistance = _input.ReadFloat();
          break;
        case 24:
          nextSpawnDelay = _input.ReadFloat();
          break;
        case 27:
          // Enums travel as unsigned integers and are cast back. In C#, a number with no named
          // member still casts without error.
          healthType = (HealthType)_input.ReadUint();
          break;
        case 28:
          handlingType = (HandlingType)_input.ReadUint();
          break;
        case 29:
          handlingPosition = _input.ReadFloat();
          break;
        case 30:
          handlingMultiplier = _input.ReadFloat();
          break;
        case 31:
          requireOtherVehicle = (VehicleUnlockRequirementOtherVehicle)_input.ReadObject(typeof(VehicleUnlockRequirementOtherVehicle));
          break;
        case 32:
          requirePlayerLevel = (VehicleUnlockRequirementPlayerLevel)_input.ReadObject(typeof(VehicleUnlockRequirementPlayerLevel));
          break;
        case 33:
          requireStat = (VehicleUnlockRequirementStat)_input.ReadObject(typeof(VehicleUnlockRequirementStat));
          break;
        case 34:
          forcedZoneChange_id = _input.ReadString();
          break;
        case 35:
          activeBuff_id = _input.ReadString();
          break;
        case 36:
          droneCount = _input.ReadInt();
          break;
        case 37:
          duration = _input.ReadFloat();
          break;
        case 38:
          permanent = _input.ReadBool();
          break;
        case 39:
          playerDriveDistance = _input.ReadFloat();
          break;
        case 40:
          zoom = _input.ReadBool();
          break;
        case 41:
          handlingDirection = (HandlingDirection)_input.ReadUint();
          break;
        case 42:
          missionTag = (MissionTagType)_input.ReadUint();
          break;
        case 44:
          weightingScalingFactor = _input.ReadFloat();
          break;
        case 45:
          explosionSfx = _input.ReadString();
          break;
        case 46:
          SFXLoop = _input.ReadString();
          break;
        case 49:
          spawnRestriction = (SpawnRestriction)_input.ReadObject(typeof(SpawnRestriction));
          break;
        case 50:
          distanceScoreMultiplier = _input.ReadFloat();
          break;
        case 51:
          DodgedStat = (StatType)_input.ReadUint();
          break;
        case 52:
          DodgeAwardDelay = _input.ReadFloat();
          break;
        case 53:
          weaponSystem = (WeaponSystem)_input.ReadObject(typeof(WeaponSystem));
          break;
        case 54:
          levelSystem = (LevelSystem)_input.ReadObject(typeof(LevelSystem));
          break;
        case 55:
          handlingDelay = _input.ReadFloat();
          break;
        case 56:
          hasLaneRestriction = _input.ReadBool();
          break;
        case 57:
          laneRestriction = _input.ReadFloat();
          break;
        case 58:
          armorPrefab = _input.ReadString();
          break;
        case 59:
          shieldPrefab = _input.ReadString();
          break;
        case 60:
          tierFlagship = _input.ReadBool();
          break;
        case 61:
          liveries = (VehicleLiveryTemplate[])_input.ReadObjects(typeof(VehicleLiveryTemplate));
          break;
        case 62:
          defaultSkinOld = _input.ReadString();
          break;
        case 63:
          defaultLivery = (LiverySlot)_input.ReadUint();
          break;
        case 64:
          specular = _input.ReadString();
          break;
        case 65:
          eventPrefabOverride = (EventPrefabOverrideType)_input.ReadUint();
          break;
        case 66:
          Tag_id = _input.ReadString();
          break;
        case 68:
          // Any key 68 in the stream sets HasValue true, even if the number read is 0.
          defaultSkin_id = _input.ReadUint();
          break;
        case 69:
          uiMaterial = _input.ReadString();
          break;
        default:
          // Unrecognised keys are handed to Skip and change no field.
          _input.Skip();
          break;
      }
    }

    /// <summary>
    /// Writes keys in ascending order. Strings are omitted when null or empty, numbers at their
    /// start value (usually 0), and nested objects when null. ReadKey reverses this mapping.
    /// </summary>
    public override void Write(ProtoOutput _output)
    {
      _output.Write(1, id);
      if (!String.IsNullOrEmpty(name))
        _output.Write(2, name);
      if (collisionDamage != 0)
        _output.Write(3, collisionDamage);
      if (health != 0)
        _output.Write(4, health);
      if (!String.IsNullOrEmpty(prefab))
        _output.Write(5, prefab);
      if (!String.IsNullOrEmpty(explosionPrefab))
        _output.Write(6, explosionPrefab);
      if (!String.IsNullOrEmpty(lootTable_id))
        _output.Write(7, lootTable_id);
      if (worldSize != 0f)
        _output.Write(9, worldSize);
      if (speed != 0f)
        _output.Write(10, speed);
      if (unlockCost != null)
        _output.Write(12, unlockCost, true);
      if (pointsValue != 0L)
        _output.Write(13, pointsValue);
      if (level != 0f)
        _output.Write(15, level);
      if (!String.IsNullOrEmpty(moveSequence_id))
        _output.Write(17, moveSequence_id);
      if (!String.IsNullOrEmpty(destruction_id))
        _output.Write(18, destruction_id);
      if (weighting != 0f)
        _output.Write(19, weighting);
      if (Colors != null)
        _output.Write(20, Colors);
      if (explodeSettings != null)
        _output.Write(21, explodeSettings, true);
      if (upgradeOptions != null)
        _output.Write(22, upgradeOptions);
      if (minDistance != 0f)
        _output.Write(23, minDistance);
      if (nextSpawnDelay != 0f)
        _output.Write(24, nextSpawnDelay);
      // Enum fields here are compared with 0 and written as UInt32, matching the ReadUint on the
      // read side.
      if (healthType != 0)
        _output.Write(27, (UInt32)healthType);
      if (handlingType != 0)
        _output.Write(28, (UInt32)handlingType);
      if (handlingPosition != 0f)
        _output.Write(29, handlingPosition);
      if (handlingMultiplier != 1f)
        _output.Write(30, handlingMultiplier);
      if (requireOtherVehicle != null)
        _output.Write(31, requireOtherVehicle, true);
      if (requirePlayerLevel != null)
        _output.Write(32, requirePlayerLevel, true);
      if (requireStat != null)
        _output.Write(33, requireStat, true);
      if (!String.IsNullOrEmpty(forcedZoneChange_id))
        _output.Write(34, forcedZoneChange_id);
      if (!String.IsNullOrEmpty(activeBuff_id))
        _output.Write(35, activeBuff_id);
      // Compared with 2, not 0, to match the field's initial value.
      if (droneCount != 2)
        _output.Write(36, droneCount);
      if (duration != 0f)
        _output.Write(37, duration);
      // Only false is written, since true is the starting value.
      if (!permanent)
        _output.Write(38, permanent);
      if (playerDriveDistance != 0f)
        _output.Write(39, playerDriveDistance);
      if (zoom)
        _output.Write(40, zoom);
      if (handlingDirection != 0)
        _output.Write(41, (UInt32)handlingDirection);
      if (missionTag != 0)
        _output.Write(42, (UInt32)missionTag);
      if (weightingScalingFactor != 0f)
        _output.Write(44, weightingScalingFactor);
      if (!String.IsNullOrEmpty(explosionSfx))
        _output.Write(45, explosionSfx);
      if (!String.IsNullOrEmpty(SFXLoop))
        _output.Write(46, SFXLoop);
      if (spawnRestriction != null)
        _output.Write(49, spawnRestriction, true);
      if (distanceScoreMultiplier != 1f)
        _output.Write(50, distanceScoreMultiplier);
      // DodgedStat and eventPrefabOverride are compared with their None member rather than a
      // literal 0.
      if (DodgedStat != StatType.None)
        _output.Write(51, (UInt32)DodgedStat);
      if (DodgeAwardDelay != 0.5f)
        _output.Write(52, DodgeAwardDelay);
      if (weaponSystem != null)
        _output.Write(53, weaponSystem, true);
      if (levelSystem != null)
        _output.Write(54, levelSystem, true);
      if (handlingDelay != 0f)
        _output.Write(55, handlingDelay);
      if (hasLaneRestriction)
        _output.Write(56, hasLaneRestriction);
      if (laneRestriction != 0f)
        _output.Write(57, laneRestriction);
      if (!String.IsNullOrEmpty(armorPrefab))
        _output.Write(58, armorPrefab);
      if (!String.IsNullOrEmpty(shieldPrefab))
        _output.Write(59, shieldPrefab);
      if (tierFlagship)
        _output.Write(60, tierFlagship);
      if (liveries != null)
        _output.Write(61, liveries);
      if (!String.IsNullOrEmpty(defaultSkinOld))
        _output.Write(62, defaultSkinOld);
      if (defaultLivery != 0)
        _output.Write(63, (UInt32)defaultLivery);
      if (!String.IsNullOrEmpty(specular))
        _output.Write(64, specular);
      if (eventPrefabOverride != EventPrefabOverrideType.None)
        _output.Write(65, (UInt32)eventPrefabOverride);
      if (!String.IsNullOrEmpty(Tag_id))
        _output.Write(66, Tag_id);
      // A skin id of 7 goes out as key 68 with value 7. Null and 0 both leave no key.
      if (defaultSkin_id.HasValue && defaultSkin_id.Value != 0U)
        _output.Write(68, defaultSkin_id.Value);
      if (!String.IsNullOrEmpty(uiMaterial))
        _output.Write(69, uiMaterial);
    }
  }
}
