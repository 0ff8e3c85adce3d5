/*
 * Holds numeric timing settings and a dialog string used for network behaviour, serialized under
 * fixed keys. Each field's default appears in three places: the initializer, the DefaultValue
 * attribute and the comparison in Write. Write skips any value equal to that comparison constant,
 * so reading into a new object reproduces omitted fields only while all three agree.
 */
namespace pelvotro.pangolin.config {
	using System.ComponentModel;
	using JsonFx.Json;
	using valvivex;

	public class NetworkConfig : valvivex.ValvivexItem {
		//
		// Public Fields (properties backed by storage fields)
		//
		[DefaultValue(0)]
		public int ShowOptionalUpgradeMinLevel = 0;
		[DefaultValue(5000)]
		public int StartPurchaseTimeout = 5000;
		[DefaultValue(5000)]
		public int ConsumePurchaseTimeout = 5000;
		[DefaultValue(300)]
		public int ProfileSendNominalInterval = 300;
		[DefaultValue("")]
		public string connectingDialog = string.Empty;
		/// <summary>
		/// Worked case: if this initializer became 4000 while Write still compared against 3000, a
		/// configured 3000 would be dropped on write and come back as 4000 on read.
		/// </summary>
		[DefaultValue(3000)]
		public int connectionTimeout = 3000;
		[DefaultValue(25000)]
		public int responseTimeout = 25000;
		[DefaultValue(25000)]
		public int soReadTimeout = 25000;
		[DefaultValue(25000)]
		public int soWriteTimeout = 25000;
		[DefaultValue(10000)]
		public int keepAliveTimer = 10000;
		[DefaultValue(500)]
		public int timeTravelTolerance = 500;
		[DefaultValue(10000)]
		public int reconnectAttemptInterval = 10000;
		[DefaultValue(5000)]
		public int holidayLeaderboardErrorRetry = 5000;
		/// <summary>
		/// A float, unlike its int neighbours. It is read with ReadFloat under key 24 and compared
		/// exactly against 2f in Write.
		/// </summary>
		[DefaultValue(2f)]
		public float holidayLeaderboardErrorRetryBackoffIncrement = 2f;
		[DefaultValue(60000)]
		public int holidayLeaderboardRefreshInterval = 60000;
		public NetworkConfig() {
		}
		public NetworkConfig(valvivex.ValvivexRoot root) : base(root) {
		}
		//
		// Protected Methods
		//
		protected override void ReadKey(int _key, valvivex.ProtoInput _input) {
			// Keys 5 and 7 through 15, and any unknown key, fall through to Skip.
			switch (_key) {
			case 1:
				this.StartPurchaseTimeout = _input.ReadInt();
				break;
			case 2:
				this.ConsumePurchaseTimeout = _input.ReadInt();
				break;
			case 3:
				this.ProfileSendNominalInterval = _input.ReadInt();
				break;
			case 4:
				this.ShowOptionalUpgradeMinLevel = _input.ReadInt();
				break;
			case 6:
				this.connectingDialog = _input.ReadString();
				break;
			case 16:
				this.connectionTimeout = _input.ReadInt();
				break;
			case 17:
				this.responseTimeout = _input.ReadInt();
				break;
			case 18:
				this.soReadTimeout = _input.ReadInt();
				break;
			case 19:
				this.soWriteTimeout = _input.ReadInt();
				break;
			case 20:
				this.keepAliveTimer = _input.ReadInt();
				break;
			case 21:
				this.timeTravelTolerance = _input.ReadInt();
				break;
			case 22:
				this.reconnectAttemptInterval = _input.ReadInt();
				break;
			case 23:
				this.holidayLeaderboardErrorRetry = _input.ReadInt();
				break;
			case 24:
				this.holidayLeaderboardErrorRetryBackoffIncrement = _input.ReadFloat();
				break;
			case 25:
				this.holidayLeaderboardRefreshInterval = _input.ReadInt();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(valvivex.ProtoOutput _output) {
			if (this.StartPurchaseTimeout != 5000) {
				_output.Write(1, this.StartPurchaseTimeout);
			}
			if (this.ConsumePurchaseTimeout != 5000) {
				_output.Write(2, this.ConsumePurchaseTimeout);
			}
			if (this.ProfileSendNominalInterval != 300) {
				_output.Write(3, this.ProfileSendNominalInterval);
			}
			if (this.ShowOptionalUpgradeMinLevel != 0) {
				_output.Write(4, this.ShowOptionalUpgradeMinLevel);
			}
			// The dialog string is omitted when null or empty, so both states read back as the
			// empty-string default.
			if (!string.IsNullOrEmpty(this.connectingDialog)) {
				_output.Write(6, this.connectingDialog);
			}
			if (this.connectionTimeout != 3000) {
				_output.Write(16, this.connectionTimeout);
			}
			if (this.responseTimeout != 25000) {
				_output.Write(17, this.responseTimeout);
			}
			if (this.soReadTimeout != 25000) {
				_output.Write(18, this.soReadTimeout);
			}
			if (this.soWriteTimeout != 25000) {
				_output.Write(19, this.soWriteTimeout);
			}
			if (this.keepAliveTimer != 10000) {
				_output.Write(20, this.keepAliveTimer);
			}
			if (this.timeTravelTolerance != 500) {
				_output.Write(21, this.timeTravelTolerance);
			}
			if (this.reconnectAttemptInterval != 10000) {
				_output.Write(22, this.reconnectAttemptInterval);
			}
			if (this.holidayLeaderboardErrorRetry != 5000) {
				_output.Write(23, this.holidayLeaderboardErrorRetry);
			}
			if (this.holidayLeaderboardErrorRetryBackoffIncrement != 2f) {
				_output.Write(24, this.holidayLeaderboardErrorRetryBackoffIncrement);
			}
			if (this.holidayLeaderboardRefreshInterval != 60000) {
				_output.Write(25, this.holidayLeaderboardRefreshInterval);
			}
		}
	}
}
