/*
 * Version information nested in the server-to-client header: the latest version, per-platform
 * upgrade URLs and a forced-upgrade flag, read and written as proto keys 1 to 4.
 */
using System;
using System.ComponentModel;
using System.Security;
using valvivex;
namespace pelvotro.network.proto
{
	public class VersionInfoTO : ProtoItem
	{
		public String latestVersion = "";
		[DefaultValue("")]
		public String appleUpgradeUrl = "";
		[DefaultValue("")]
		public String androidUpgradeUrl = "";
		
		public bool forcedUpgrade;
		
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
				case 1 :
					this.latestVersion = _input.ReadString();
					break;
				case 2 :
					this.appleUpgradeUrl = _input.ReadString();
					break;
				case 3 :
					this.androidUpgradeUrl = _input.ReadString();
					break;
				case 4 :
					this.forcedUpgrade = _input.ReadBool();
					break;
				default :
					_input.Skip();
					break;
			}
		}
		
		/// <summary>
		/// Keys 1 and 4 are always written, so a forcedUpgrade of false is still sent. The URL keys
		/// are omitted when they are empty or null.
		/// </summary>
		public override void Write(ProtoOutput _output) {
			_output.Write(1u, this.latestVersion);
			if (!String.IsNullOrEmpty(this.appleUpgradeUrl)) {
				_output.Write(2u, this.appleUpgradeUrl);
			}
			if (!String.IsNullOrEmpty(this.androidUpgradeUrl)) {
				_output.Write(3u, this.androidUpgradeUrl);
			}
			_output.Write(4u, this.forcedUpgrade);
		}
	}
}
