/*
 * Holds a pair of integer bounds under keys 1 and 2, and leaves each one out on write when it is
 * zero.
 */
using pelvotro.pangolin.config;
using JsonFx.Json;
using System.ComponentModel;
using System.Linq;
using valvivex;

namespace pelvotro.pangolin.config {
   public class IntRange : ValvivexItem {
      [DefaultValue(0)]
      public int min;
      [DefaultValue(0)]
      public int max;
      public IntRange() {}
      public IntRange(ValvivexRoot root) : base(root) {}
#region Read
      protected override void ReadKey(int _key, ProtoInput _input) {
         switch(_key) {
            case 1:
            // Reading uses ReadIntZ to match WriteZ in Write. The read side and the write side
            // must be changed together.
            min = _input.ReadIntZ();
            break;
            case 2:
            max = _input.ReadIntZ();
            break;
            default:
            _input.Skip();
            break;
         }
      }
#endregion
#region Write
      public override void Write(ProtoOutput _output) {
         // A bound of 0 is not written and reads back as 0 from the field default.
         if(min != 0) {
            _output.WriteZ(1, min);
         }
         if(max != 0) {
            _output.WriteZ(2, max);
         }
      }
#endregion
   }
}
