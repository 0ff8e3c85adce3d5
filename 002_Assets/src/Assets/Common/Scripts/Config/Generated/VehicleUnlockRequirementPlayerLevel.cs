/*
 * Holds one integer level under key 1. Write leaves it out at 0, and ReadKey skips any other key.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;
using valvivex;
namespace pelvotro.pangolin.config
{
  public class VehicleUnlockRequirementPlayerLevel : ValvivexItem
  {
    [DefaultValueAttribute(0)]
    public Int32 level;

    public VehicleUnlockRequirementPlayerLevel() : base()
    {
    }

    public VehicleUnlockRequirementPlayerLevel(ValvivexRoot root) : base(root)
    {
    }

    protected override void ReadKey(Int32 _key, ProtoInput _input)
    {
      switch (_key)
      {
        case 1:
          level = _input.ReadInt();
          break;
        default:
          _input.Skip();
          break;
      }
    }

    public override void Write(ProtoOutput _output)
    {
      // A level of 0 produces no key, and reads back as 0 from the field's default.
      if (level != 0)
        _output.Write(1, level);
    }
  }
}
