/*
 * Holds a tag record with an id, two translation references kept as ids, and an icon name,
 * serialized by key through ReadKey and Write. The name and desc properties resolve their ids
 * through LangConfig on demand and cache the resulting Translation. Their setters store the
 * object's id together with the cached object. id is written every time, and the other strings
 * only when non-empty.
 */
using System.ComponentModel;
using valvivex;
using JsonFx.Json;
using pelvotro.sharedlang;
using System.Linq;
using ZstdNet;
namespace pelvotro.pangolin.config
{
	public class Tag : valvivex.ValvivexItem {
		public string id = string.Empty;
		[DefaultValue("")]
		public string name_id = string.Empty;
		Translation _name;
		/// <summary>
		/// The getter looks the translation up again only when _IsPropertyDirty returns true for
		/// the cached object and name_id. Assigning null sets name_id to empty and caches null.
		/// </summary>
		[JsonIgnore]
		public pelvotro.sharedlang.Translation name { get { if (_IsPropertyDirty(_name, name_id)) { _name = GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(name_id); } return _name; } set { name_id = (value != null)?value.id:string.Empty; _name = value; } }
		[DefaultValue("")]
		public string desc_id = string.Empty;
		Translation _desc;
		[JsonIgnore]
		public pelvotro.sharedlang.Translation desc { get { if (_IsPropertyDirty(_desc, desc_id)) { _desc = GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(desc_id); } return _desc; } set { desc_id = (value != null)?value.id:string.Empty; _desc = value; } }
		[DefaultValue("")]
		public string icon = string.Empty;
		public Tag () : base() {
		}
		public Tag (ValvivexRoot root) : base(root) {
		}
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
				case 1: // id
				id = _input.ReadString();
				break;
				case 2: // name_id
				name_id = _input.ReadString();
				break;
				case 3: // desc_id
				desc_id = _input.ReadString();
				break;
				case 4: // icon
				icon = _input.ReadString();
				break;
				default:
				_input.Skip();
				break;
			}
		}
		public override void Write(ProtoOutput _output) {
			_output.Write(1U, id);
			if (!string.IsNullOrEmpty(name_id)) {
				_output.Write(2U, name_id);
			}
			if (!string.IsNullOrEmpty(desc_id)) {
				_output.Write(3U, desc_id);
			}
			if (!string.IsNullOrEmpty(icon)) {
				_output.Write(4U, icon);
			}
		}
	}


}
