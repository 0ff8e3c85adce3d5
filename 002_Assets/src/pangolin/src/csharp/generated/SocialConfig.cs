/*
 * Reads and writes the social sign-in settings as proto fields 1 to 3. Each field starts at the
 * value its DefaultValue attribute names, and Write skips any field still at that value.
 */
namespace pelvotro.pangolin.config {
	using System.ComponentModel;
	using valvivex;

	// Social sign-in settings: how long a sign-in may take, and how many account migrations a player may make
	// within a period (0 for no limit).
	public class SocialConfig : valvivex.ValvivexItem {
		/// <summary>
		/// This one constant is used for both the initial value and the Write check, so the default
		/// timeout is never written.
		/// </summary>
		public const float DefaultLoginTimeoutSeconds = 30f;

		[DefaultValue(30f)]
		public float loginTimeoutSeconds = DefaultLoginTimeoutSeconds;
		[DefaultValue(0)]
		public int migrationLimitAmount = 0;
		[DefaultValue(0L)]
		public long migrationLimitPeriod = 0L;
		public SocialConfig() {
		}
		public SocialConfig(valvivex.ValvivexRoot root) : base(root) {
		}
		protected override void ReadKey(int _key, valvivex.ProtoInput _input) {
			switch (_key) {
			case 1:
				this.loginTimeoutSeconds = _input.ReadFloat();
				break;
			case 2:
				// Field 2 is read with ReadIntZ and written with WriteZ, while the other fields
				// use plain Read and Write; the two methods must stay paired.
				this.migrationLimitAmount = _input.ReadIntZ();
				break;
			case 3:
				this.migrationLimitPeriod = _input.ReadLong();
				break;
			default:
				// Unknown keys are skipped, so config with extra fields still reads.
				_input.Skip();
				break;
			}
		}

		public override void Write(valvivex.ProtoOutput _output) {
			// This is an exact float comparison, so 30.0001 is written while 30 is not.
			if (this.loginTimeoutSeconds != DefaultLoginTimeoutSeconds) {
				_output.Write(1, this.loginTimeoutSeconds);
			}
			if (this.migrationLimitAmount != 0) {
				_output.WriteZ(2, this.migrationLimitAmount);
			}
			if (this.migrationLimitPeriod != 0L) {
				_output.Write(3, this.migrationLimitPeriod);
			}
		}
	}
}
