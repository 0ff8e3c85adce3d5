/*
 * Describes one owned vehicle: its id, a template name, a list of upgrades, a livery slot, and the
 * body and skin. The old string skin and the newer uint skin are both kept. Both are read and
 * written under separate keys, 8 and 11, and nothing here converts between them. Write leaves out
 * values that are empty or zero. Keys 3 to 6 have no case and are skipped when read.
 */
using System;
using valvivex;
using System.ComponentModel;

namespace pelvotro.pangolin.model {
	public class VehicleProfileTO : ValvivexItem {
		/// <remarks>Defaults to: "".</remarks>
		[DefaultValue("")] public string id = "";
		/// <remarks>Defaults to: null.</remarks>
		[DefaultValue(null)] public string Template = null;
		public UpgradeItem[] Upgrades = new UpgradeItem[0];
		/// <remarks>Defaults to: "".</remarks>
		[DefaultValue("")] public string CurrentSkinOld = "";
		/// <remarks>Defaults to: None.</remarks>
		[DefaultValue(global::pelvotro.pangolin.config.LiverySlot.None)] public global::pelvotro.pangolin.config.LiverySlot CurrentLivery;
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0L)] public uint CurrentBody = 0;
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0L)] public uint CurrentSkin = 0;
	
		public VehicleProfileTO() {}

		public VehicleProfileTO(ValvivexRoot root) : base(root) {}

		/// <summary>
		/// Returns the uint CurrentSkin from key 11, never the string CurrentSkinOld.
		/// </summary>
		public uint GetCurrentSkinId() {
			return CurrentSkin;
		}
	
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
			case 1:
				this.id = _input.ReadString();
				break;
			case 2:
				this.Template = _input.ReadString();
				break;
			case 7:
				this.Upgrades = (UpgradeItem[])_input.ReadObjects(typeof(UpgradeItem));
				break;
			case 8:
				this.CurrentSkinOld = _input.ReadString();
				break;
			case 9:
				// The livery is cast through int to LiverySlot without a range check.
				// CurrentLivery has no initializer, so it starts at the enum's zero value, which
				// Write skips.
				this.CurrentLivery = (pelvotro.pangolin.config.LiverySlot)(int)_input.ReadUint();
				break;
			case 10:
				this.CurrentBody = _input.ReadUint();
				break;
			case 11:
				this.CurrentSkin = _input.ReadUint();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(ProtoOutput _output) {
			if (!String.IsNullOrEmpty(this.id)) _output.Write(1, this.id);
			// Only the empty string is excluded here. Template starts as null, and that null is
			// not filtered by this check.
			if (this.Template != String.Empty) _output.Write(2, this.Template);
			if (this.Upgrades != null) _output.Write(7, this.Upgrades);
			if (!String.IsNullOrEmpty(this.CurrentSkinOld)) _output.Write(8, this.CurrentSkinOld);
			if (this.CurrentLivery != 0) _output.Write(9, (uint)this.CurrentLivery);
			if (this.CurrentBody != 0L) _output.Write(10, this.CurrentBody);
			if (this.CurrentSkin != 0L) _output.Write(11, this.CurrentSkin);
		}
	}
}
