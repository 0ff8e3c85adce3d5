/*
 * Describes one pickup type: its prefab, size, sound, motion settings, the stat and upgrade it is
 * tied to, a duration, and an array of PickupProgressionItem levels under key 20. ReadKey assigns
 * fields by key. Write always emits id and emits every other field only when it differs from its
 * initial value. So initializers such as duration 5 and affectedByMagnet true are what readers get
 * for missing keys, and each must match the constant tested in Write.
 */
using System;
using System.ComponentModel;

using valvivex;

using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    public class PickupTemplate : ValvivexItem
    {

      public String id = string.Empty;
      [DefaultValueAttribute("")]
      public String prefab = string.Empty;
      [DefaultValueAttribute(0f)]
      public float worldSize;
      [DefaultValueAttribute(UpgradeType.None)]
      public UpgradeType upgradeRef = UpgradeType.None;
      [DefaultValueAttribute("")]
      public String collectSound = string.Empty;
      [DefaultValueAttribute(false)]
      public bool rotate;
      [DefaultValueAttribute(0f)]
      public float speed;
      [DefaultValueAttribute(true)]
      public bool affectedByMagnet = true;
      /// <summary>
      /// Holds one nested PickupProgressionItem per level. The array starts empty, so Write still
      /// emits key 20 when there are no levels.
      /// </summary>
      public PickupProgressionItem[] pickupLevels = new PickupProgressionItem[0];
      /// <summary>
      /// Written only when it is not 5. For example, 5 is omitted and restored by the initializer
      /// on read, while 3 is written under key 21.
      /// </summary>
      [DefaultValueAttribute(5f)]
      public float duration = 5f;
      [DefaultValueAttribute(StatType.None)]
      public StatType stat = StatType.None;
      [DefaultValueAttribute(VerticalPickupMotionType.Physics)]
      public VerticalPickupMotionType verticalMotionType;
      [DefaultValueAttribute(HorizontalPickupMotionType.Physics)]
      public HorizontalPickupMotionType horizontalMotionType;
      [DefaultValueAttribute("")]
      public String boostedPrefab = string.Empty;


      public PickupTemplate() : base()
      {
      }

      public PickupTemplate(valvivex.ValvivexRoot root) : base(root)
      {
      }

      /// <summary>
      /// Keys 2, 4, 9, 12 to 19 and 23 to 29 have no case; they and any other unlisted key go to
      /// Skip.
      /// </summary>
      protected override void ReadKey(Int32 _key, valvivex.ProtoInput _input)
      {
        switch (_key) {
          case 1:
            id = _input.ReadString();
            break;
          case 3:
            prefab = _input.ReadString();
            break;
          case 5:
            worldSize = _input.ReadFloat();
            break;
          case 6:
            upgradeRef = (UpgradeType)_input.ReadUint();
            break;
          case 7:
            collectSound = _input.ReadString();
            break;
          case 8:
            rotate = _input.ReadBool();
            break;
          case 10:
            speed = _input.ReadFloat();
            break;
          case 11:
            affectedByMagnet = _input.ReadBool();
            break;
          case 20:
            pickupLevels = (PickupProgressionItem[])_input.ReadObjects(typeof(PickupProgressionItem));
            break;
          case 21:
            duration = _input.ReadFloat();
            break;
          case 22:
            stat = (StatType)_input.ReadUint();
            break;
          case 30:
            // The motion types are enums carried as unsigned integers and cast back on read, so
            // their numeric member values are part of the stream.
            verticalMotionType = (VerticalPickupMotionType)_input.ReadUint();
            break;
          case 31:
            horizontalMotionType = (HorizontalPickupMotionType)_input.ReadUint();
            break;
          case 32:
            boostedPrefab = _input.ReadString();
            break;
          default:
            _input.Skip();
            break;
        }
      }

      public override void Write(valvivex.ProtoOutput _output)
      {
        _output.Write(1U, id);
        if (!String.IsNullOrEmpty(prefab)) _output.Write(3U, prefab);
        if (!(worldSize == (default(float)))) _output.Write(5U, worldSize);
        if (!(upgradeRef == (UpgradeType.None))) _output.Write(6U, (UInt32)upgradeRef);
        if (!String.IsNullOrEmpty(collectSound)) _output.Write(7U, collectSound);
        if (rotate) _output.Write(8U, rotate);
        if (!(speed == (default(float)))) _output.Write(10U, speed);
        // affectedByMagnet starts true, so only false is written.
        if (!affectedByMagnet) _output.Write(11U, affectedByMagnet);
        if (pickupLevels != null) _output.Write(20U, (ProtoItem[])pickupLevels);
        if (!(duration == (5f))) _output.Write(21U, duration);
        if (!(stat == (StatType.None))) _output.Write(22U, (UInt32)stat);
        if (!(verticalMotionType == (VerticalPickupMotionType.Physics))) _output.Write(30U, (UInt32)verticalMotionType);
        if (!(horizontalMotionType == (HorizontalPickupMotionType.Physics))) _output.Write(31U, (UInt32)horizontalMotionType);
        if (!String.IsNullOrEmpty(boostedPrefab)) _output.Write(32U, boostedPrefab);
      }
    }

}
