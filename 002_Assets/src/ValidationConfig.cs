/*
 * Holds validation settings: two switches, per-id ValidationControl entries, environment-keyed
 * dry-run flags and ban thresholds, hack score values and a profile size warning percentage.
 * ReadKey and Write map these to keys 1 and 4 to 10. Keys 2 and 3 have no case and are skipped.
 * ValidationControl is a nested item whose id and enabled flag are written every time, while
 * tolerance is written only when non-zero.
 */
using System.ComponentModel;
using valvivex;
using JsonFx.Json;
using System.Linq;
using ZstdNet;
namespace pelvotro.pangolin.config
{
	public class ValidationConfig : valvivex.ValvivexItem {
		[DefaultValue(false)]
		public bool useServerConfig = false;
		[DefaultValue(false)]
		public bool useHackConfigTable = false;
		public ValidationControl[] ValidationControls = new ValidationControl[]{};
		public EnvironmentBool[] hackScoreDryRun = new EnvironmentBool[]{};
		public EnvironmentBool[] banPlayerDryRun = new EnvironmentBool[]{};
		public EnvironmentLong[] hackScoreBanThreshold = new EnvironmentLong[]{};
		public HackScoreValue[] hackScoreValues = new HackScoreValue[]{};
		/// <summary>
		/// Write omits exactly 80, so a stream lacking key 9 yields 80 from the initializer.
		/// </summary>
		[DefaultValue(80)]
		public int profileSizeThresholdPercentageWarning = 80;
		public ValidationConfig () : base() {
		}
		public ValidationConfig (ValvivexRoot root) : base(root) {
		}
		/// <summary>
		/// The key order differs from the field order: useServerConfig is key 8 and
		/// useHackConfigTable is key 10. Match fields to keys by number, not by position.
		/// </summary>
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
				case 1: // ValidationControls
				ValidationControls = (ValidationControl[])_input.ReadObjects(typeof(ValidationControl));
				break;
				case 4: // hackScoreDryRun
				hackScoreDryRun = (EnvironmentBool[])_input.ReadObjects(typeof(EnvironmentBool));
				break;
				case 5: // banPlayerDryRun
				banPlayerDryRun = (EnvironmentBool[])_input.ReadObjects(typeof(EnvironmentBool));
				break;
				case 6: // hackScoreBanThreshold
				hackScoreBanThreshold = (EnvironmentLong[])_input.ReadObjects(typeof(EnvironmentLong));
				break;
				case 7: // hackScoreValues
				hackScoreValues = (HackScoreValue[])_input.ReadObjects(typeof(HackScoreValue));
				break;
				case 8: // useServerConfig
				useServerConfig = _input.ReadBool();
				break;
				case 9: // profileSizeThresholdPercentageWarning
				profileSizeThresholdPercentageWarning = _input.ReadInt();
				break;
				case 10: // useHackConfigTable
				useHackConfigTable = _input.ReadBool();
				break;
				default:
				_input.Skip();
				break;
			}
		}
		public override void Write(ProtoOutput _output) {
			if (ValidationControls != null) {
				_output.Write(1U, (ProtoItem[])ValidationControls);
			}
			if (hackScoreDryRun != null) {
				_output.Write(4U, (ProtoItem[])hackScoreDryRun);
			}
			if (banPlayerDryRun != null) {
				_output.Write(5U, (ProtoItem[])banPlayerDryRun);
			}
			if (hackScoreBanThreshold != null) {
				_output.Write(6U, (ProtoItem[])hackScoreBanThreshold);
			}
			if (hackScoreValues != null) {
				_output.Write(7U, (ProtoItem[])hackScoreValues);
			}
			if (useServerConfig != false) {
				_output.Write(8U, useServerConfig);
			}
			if (profileSizeThresholdPercentageWarning != 80) {
				_output.Write(9U, profileSizeThresholdPercentageWarning);
			}
			if (useHackConfigTable != false) {
				_output.Write(10U, useHackConfigTable);
			}
		}
	}

	public class ValidationControl : valvivex.ValvivexItem {
		public string id = string.Empty;
		/// <summary>
		/// enabled has no DefaultValue and is written even when false, so every serialized control
		/// carries an explicit key 2.
		/// </summary>
		public bool enabled = false;
		[DefaultValue(0L)]
		public long tolerance = 0L;
		public ValidationControl () : base() {
		}
		public ValidationControl (ValvivexRoot root) : base(root) {
		}
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
				case 1: // id
				id = _input.ReadString();
				break;
				case 2: // enabled
				enabled = _input.ReadBool();
				break;
				case 3: // tolerance
				// tolerance is a long. A value of 0 is omitted on write, and 0 is also what
				// remains when key 3 is absent.
				tolerance = _input.ReadLong();
				break;
				default:
				_input.Skip();
				break;
			}
		}
		public override void Write(ProtoOutput _output) {
			_output.Write(1U, id);
			_output.Write(2U, enabled);
			if (tolerance != 0L) {
				_output.Write(3U, tolerance);
			}
		}
	}


}
