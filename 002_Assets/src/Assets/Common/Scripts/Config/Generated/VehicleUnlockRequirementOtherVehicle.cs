/*
 * Holds a reference to one other vehicle, stored as vehicle_id under key 1. The vehicle property
 * resolves that id to a VehicleTemplate through GameConfig's GetPlayerVehicleDatabaseById and
 * caches it; setting the property rewrites the id.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;
using valvivex;
namespace pelvotro.pangolin.config
{
  public class VehicleUnlockRequirementOtherVehicle : ValvivexItem
  {
    [DefaultValueAttribute("")]
    public String vehicle_id = String.Empty;
    private VehicleTemplate _vehicle;

    public VehicleUnlockRequirementOtherVehicle() : base()
    {
    }

    public VehicleUnlockRequirementOtherVehicle(ValvivexRoot root) : base(root)
    {
    }

    [JsonIgnore]
    public VehicleTemplate vehicle {
      get {
        // Looks the vehicle up again only when _IsPropertyDirty returns true. Otherwise it returns
        // the cached object.
        if (_IsPropertyDirty(_vehicle, vehicle_id))
        {
          _vehicle = GetDb<GameConfig>().GetPlayerVehicleDatabaseById(vehicle_id);
        }
        return _vehicle;
      }
      set {
        // Null clears vehicle_id to an empty string. A non-null vehicle's id is copied.
        vehicle_id = value != null ? value.id : String.Empty;
        _vehicle = value;
      }
    }

    protected override void ReadKey(Int32 _key, ProtoInput _input)
    {
      switch (_key)
      {
        case 1:
          vehicle_id = _input.ReadString();
          break;
        default:
          // Any key other than 1 is skipped and leaves vehicle_id unchanged.
          _input.Skip();
          break;
      }
    }

    public override void Write(ProtoOutput _output)
    {
      // An empty or null id writes nothing, so an unset reference serializes to no keys at all.
      if (!String.IsNullOrEmpty(vehicle_id))
        _output.Write(1, vehicle_id);
    }
  }
}
