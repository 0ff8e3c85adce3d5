/*
 * Holds system-wide settings that are read from and written to a keyed binary stream. ReadKey
 * assigns one field for each numeric key as the stream is parsed, and Write emits the same keys
 * back. A scalar is written only when it differs from its initializer, so a value left at its
 * default is absent from the output and comes back from the initializer on read. The two primitive
 * arrays are always written, and the three object arrays only when non-null.
 */
using System.ComponentModel;
using valvivex;
using JsonFx.Json;
using System.Linq;
using ZstdNet;
namespace pelvotro.pangolin.config
{
	public class SystemConfig : valvivex.ValvivexItem {
		[DefaultValue(0)]
		public int MaxRewardsToFetch = 0;
		[DefaultValue(0)]
		public int ClaimedRewardTTLSeconds = 0;
		[DefaultValue(0)]
		public int MaxLeaderboardItemsPerRequest = 0;
		[DefaultValue("")]
		public string CCSEmailAddress = string.Empty;
		[DefaultValue(20)]
		public int LogstashHistoryLength = 20;
		[DefaultValue(300000)]
		public int EventStartRandomOffset = 300000;
		public string[] UnsupportedDeviceModels = new string[]{};
		public int[] ignoredErrorCodes = new int[]{};
		public StackTraceFrameMatcher[] ignoredStackTraceMatches = new StackTraceFrameMatcher[]{};
		public StringMatcher[] ignoredMessageMatches = new StringMatcher[]{};
		public EnvironmentDuration[] holidayLeaderboardTimeToLive = new EnvironmentDuration[]{};
		public SystemConfig () : base() {
		}
		public SystemConfig (ValvivexRoot root) : base(root) {
		}
		/// <summary>
		/// Keys with no case go to Skip, so parsing continues at the next key. A key missing from
		/// the stream leaves its field at the initializer value.
		/// </summary>
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
				case 1: // MaxRewardsToFetch
				MaxRewardsToFetch = _input.ReadInt();
				break;
				case 2: // ClaimedRewardTTLSeconds
				ClaimedRewardTTLSeconds = _input.ReadInt();
				break;
				case 3: // MaxLeaderboardItemsPerRequest
				MaxLeaderboardItemsPerRequest = _input.ReadInt();
				break;
				case 4: // CCSEmailAddress
				CCSEmailAddress = _input.ReadString();
				break;
				case 5: // LogstashHistoryLength
				LogstashHistoryLength = _input.ReadInt();
				break;
				case 6: // EventStartRandomOffset
				EventStartRandomOffset = _input.ReadInt();
				break;
				case 7: // UnsupportedDeviceModels
				UnsupportedDeviceModels = _input.ReadStrings();
				break;
				case 8: // ignoredErrorCodes
				ignoredErrorCodes = _input.ReadInts();
				break;
				case 9: // ignoredStackTraceMatches
				// The cast only succeeds at runtime if ReadObjects builds an array of exactly the
				// requested element type, not a plain object array.
				ignoredStackTraceMatches = (StackTraceFrameMatcher[])_input.ReadObjects(typeof(StackTraceFrameMatcher));
				break;
				case 10: // ignoredMessageMatches
				ignoredMessageMatches = (StringMatcher[])_input.ReadObjects(typeof(StringMatcher));
				break;
				case 11: // holidayLeaderboardTimeToLive
				holidayLeaderboardTimeToLive = (EnvironmentDuration[])_input.ReadObjects(typeof(EnvironmentDuration));
				break;
				default:
				_input.Skip();
				break;
			}
		}
		public override void Write(ProtoOutput _output) {
			if (MaxRewardsToFetch != 0) {
				_output.Write(1U, MaxRewardsToFetch);
			}
			if (ClaimedRewardTTLSeconds != 0) {
				_output.Write(2U, ClaimedRewardTTLSeconds);
			}
			if (MaxLeaderboardItemsPerRequest != 0) {
				_output.Write(3U, MaxLeaderboardItemsPerRequest);
			}
			if (!string.IsNullOrEmpty(CCSEmailAddress)) {
				_output.Write(4U, CCSEmailAddress);
			}
			// Each literal compared here mirrors its field's initializer. If the two drift apart,
			// a value equal to the initializer may be dropped on write, and a reader then falls
			// back to a different number.
			if (LogstashHistoryLength != 20) {
				_output.Write(5U, LogstashHistoryLength);
			}
			if (EventStartRandomOffset != 300000) {
				_output.Write(6U, EventStartRandomOffset);
			}
			// These arrays are written even when empty. The object arrays below are left out only
			// when null, not when empty.
			_output.Write(7U, UnsupportedDeviceModels);
			_output.Write(8U, ignoredErrorCodes);
			if (ignoredStackTraceMatches != null) {
				_output.Write(9U, (ProtoItem[])ignoredStackTraceMatches);
			}
			if (ignoredMessageMatches != null) {
				_output.Write(10U, (ProtoItem[])ignoredMessageMatches);
			}
			if (holidayLeaderboardTimeToLive != null) {
				_output.Write(11U, (ProtoItem[])holidayLeaderboardTimeToLive);
			}
		}
	}


}
