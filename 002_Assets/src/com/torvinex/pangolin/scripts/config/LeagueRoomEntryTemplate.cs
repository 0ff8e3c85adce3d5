/*
 * Holds a single float multiplier under key 2. Key 1 and every other key are skipped on read.
 */
using pelvotro.pangolin.config;
using JsonFx.Json;
using System.ComponentModel;
using System.Linq;
using valvivex;

namespace pelvotro.pangolin.config {
   public class LeagueRoomEntryTemplate : ValvivexItem {
      [DefaultValue(0f)]
      public float multiplier;
      public LeagueRoomEntryTemplate() {}
      public LeagueRoomEntryTemplate(ValvivexRoot root) : base(root) {}
#region Read
      protected override void ReadKey(int _key, ProtoInput _input) {
         switch(_key) {
            case 2:
            multiplier = _input.ReadFloat();
            break;
            default:
            _input.Skip();
            break;
         }
      }
#endregion
#region Write
      public override void Write(ProtoOutput _output) {
         // A multiplier of exactly 0 is not written and reads back as 0, so an absent key and a
         // stored 0 look the same.
         if(multiplier != 0f) {
            _output.Write(2, multiplier);
         }
      }
#endregion
   }
}
