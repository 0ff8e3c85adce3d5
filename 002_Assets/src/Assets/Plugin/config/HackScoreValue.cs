/*
 * Pairs a string id with a per-unit score and an optional description, and reads and writes them
 * as keys 1 to 3 through ReadKey and Write.
 */
using pelvotro.pangolin.config;
using JsonFx.Json;
using System.ComponentModel;
using System.Linq;
using valvivex;

namespace pelvotro.pangolin.config {
   public class HackScoreValue : ValvivexItem {
      public string id = string.Empty;
      public float scorePerUnit;
      [DefaultValue("")]
      public string description = string.Empty;
      public HackScoreValue() {}
      public HackScoreValue(ValvivexRoot root) : base(root) {}
#region Read
      protected override void ReadKey(int _key, ProtoInput _input) {
         switch(_key) {
            case 1:
            id = _input.ReadString();
            break;
            case 2:
            scorePerUnit = _input.ReadFloat();
            break;
            case 3:
            description = _input.ReadString();
            break;
            default:
            _input.Skip();
            break;
         }
      }
#endregion
#region Write
      /// <summary>
      /// id and scorePerUnit are always written, even when empty or 0. description is written only
      /// when it is non-empty, so a missing key 3 reads back as the empty initializer.
      /// </summary>
      public override void Write(ProtoOutput _output) {
         _output.Write(1, id);
         _output.Write(2, scorePerUnit);
         if(!string.IsNullOrEmpty(description)) {
            _output.Write(3, description);
         }
      }
#endregion
   }
}
