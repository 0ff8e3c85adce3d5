/*
 * Reads and writes a polymorphic tutorial action whose concrete type is chosen by the key that
 * wraps its data: key 2 for StartRaceAction, key 3 for OpenDialogAction. ReadAndCreate peeks ahead
 * to pick the type, rewinds, and then reads the whole object into the new instance. Each subclass
 * nests its own fields in a sub-message under its key and uses a _rwself flag to tell the outer
 * pass from the inner one.
 */
using System.ComponentModel;
using System;
using valvivex;
using JsonFx.Json;
using System.Linq;
using ZstdNet;
namespace pelvotro.pangolin.config
{
	public class TutorialPhaseAction : valvivex.ValvivexItem, DerivedValvivexItem {
		public TutorialPhaseAction () : base() {
		}
		public TutorialPhaseAction (ValvivexRoot root) : base(root) {
		}
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
				case 2: // StartRaceAction
				// On a plain TutorialPhaseAction, this reads the nested message into the same
				// instance. Its inner keys then hit the default case and are skipped.
				_input.ReadObject(this);
				break;
				case 3: // OpenDialogAction
				_input.ReadObject(this);
				break;
				default:
				_input.Skip();
				break;
			}
		}
		public static TutorialPhaseAction ReadAndCreate(ProtoInput _input) {
			// The checkpoint lets the header scan below consume input and still give ReadObject
			// the stream from its start.
			var cp = _input.StartCheckPoint();
			var _result = (TutorialPhaseAction)null;
			while (_result == null) {
				var nkey = _input.ReadFieldHeader();
				// A header of 0 stops the scan. If no type key was found, the base class is used.
				if (nkey == 0) {
					break;
				}
				switch (nkey) {
				case 2:
					_result = new StartRaceAction();
					break;
				case 3:
					_result = new OpenDialogAction();
					break;
				default:
					_input.Skip();
					break;
				}
			}
			if (_result == null) {
				_result = new TutorialPhaseAction();
			}
			_input.RestoreCheckpoint(cp);
			_input.ReadObject(_result);
			return _result;
		}
		public override void Write(ProtoOutput _output) {
		}
	}

	public class OpenDialogAction : TutorialPhaseAction {
		[DefaultValue("")]
		public string uiDialog = string.Empty;
		public OpenDialogAction () : base() {
		}
		public OpenDialogAction (ValvivexRoot root) : base(root) {
		}
		System.Boolean _rwself = false;
		/// <summary>
		/// In the outer pass, key 3 switches to the inner pass for the nested message, and other
		/// keys go to the base. In the inner pass, key 1 is uiDialog. For example, outer key 3
		/// wrapping key 1 = "x" sets uiDialog to "x".
		/// </summary>
		protected override void ReadKey(int _key, ProtoInput _input) {
			if (_rwself) {
				switch (_key) {
				case 1:
					uiDialog = _input.ReadString();
					break;
				default:
					_input.Skip();
					break;
				}
			}
			else if (_key == 3) {
				_rwself = true;
				_input.ReadObject(this);
				_rwself = false;
			}
			else {
				base.ReadKey(_key, _input);
			}
		}
		/// <summary>
		/// Writes the base fields, then writes itself under key 3 with _rwself set. The recursive
		/// Write therefore takes the else branch and puts uiDialog inside the nested message. The
		/// flag is then cleared so the next top-level Write starts in the outer pass.
		/// </summary>
		public override void Write(ProtoOutput _output) {
			if (!_rwself) {
				base.Write(_output);
				_rwself = true;
				_output.Write(3U, this, true);
				_rwself = false;
			}
			else {
				if (!string.IsNullOrEmpty(uiDialog)) {
					_output.Write(1U, uiDialog);
				}
			}
		}
	}

	public class StartRaceAction : TutorialPhaseAction {
		[DefaultValue("")]
		public string zoneTemplate_id = string.Empty;
		ZoneTemplate _zoneTemplate;
		[JsonIgnore]
		public ZoneTemplate zoneTemplate { get { if (_IsPropertyDirty(_zoneTemplate, zoneTemplate_id)) { _zoneTemplate = GetDb<GameConfig>().GetZoneDatabaseById(zoneTemplate_id); } return _zoneTemplate; } set { zoneTemplate_id = (value != null)?value.id:string.Empty; _zoneTemplate = value; } }
		public StartRaceAction () : base() {
		}
		public StartRaceAction (ValvivexRoot root) : base(root) {
		}
		System.Boolean _rwself = false;
		protected override void ReadKey(int _key, ProtoInput _input) {
			if (_rwself) {
				switch (_key) {
				case 1:
					zoneTemplate_id = _input.ReadString();
					break;
				default:
					_input.Skip();
					break;
				}
			}
			else if (_key == 2) {
				_rwself = true;
				_input.ReadObject(this);
				_rwself = false;
			}
			else {
				base.ReadKey(_key, _input);
			}
		}
		public override void Write(ProtoOutput _output) {
			if (!_rwself) {
				base.Write(_output);
				_rwself = true;
				_output.Write(2U, this, true);
				_rwself = false;
			}
			else {
				if (!string.IsNullOrEmpty(zoneTemplate_id)) {
					_output.Write(1U, zoneTemplate_id);
				}
			}
		}
	}


}
