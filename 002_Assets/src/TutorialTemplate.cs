/*
 * Holds a tutorial entry with plain-string title and content, a sprite name, a stat, a comparison
 * type, an amount and a once-only flag, serialized by key. Write omits values equal to their
 * defaults. Because OnceOnly defaults to true, it is written only when false. Key 6 has no case,
 * so a stream containing it is skipped past.
 */
using System.ComponentModel;
using valvivex;
using JsonFx.Json;
using System.Linq;
using ZstdNet;
namespace pelvotro.pangolin.config
{
	public class TutorialTemplate : valvivex.ValvivexItem {
		public string id = string.Empty;
		[DefaultValue("")]
		public string Title = string.Empty;
		[DefaultValue("")]
		public string Content = string.Empty;
		[DefaultValue("")]
		public string CharacterSprite = string.Empty;
		[DefaultValue(StatType.None)]
		public StatType Stat = StatType.None;
		[DefaultValue(EqualityType.EqualTo)]
		public EqualityType Test = EqualityType.EqualTo;
		[DefaultValue(true)]
		public bool OnceOnly = true;
		[DefaultValue(0L)]
		public long Amount = 0L;
		public TutorialTemplate () : base() {
		}
		public TutorialTemplate (ValvivexRoot root) : base(root) {
		}
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
				case 1: // id
				id = _input.ReadString();
				break;
				case 2: // Title
				Title = _input.ReadString();
				break;
				case 3: // Content
				Content = _input.ReadString();
				break;
				case 4: // CharacterSprite
				CharacterSprite = _input.ReadString();
				break;
				case 5: // Stat
				// Enums travel as unsigned integers. A stored number with no matching StatType
				// member still casts without error and is kept as-is.
				Stat = (StatType)_input.ReadUint();
				break;
				case 7: // Test
				Test = (EqualityType)_input.ReadUint();
				break;
				case 8: // OnceOnly
				OnceOnly = _input.ReadBool();
				break;
				case 9: // Amount
				Amount = _input.ReadLong();
				break;
				default:
				_input.Skip();
				break;
			}
		}
		public override void Write(ProtoOutput _output) {
			_output.Write(1U, id);
			if (!string.IsNullOrEmpty(Title)) {
				_output.Write(2U, Title);
			}
			if (!string.IsNullOrEmpty(Content)) {
				_output.Write(3U, Content);
			}
			if (!string.IsNullOrEmpty(CharacterSprite)) {
				_output.Write(4U, CharacterSprite);
			}
			if (Stat != StatType.None) {
				_output.Write(5U, (uint)Stat);
			}
			if (Test != EqualityType.EqualTo) {
				_output.Write(7U, (uint)Test);
			}
			if (OnceOnly != true) {
				_output.Write(8U, OnceOnly);
			}
			// Amount is a 64-bit long read with ReadLong, so values beyond the int range
			// round-trip intact.
			if (Amount != 0L) {
				_output.Write(9U, Amount);
			}
		}
	}


}
