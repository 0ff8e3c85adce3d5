/*
 * Defines one tutorial phase's presentation, close behaviour and references to translations and a
 * zone. ReadKey maps numeric keys to fields and hands key 14 to TutorialPhaseAction.ReadAndCreate,
 * so the close action comes back as the subclass it was written as. Write emits each field only
 * when it differs from its default, except id and TutorialObjects, which are always written.
 * Id-backed properties resolve Content and Title through LangConfig and RaceZoneOverride through
 * GameConfig, each on first read.
 */
using System.ComponentModel;
using valvivex;
using JsonFx.Json;
using pelvotro.sharedlang;
using System.Linq;
using ZstdNet;
namespace pelvotro.pangolin.config
{
	public class TutorialPhaseTemplate : valvivex.ValvivexItem {
		public string id = string.Empty;
		[DefaultValue("")]
		public string uiPrefab = string.Empty;
		[DefaultValue(0f)]
		public float yOffset = 0f;
		[DefaultValue("")]
		public string CharacterSprite = string.Empty;
		public string[] TutorialObjects = new string[]{};
		/// <summary>
		/// requiredUIState travels as an unsigned integer. The enum cast on read accepts any
		/// number, including one with no named UIStates member.
		/// </summary>
		[DefaultValue(UIStates.None)]
		public UIStates requiredUIState = UIStates.None;
		[DefaultValue("")]
		public string Content_id = string.Empty;
		Translation _Content;
		/// <summary>
		/// The translation is looked up when _IsPropertyDirty flags the cached object against
		/// Content_id. Setting the property keeps Content_id and the cache in step, with null
		/// mapping to an empty id.
		/// </summary>
		[JsonIgnore]
		public pelvotro.sharedlang.Translation Content { get { if (_IsPropertyDirty(_Content, Content_id)) { _Content = GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(Content_id); } return _Content; } set { Content_id = (value != null)?value.id:string.Empty; _Content = value; } }
		[DefaultValue("")]
		public string Title_id = string.Empty;
		Translation _Title;
		[JsonIgnore]
		public pelvotro.sharedlang.Translation Title { get { if (_IsPropertyDirty(_Title, Title_id)) { _Title = GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(Title_id); } return _Title; } set { Title_id = (value != null)?value.id:string.Empty; _Title = value; } }
		[DefaultValue((object)null)]
		public TutorialPhaseAction OnCloseAction = null;
		[DefaultValue(false)]
		public bool ClickAnywhereToClose = false;
		[DefaultValue(false)]
		public bool ClickTutorialObjectToClose = false;
		[DefaultValue(false)]
		public bool IsCheckpoint = false;
		[DefaultValue("")]
		public string RaceZoneOverride_id = string.Empty;
		ZoneTemplate _RaceZoneOverride;
		/// <summary>
		/// This resolves through GameConfig.GetZoneDatabaseById rather than LangConfig. An empty
		/// RaceZoneOverride_id is what Write treats as no override, so no key 18 is written.
		/// </summary>
		[JsonIgnore]
		public ZoneTemplate RaceZoneOverride { get { if (_IsPropertyDirty(_RaceZoneOverride, RaceZoneOverride_id)) { _RaceZoneOverride = GetDb<GameConfig>().GetZoneDatabaseById(RaceZoneOverride_id); } return _RaceZoneOverride; } set { RaceZoneOverride_id = (value != null)?value.id:string.Empty; _RaceZoneOverride = value; } }
		[DefaultValue(true)]
		public bool ShowResources = true;
		[DefaultValue(true)]
		public bool ShowRadio = true;
		[DefaultValue(false)]
		public bool ShowSocialSignIn = false;
		public TutorialPhaseTemplate () : base() {
		}
		public TutorialPhaseTemplate (ValvivexRoot root) : base(root) {
		}
		protected override void ReadKey(int _key, ProtoInput _input) {
			// Keys 4, 5, 8, 9 and 13 have no case and are skipped, so streams that carry them
			// still load.
			switch (_key) {
				case 1: // id
				id = _input.ReadString();
				break;
				case 2: // uiPrefab
				uiPrefab = _input.ReadString();
				break;
				case 3: // yOffset
				yOffset = _input.ReadFloat();
				break;
				case 6: // CharacterSprite
				CharacterSprite = _input.ReadString();
				break;
				case 7: // TutorialObjects
				TutorialObjects = _input.ReadStrings();
				break;
				case 10: // requiredUIState
				requiredUIState = (UIStates)_input.ReadUint();
				break;
				case 11: // Content_id
				Content_id = _input.ReadString();
				break;
				case 12: // Title_id
				Title_id = _input.ReadString();
				break;
				case 14: // OnCloseAction
				OnCloseAction = TutorialPhaseAction.ReadAndCreate(_input);
				break;
				case 15: // ClickAnywhereToClose
				ClickAnywhereToClose = _input.ReadBool();
				break;
				case 16: // ClickTutorialObjectToClose
				ClickTutorialObjectToClose = _input.ReadBool();
				break;
				case 17: // IsCheckpoint
				IsCheckpoint = _input.ReadBool();
				break;
				case 18: // RaceZoneOverride_id
				RaceZoneOverride_id = _input.ReadString();
				break;
				case 19: // ShowResources
				ShowResources = _input.ReadBool();
				break;
				case 20: // ShowRadio
				ShowRadio = _input.ReadBool();
				break;
				case 21: // ShowSocialSignIn
				ShowSocialSignIn = _input.ReadBool();
				break;
				default:
				_input.Skip();
				break;
			}
		}
		public override void Write(ProtoOutput _output) {
			_output.Write(1U, id);
			if (!string.IsNullOrEmpty(uiPrefab)) {
				_output.Write(2U, uiPrefab);
			}
			if (yOffset != 0f) {
				_output.Write(3U, yOffset);
			}
			if (!string.IsNullOrEmpty(CharacterSprite)) {
				_output.Write(6U, CharacterSprite);
			}
			_output.Write(7U, TutorialObjects);
			if (requiredUIState != UIStates.None) {
				_output.Write(10U, (uint)requiredUIState);
			}
			if (!string.IsNullOrEmpty(Content_id)) {
				_output.Write(11U, Content_id);
			}
			if (!string.IsNullOrEmpty(Title_id)) {
				_output.Write(12U, Title_id);
			}
			if (OnCloseAction != null) {
				// The action is passed with the true flag, as other nested objects are. A
				// subclass's Write adds the key 2 or 3 that ReadAndCreate looks for. A plain
				// TutorialPhaseAction writes nothing, so on read it falls back to the base type.
				_output.Write(14U, OnCloseAction, true);
			}
			if (ClickAnywhereToClose != false) {
				_output.Write(15U, ClickAnywhereToClose);
			}
			if (ClickTutorialObjectToClose != false) {
				_output.Write(16U, ClickTutorialObjectToClose);
			}
			if (IsCheckpoint != false) {
				_output.Write(17U, IsCheckpoint);
			}
			if (!string.IsNullOrEmpty(RaceZoneOverride_id)) {
				_output.Write(18U, RaceZoneOverride_id);
			}
			// ShowResources and ShowRadio default to true, so only a false value is written, and a
			// missing key reads back as true.
			if (ShowResources != true) {
				_output.Write(19U, ShowResources);
			}
			if (ShowRadio != true) {
				_output.Write(20U, ShowRadio);
			}
			if (ShowSocialSignIn != false) {
				_output.Write(21U, ShowSocialSignIn);
			}
		}
	}


}
