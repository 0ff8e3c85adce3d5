/*
 * Holds a chest id and an array of per-box key counts, read and written as tagged fields 1 and 3
 * of a ProtoItem message; the array elements are BoxedGachaRecordKeyCountTO items.
 */
using System.ComponentModel;
using valvivex;

namespace pelvotro.pangolin.model
{
  public class BoxedGachaRecordTO : ProtoItem
  {
    
    [DefaultValue("")]
    public string chestId = string.Empty;

    public BoxedGachaRecordKeyCountTO[] openedBoxKeys = new BoxedGachaRecordKeyCountTO[0];
    
    public BoxedGachaRecordTO()
    {
    }
      
    protected override void ReadKey(int _key, ProtoInput _input)
    {
      switch (_key)
      {
      case 1:
        chestId = _input.ReadString();
        break;
      case 3:
        openedBoxKeys = (BoxedGachaRecordKeyCountTO[])_input.ReadObjects(typeof(BoxedGachaRecordKeyCountTO));
        break;
      default:
        // Tags other than 1 and 3 are skipped, so reading goes on past fields this class does not
        // keep.
        _input.Skip();
        break;
      }
    }
    
    public override void Write(ProtoOutput _output)
    {
      // An empty id is not written, so a reader keeps its string.Empty default.
      if (!string.IsNullOrEmpty(chestId))
      {
        _output.Write(1U, this.chestId);
      }
      // Only a null array is left out.
      if (this.openedBoxKeys != null)
      {
        _output.Write(3U, (ProtoItem[])this.openedBoxKeys);
      }
    }
    
  }
}
