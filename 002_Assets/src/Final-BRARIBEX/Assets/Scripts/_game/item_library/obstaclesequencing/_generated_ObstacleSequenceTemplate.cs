/*
 * Holds one obstacle-sequence record and converts it to and from a keyed binary stream through
 * ProtoInput and ProtoOutput. ReadKey is called once per key and assigns the matching field. Write
 * emits id under key 1, and it emits every other field only when that field differs from its
 * initial value. So the field initializers are also the values a reader ends up with for omitted
 * keys, and an initializer and its Write check have to change together. The nested obstacles are
 * ObstacleSequenceItem objects, read and written as one array under key 6.
 */
using System;
using System.ComponentModel;

using valvivex;

namespace pelvotro.pangolin.config
{
    public class ObstacleSequenceTemplate : ValvivexItem
    {

      public String id = string.Empty;
      [DefaultValueAttribute(0f)]
      public float disableVehicleSpawningDistance;
      [DefaultValueAttribute(0f)]
      public float minSpawnCooldownDistance;
      [DefaultValueAttribute(0f)]
      public float maxSpawnCooldownDistance;
      /// <summary>
      /// Starts as an empty array rather than null, so Write still emits key 6 when there are no
      /// obstacles; only an explicitly assigned null is left out.
      /// </summary>
      public ObstacleSequenceItem[] obstacles = new ObstacleSequenceItem[0];
      [DefaultValueAttribute(0f)]
      public float minDistance;
      [DefaultValueAttribute(0f)]
      public float weighting;
      [DefaultValueAttribute(true)]
      public bool flippable = true;
      [DefaultValueAttribute(true)]
      public bool disableLane1 = true;
      [DefaultValueAttribute(true)]
      public bool disableLane2 = true;
      [DefaultValueAttribute(true)]
      public bool disableLane3 = true;
      [DefaultValueAttribute(true)]
      public bool disableLane4 = true;
      [DefaultValueAttribute(true)]
      public bool disableLane5 = true;


      public ObstacleSequenceTemplate() : base()
      {
      }

      public ObstacleSequenceTemplate(valvivex.ValvivexRoot root) : base(root)
      {
      }

      /// <summary>
      /// Each case must read the same type that the matching Write call produced. Keys 2 and 10 to
      /// 19 have no case here, so they go to the default branch with any other unlisted key, and
      /// that branch calls _input.Skip() instead of assigning a field.
      /// </summary>
      protected override void ReadKey(Int32 _key, valvivex.ProtoInput _input)
      {
        switch (_key) {
          case 1:
            id = _input.ReadString();
            break;
          case 3:
            disableVehicleSpawningDistance = _input.ReadFloat();
            break;
          case 4:
            minSpawnCooldownDistance = _input.ReadFloat();
            break;
          case 5:
            maxSpawnCooldownDistance = _input.ReadFloat();
            break;
          case 6:
            obstacles = (ObstacleSequenceItem[])_input.ReadObjects(typeof(ObstacleSequenceItem));
            break;
          case 7:
            minDistance = _input.ReadFloat();
            break;
          case 8:
            weighting = _input.ReadFloat();
            break;
          case 9:
            flippable = _input.ReadBool();
            break;
          case 20:
            disableLane1 = _input.ReadBool();
            break;
          case 21:
            disableLane2 = _input.ReadBool();
            break;
          case 22:
            disableLane3 = _input.ReadBool();
            break;
          case 23:
            disableLane4 = _input.ReadBool();
            break;
          case 24:
            disableLane5 = _input.ReadBool();
            break;
          default:
            _input.Skip();
            break;
        }
      }

      public override void Write(valvivex.ProtoOutput _output)
      {
        _output.Write(1U, id);
        // Floats are compared to 0 with ==, so -0f also counts as default, is omitted and reads
        // back as 0, while NaN is not equal to 0 and is written.
        if (!(disableVehicleSpawningDistance == (default(float)))) _output.Write(3U, disableVehicleSpawningDistance);
        if (!(minSpawnCooldownDistance == (default(float)))) _output.Write(4U, minSpawnCooldownDistance);
        if (!(maxSpawnCooldownDistance == (default(float)))) _output.Write(5U, maxSpawnCooldownDistance);
        if (obstacles != null) _output.Write(6U, (ProtoItem[])obstacles);
        if (!(minDistance == (default(float)))) _output.Write(7U, minDistance);
        if (!(weighting == (default(float)))) _output.Write(8U, weighting);
        // The flippable and lane flags start true and are written only when false. For example,
        // disableLane3 = false emits key 22 with false; on read, the initializer first sets true,
        // and ReadBool then sets it back to false.
        if (!flippable) _output.Write(9U, flippable);
        if (!disableLane1) _output.Write(20U, disableLane1);
        if (!disableLane2) _output.Write(21U, disableLane2);
        if (!disableLane3) _output.Write(22U, disableLane3);
        if (!disableLane4) _output.Write(23U, disableLane4);
        if (!disableLane5) _output.Write(24U, disableLane5);
      }
    }

}
