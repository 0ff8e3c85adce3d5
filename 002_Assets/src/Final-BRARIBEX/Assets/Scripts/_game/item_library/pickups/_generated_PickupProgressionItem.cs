/*
 * Describes one level of a pickup's progression. A level can name a buff, a transformation vehicle
 * and a drone by id, carry a Resource object, and set two flags that ask for a random owned drone
 * or transformation. The three references use the id-plus-cache pattern and resolve through
 * GameConfig lookups when read. There is no id field and Write has no unconditional key, so an
 * item left at its defaults writes no keys at all.
 */
using System;
using System.ComponentModel;

using valvivex;

using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    public class PickupProgressionItem : ValvivexItem
    {

      
      private BuffTemplate _buff;
      [JsonIgnore]
      public BuffTemplate buff 
      {
        get
        {
          if(_IsPropertyDirty(_buff, buff_id))
          { 
            _buff = GetDb<GameConfig>().GetBuffDatabaseById(buff_id);
          }
          return _buff;
        }
        set { 
          buff_id = ((value != null) ? value.id : string.Empty); 
          _buff = value;
        }
        }
      [DefaultValueAttribute("")]
      public String buff_id = string.Empty;
      /// <summary>
      /// A nested object, read whole with ReadObject under key 2 and left out by Write when null.
      /// </summary>
      [DefaultValueAttribute((Object)null)]
      public Resource resource;
      
      private VehicleTemplate _transformation;
      [JsonIgnore]
      public VehicleTemplate transformation 
      {
        get
        {
          // transformation_id is looked up with GetTransformationVehicleDatabaseById, so it must
          // name an entry that this lookup can find.
          if(_IsPropertyDirty(_transformation, transformation_id))
          { 
            _transformation = GetDb<GameConfig>().GetTransformationVehicleDatabaseById(transformation_id);
          }
          return _transformation;
        }
        set { 
          transformation_id = ((value != null) ? value.id : string.Empty); 
          _transformation = value;
        }
        }
      [DefaultValueAttribute("")]
      public String transformation_id = string.Empty;
      
      private DroneTemplate _drone;
      [JsonIgnore]
      public DroneTemplate drone 
      {
        get
        {
          // drone_id resolves through GetDroneDatabaseById and is cached the same way as buff.
          if(_IsPropertyDirty(_drone, drone_id))
          { 
            _drone = GetDb<GameConfig>().GetDroneDatabaseById(drone_id);
          }
          return _drone;
        }
        set { 
          drone_id = ((value != null) ? value.id : string.Empty); 
          _drone = value;
        }
        }
      [DefaultValueAttribute("")]
      public String drone_id = string.Empty;
      [DefaultValueAttribute(false)]
      public bool randomOwnedDrone;
      [DefaultValueAttribute(false)]
      public bool randomOwnedTransformation;


      public PickupProgressionItem() : base()
      {
      }

      public PickupProgressionItem(valvivex.ValvivexRoot root) : base(root)
      {
      }

      /// <summary>
      /// Keys 1 to 6 map one to one onto the fields; any other key is passed to Skip.
      /// </summary>
      protected override void ReadKey(Int32 _key, valvivex.ProtoInput _input)
      {
        switch (_key) {
          case 1:
            buff_id = _input.ReadString();
            break;
          case 2:
            resource = (Resource)_input.ReadObject(typeof(Resource));
            break;
          case 3:
            transformation_id = _input.ReadString();
            break;
          case 4:
            drone_id = _input.ReadString();
            break;
          case 5:
            randomOwnedDrone = _input.ReadBool();
            break;
          case 6:
            randomOwnedTransformation = _input.ReadBool();
            break;
          default:
            _input.Skip();
            break;
        }
      }

      public override void Write(valvivex.ProtoOutput _output)
      {
        if (!String.IsNullOrEmpty(buff_id)) _output.Write(1U, buff_id);
        // resource is written as a single ProtoItem with an extra true argument, which pairs with
        // ReadObject (not ReadObjects) on the read side.
        if (resource != null) _output.Write(2U, (ProtoItem)resource, true);
        if (!String.IsNullOrEmpty(transformation_id)) _output.Write(3U, transformation_id);
        if (!String.IsNullOrEmpty(drone_id)) _output.Write(4U, drone_id);
        // Both flags start false and are written only when true.
        if (randomOwnedDrone) _output.Write(5U, randomOwnedDrone);
        if (randomOwnedTransformation) _output.Write(6U, randomOwnedTransformation);
      }
    }

}
