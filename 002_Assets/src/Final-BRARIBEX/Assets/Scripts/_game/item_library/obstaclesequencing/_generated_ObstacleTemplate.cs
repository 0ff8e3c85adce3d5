/*
 * Describes one obstacle type: its prefabs, sizes, speeds, damage, health and points, plus
 * references to buffs, a loot table and a zone that are stored as id strings. ReadKey fills fields
 * from a keyed stream, and Write emits id under key 1 and each other field only when it differs
 * from its default. The four object references are properties backed by an _id string and a
 * private cache. Their getters look the object up in the GameConfig database from GetDb, and their
 * setters keep id and cache in step. Weapon hardpoints are nested WeaponHardpointItem objects
 * stored under key 26.
 */
using System;
using System.ComponentModel;

using valvivex;

using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    public class ObstacleTemplate : ValvivexItem
    {

      public String id = string.Empty;
      [DefaultValueAttribute("")]
      public String prefab = string.Empty;
      [DefaultValueAttribute("")]
      public String foreshadowPrefab = string.Empty;
      [DefaultValueAttribute(0f)]
      public float movementSpeed;
      [DefaultValueAttribute(0f)]
      public float startDistance;
      [DefaultValueAttribute(ForeshadowType.Screen)]
      public ForeshadowType foreshadowType;
      [DefaultValueAttribute(0f)]
      public float worldSize;
      [DefaultValueAttribute(0f)]
      public float foreshadowWorldSize;
      [DefaultValueAttribute(0f)]
      public float foreshadowOffset;
      [DefaultValueAttribute(false)]
      public bool speedRelativeToRoad;
      [DefaultValueAttribute(0f)]
      public float damage;
      
      /// <summary>
      /// Cache for activeBuff. It is not serialized itself; only activeBuff_id is read and written
      /// (key 15).
      /// </summary>
      private BuffTemplate _activeBuff;
      /// <summary>
      /// JsonIgnore makes JsonFx skip the resolved object, so JSON output carries only
      /// activeBuff_id, just as the binary form does.
      /// </summary>
      [JsonIgnore]
      public BuffTemplate activeBuff 
      {
        get
        {
          // The database lookup runs only when _IsPropertyDirty(cache, id) returns true; otherwise
          // the cached object is returned with no database call. ReadKey sets only activeBuff_id,
          // so the object is resolved on a later get.
          if(_IsPropertyDirty(_activeBuff, activeBuff_id))
          { 
            _activeBuff = GetDb<GameConfig>().GetBuffDatabaseById(activeBuff_id);
          }
          return _activeBuff;
        }
        set { 
          // Assigning null clears the id to an empty string, which Write then leaves out.
          activeBuff_id = ((value != null) ? value.id : string.Empty); 
          _activeBuff = value;
        }
        }
      [DefaultValueAttribute("")]
      public String activeBuff_id = string.Empty;
      
      
      /// <summary>
      /// Uses the same id-plus-cache pattern as activeBuff, resolved through
      /// GetLootTableDatabaseById from lootTable_id (key 16).
      /// </summary>
      private LootTableTemplate _lootTable;
      [JsonIgnore]
      public LootTableTemplate lootTable 
      {
        get
        {
          if(_IsPropertyDirty(_lootTable, lootTable_id))
          { 
            _lootTable = GetDb<GameConfig>().GetLootTableDatabaseById(lootTable_id);
          }
          return _lootTable;
        }
        set { 
          lootTable_id = ((value != null) ? value.id : string.Empty); 
          _lootTable = value;
        }
        }
      [DefaultValueAttribute("")]
      public String lootTable_id = string.Empty;
      
      
      /// <summary>
      /// Resolves through GetBuffDatabaseById, the same lookup that activeBuff uses, so both ids
      /// name entries in the same buff table.
      /// </summary>
      private BuffTemplate _onHitBuff;
      [JsonIgnore]
      public BuffTemplate onHitBuff 
      {
        get
        {
          if(_IsPropertyDirty(_onHitBuff, onHitBuff_id))
          { 
            _onHitBuff = GetDb<GameConfig>().GetBuffDatabaseById(onHitBuff_id);
          }
          return _onHitBuff;
        }
        set { 
          onHitBuff_id = ((value != null) ? value.id : string.Empty); 
          _onHitBuff = value;
        }
        }
      [DefaultValueAttribute("")]
      public String onHitBuff_id = string.Empty;
      
      [DefaultValueAttribute(0f)]
      public float lockOffset;
      [DefaultValueAttribute("")]
      public String explosionPrefab = string.Empty;
      [DefaultValueAttribute(0f)]
      public float boundingHeight;
      [DefaultValueAttribute(0)]
      public int health;
      [DefaultValueAttribute(HealthType.Scaling)]
      public HealthType healthType;
      
      /// <summary>
      /// Resolves portalDestination_id (key 25) through GetZoneDatabaseById and uses the same
      /// caching rules as the other references.
      /// </summary>
      private ZoneTemplate _portalDestination;
      [JsonIgnore]
      public ZoneTemplate portalDestination 
      {
        get
        {
          if(_IsPropertyDirty(_portalDestination, portalDestination_id))
          { 
            _portalDestination = GetDb<GameConfig>().GetZoneDatabaseById(portalDestination_id);
          }
          return _portalDestination;
        }
        set { 
          portalDestination_id = ((value != null) ? value.id : string.Empty); 
          _portalDestination = value;
        }
        }
      [DefaultValueAttribute("")]
      public String portalDestination_id = string.Empty;
      
      public WeaponHardpointItem[] weaponHardpoints = new WeaponHardpointItem[0];
      [DefaultValueAttribute(StatType.None)]
      public StatType DodgedStat = StatType.None;
      /// <summary>
      /// Starts at 0.5, and Write omits it only when it is exactly 0.5. So a value of 0 is written
      /// under key 29 and reads back as 0, not 0.5.
      /// </summary>
      [DefaultValueAttribute(0.5f)]
      public float DodgeAwardDelay = 0.5f;
      [DefaultValueAttribute(0L)]
      public long pointsValue;


      public ObstacleTemplate() : base()
      {
      }

      public ObstacleTemplate(valvivex.ValvivexRoot root) : base(root)
      {
      }

      /// <summary>
      /// Each key selects exactly one case, so the listing order has no effect; key 29 appears
      /// after 28 here. Keys 2, 4, 5, 20 and 21 have no case and are passed to Skip like any other
      /// unlisted key.
      /// </summary>
      protected override void ReadKey(Int32 _key, valvivex.ProtoInput _input)
      {
        switch (_key) {
          case 1:
            id = _input.ReadString();
            break;
          case 3:
            movementSpeed = _input.ReadFloat();
            break;
          case 6:
            prefab = _input.ReadString();
            break;
          case 7:
            foreshadowPrefab = _input.ReadString();
            break;
          case 8:
            startDistance = _input.ReadFloat();
            break;
          case 9:
            // Enums travel as unsigned integers: ReadUint is cast to the enum here and (UInt32)
            // casts are used in Write. The stream therefore depends on the numeric values of the
            // enum members, not on their names.
            foreshadowType = (ForeshadowType)_input.ReadUint();
            break;
          case 10:
            worldSize = _input.ReadFloat();
            break;
          case 11:
            foreshadowWorldSize = _input.ReadFloat();
            break;
          case 12:
            foreshadowOffset = _input.ReadFloat();
            break;
          case 13:
            speedRelativeToRoad = _input.ReadBool();
            break;
          case 14:
            damage = _input.ReadFloat();
            break;
          case 15:
            activeBuff_id = _input.ReadString();
            break;
          case 16:
            lootTable_id = _input.ReadString();
            break;
          case 17:
            onHitBuff_id = _input.ReadString();
            break;
          case 18:
            lockOffset = _input.ReadFloat();
            break;
          case 19:
            explosionPrefab = _input.ReadString();
            break;
          case 22:
            boundingHeight = _input.ReadFloat();
            break;
          case 23:
            // health uses ReadInt here and plain Write on output. Each field must keep the same
            // read/write pair on both sides.
            health = _input.ReadInt();
            break;
          case 24:
            healthType = (HealthType)_input.ReadUint();
            break;
          case 25:
            portalDestination_id = _input.ReadString();
            break;
          case 26:
            weaponHardpoints = (WeaponHardpointItem[])_input.ReadObjects(typeof(WeaponHardpointItem));
            break;
          case 27:
            DodgedStat = (StatType)_input.ReadUint();
            break;
          case 28:
            pointsValue = _input.ReadLong();
            break;
          case 29:
            DodgeAwardDelay = _input.ReadFloat();
            break;
          default:
            _input.Skip();
            break;
        }
      }

      public override void Write(valvivex.ProtoOutput _output)
      {
        // id is written even when empty, so key 1 appears in every record this method writes.
        _output.Write(1U, id);
        if (!(movementSpeed == (default(float)))) _output.Write(3U, movementSpeed);
        // String fields are omitted when null or empty. In either case a reader keeps the
        // initializer's string.Empty, so a null string comes back as empty after a round trip.
        if (!String.IsNullOrEmpty(prefab)) _output.Write(6U, prefab);
        if (!String.IsNullOrEmpty(foreshadowPrefab)) _output.Write(7U, foreshadowPrefab);
        if (!(startDistance == (default(float)))) _output.Write(8U, startDistance);
        if (!(foreshadowType == (ForeshadowType.Screen))) _output.Write(9U, (UInt32)foreshadowType);
        if (!(worldSize == (default(float)))) _output.Write(10U, worldSize);
        if (!(foreshadowWorldSize == (default(float)))) _output.Write(11U, foreshadowWorldSize);
        if (!(foreshadowOffset == (default(float)))) _output.Write(12U, foreshadowOffset);
        if (speedRelativeToRoad) _output.Write(13U, speedRelativeToRoad);
        if (!(damage == (default(float)))) _output.Write(14U, damage);
        if (!String.IsNullOrEmpty(activeBuff_id)) _output.Write(15U, activeBuff_id);
        if (!String.IsNullOrEmpty(lootTable_id)) _output.Write(16U, lootTable_id);
        if (!String.IsNullOrEmpty(onHitBuff_id)) _output.Write(17U, onHitBuff_id);
        if (!(lockOffset == (default(float)))) _output.Write(18U, lockOffset);
        if (!String.IsNullOrEmpty(explosionPrefab)) _output.Write(19U, explosionPrefab);
        if (!(boundingHeight == (default(float)))) _output.Write(22U, boundingHeight);
        if (!(health == (default(int)))) _output.Write(23U, health);
        if (!(healthType == (HealthType.Scaling))) _output.Write(24U, (UInt32)healthType);
        if (!String.IsNullOrEmpty(portalDestination_id)) _output.Write(25U, portalDestination_id);
        // weaponHardpoints starts as an empty array, so key 26 is written even with no hardpoints;
        // only null is skipped.
        if (weaponHardpoints != null) _output.Write(26U, (ProtoItem[])weaponHardpoints);
        if (!(DodgedStat == (StatType.None))) _output.Write(27U, (UInt32)DodgedStat);
        if (!(pointsValue == (default(long)))) _output.Write(28U, pointsValue);
        if (!(DodgeAwardDelay == (0.5f))) _output.Write(29U, DodgeAwardDelay);
      }
    }

}
