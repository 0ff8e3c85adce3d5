/*
 * Holds a stat and a 64-bit amount, stored under keys 1 and 3. Key 2 has no case and is skipped on
 * read.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;
using valvivex;
namespace pelvotro.pangolin.config
{
  public class VehicleUnlockRequirementStat : ValvivexItem
  {
    [DefaultValueAttribute(StatType.None)]
    public StatType stat = StatType.None;
    [DefaultValueAttribute(0L)]
    public Int64 value;

    public VehicleUnlockRequirementStat() : base()
    {
    }

    public VehicleUnlockRequirementStat(ValvivexRoot root) : base(root)
    {
    }

    protected override void ReadKey(Int32 _key, ProtoInput _input)
    {
      switch (_key)
      {
        case 1:
          // The stat travels as an unsigned integer and is cast back to StatType.
          stat = (StatType)_input.ReadUint();
          break;
        case 3:
          value = _input.ReadLong();
          break;
        default:
          _input.Skip();
          break;
      }
    }

    public override void Write(ProtoOutput _output)
    {
      // StatType.None is never written, so a missing key 1 leaves stat at None.
      if (stat != StatType.None)
        _output.Write(1, (UInt32)stat);
      // Omitted at 0, so absence of key 3 leaves value at 0.
      if (value != 0L)
        _output.Write(3, value);
    }
  }
}
