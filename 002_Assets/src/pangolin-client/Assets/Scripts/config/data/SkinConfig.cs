/*
 * Holds one skin's settings: an old string id, a liveries count, colour names, whether it shows
 * while locked, brightness, an auto-unlock flag, a translated name and a numeric id. ReadKey fills
 * the fields from keyed input and Write emits them under the same keys, so the two switch tables
 * must stay in step. The name property resolves name_id through the language config on demand.
 */
using valvivex;
using JsonFx.Json;
using pelvotro.sharedlang;

namespace pelvotro.pangolin.config {
	public class SkinConfig : ValvivexItem {
	
	
		[System.ComponentModel.DefaultValue("")]
		public string oldId = string.Empty;
	
		[System.ComponentModel.DefaultValue(0)]
		public int liveries = 0;
	
		public string[] colours = new string[0];
	
		public bool shownWhenLocked = true;
	
		[System.ComponentModel.DefaultValue(1f)]
		public float brightness = 1f;
	
		public bool autoUnlock = false;
	
		[System.ComponentModel.DefaultValue("")]
		public string name_id = string.Empty;
		private Translation _name;
	
		public uint id;
	

		/// <summary>
		/// Assigning a Translation stores its id in name_id, or an empty string for null, so the
		/// serialized id and the cached object stay paired.
		/// </summary>
		[JsonIgnore]
		public Translation name { get {
			if (_IsPropertyDirty (_name, name_id))
				_name = GetDb<LangConfig>().GetTranslationById(name_id);
			return _name;
		} set {
			name_id = value != null ? value.id : string.Empty;
			_name = value; } }
	
		public SkinConfig() {
		}
	
		public SkinConfig(ValvivexRoot root) : base(root) {
		}
	
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch(_key) {
			case 1:
				oldId = _input.ReadString ();
				break;
			case 2:
				liveries = _input.ReadInt ();
				break;
			case 3:
				colours = _input.ReadStrings ();
				break;
			case 4:
				shownWhenLocked = _input.ReadBool ();
				break;
			case 5:
				brightness = _input.ReadFloat ();
				break;
			case 6:
				autoUnlock = _input.ReadBool ();
				break;
			case 7:
				name_id = _input.ReadString ();
				break;
			case 8:
				id = (uint)_input.ReadUint ();
				break;
			default:
				_input.Skip ();
				break;
			}
		}
	
		/// <summary>
		/// colours, shownWhenLocked, autoUnlock and id are written every time; the others only when
		/// they differ from their defaults. For example, a brightness of 1f is skipped, and a
		/// reader falls back to the field initializer.
		/// </summary>
		public override void Write(ProtoOutput _output) {
			if (!string.IsNullOrEmpty(oldId))
				_output.Write (1, oldId);
			if (liveries != 0)
				_output.Write (2, liveries);
			_output.Write (3, colours);
			_output.Write (4, shownWhenLocked);
			if (brightness != 1f)
				_output.Write (5, brightness);
			_output.Write (6, autoUnlock);
			if (!string.IsNullOrEmpty(name_id))
				_output.Write (7, name_id);
			_output.Write (8, id);
		}
	}
}
