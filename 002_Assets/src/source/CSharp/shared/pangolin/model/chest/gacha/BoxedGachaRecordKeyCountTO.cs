/*
 * Holds one box key and its count as tags 1 and 2 of a ProtoItem, with the count using the Z read
 * and write variants.
 */
using System.ComponentModel;
using valvivex;

namespace pelvotro.pangolin.model
{
  public class BoxedGachaRecordKeyCountTO : ProtoItem
  {

    [DefaultValue(0)]
    public int count = 0;

    [DefaultValue("")]
    public string boxKey = string.Empty;

    public BoxedGachaRecordKeyCountTO()
    {
    }

    protected override void ReadKey(int _key, ProtoInput _input)
    {
      switch (_key)
      {
      case 1:
        boxKey = _input.ReadString();
        break;
      case 2:
        count = _input.ReadIntZ();
        break;
      default:
        // Other tags are skipped.
        _input.Skip();
        break;
      }
    }

    public override void Write(ProtoOutput _output)
    {
      if (!string.IsNullOrEmpty(boxKey))
      {
        _output.Write(1U, this.boxKey);
      }
      // A zero count is not written, so a reader that sees no tag 2 keeps the default 0.
      if (this.count != 0)
      {
        _output.WriteZ(2U, this.count);
      }
    }

  }
}
