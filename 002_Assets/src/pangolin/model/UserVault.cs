/*
 * Holds one vault as a template name, a list of resources and the race number at which it was
 * filled, under keys 1 to 3. Write leaves out an empty template, a null list and a zero race
 * number, and reading keeps the initializers for any key that is missing.
 */
using System;
using valvivex;
using System.ComponentModel;

namespace pelvotro.pangolin.model {
	public class UserVault : ProtoItem {
		/// <remarks>Defaults to: "".</remarks>
		[DefaultValue("")] public string vaultTemplate = "";
		public global::pelvotro.pangolin.config.Resource[] resources = new global::pelvotro.pangolin.config.Resource[0];
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0L)] public long filledAtRaceNumber = 0L;
	
		public UserVault() {}
	
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
			case 1:
				this.vaultTemplate = _input.ReadString();
				break;
			case 2:
				this.resources = (global::pelvotro.pangolin.config.Resource[])_input.ReadObjects(typeof(global::pelvotro.pangolin.config.Resource));
				break;
			case 3:
				// The race number uses ReadLongZ, which pairs with WriteZ at key 3. The other keys
				// use plain readers.
				this.filledAtRaceNumber = _input.ReadLongZ();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(ProtoOutput _output) {
			if (!String.IsNullOrEmpty(this.vaultTemplate)) _output.Write(1, this.vaultTemplate);
			// Only null is filtered, so an empty resources array is still written.
			if (this.resources != null) _output.Write(2, this.resources);
			if (this.filledAtRaceNumber != 0L) _output.WriteZ(3, this.filledAtRaceNumber);
		}
	}
}
