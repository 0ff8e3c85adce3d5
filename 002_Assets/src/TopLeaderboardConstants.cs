/*
 * Carries three leaderboard tuning values with non-zero defaults (50, 300f and 50), read and
 * written by key. Write omits any value equal to its default. For example, a stream without key 2
 * loads MinTimeBetweenFetches as 300f from the initializer.
 */
using System.ComponentModel;
using valvivex;
using JsonFx.Json;
using System.Linq;
using ZstdNet;
namespace pelvotro.pangolin.config
{
	public class TopLeaderboardConstants : valvivex.ValvivexItem {
		[DefaultValue(50)]
		public int Size = 50;
		[DefaultValue(300f)]
		public float MinTimeBetweenFetches = 300f;
		[DefaultValue(50)]
		public int FetchChunkSize = 50;
		public TopLeaderboardConstants () : base() {
		}
		public TopLeaderboardConstants (ValvivexRoot root) : base(root) {
		}
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
				case 1: // Size
				Size = _input.ReadInt();
				break;
				case 2: // MinTimeBetweenFetches
				MinTimeBetweenFetches = _input.ReadFloat();
				break;
				case 3: // FetchChunkSize
				FetchChunkSize = _input.ReadInt();
				break;
				default:
				_input.Skip();
				break;
			}
		}
		public override void Write(ProtoOutput _output) {
			if (Size != 50) {
				_output.Write(1U, Size);
			}
			// This is an exact float comparison: only 300f itself counts as the default, so
			// 300.0001f is written.
			if (MinTimeBetweenFetches != 300f) {
				_output.Write(2U, MinTimeBetweenFetches);
			}
			if (FetchChunkSize != 50) {
				_output.Write(3U, FetchChunkSize);
			}
		}
	}


}
