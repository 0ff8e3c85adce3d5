/*
 * Groups an id, an activation distance and two lists, MoveSequenceItem steps and BossObstacleItem
 * entries, and maps them to keys 1, 3, 30 and 40. ReadObjects builds the nested arrays, and Write
 * passes them back as ProtoItem arrays.
 */
namespace pelvotro.pangolin.config {
	using System.ComponentModel;
	using JsonFx.Json;
	using valvivex;

	public class MoveSequenceTemplate : valvivex.ValvivexItem {
		//
		// Public Fields (properties backed by storage fields)
		//
		public string id = string.Empty;
		public MoveSequenceItem[] moves = new MoveSequenceItem[0];
		public BossObstacleItem[] obstacles = new BossObstacleItem[0];
		[DefaultValue(0f)]
		public float activationDistance = 0;
		public MoveSequenceTemplate() {
		}
		public MoveSequenceTemplate(valvivex.ValvivexRoot root) : base(root) {
		}
		//
		// Protected Methods
		//
		protected override void ReadKey(int _key, valvivex.ProtoInput _input) {
			switch (_key) {
			case 1:
				this.id = _input.ReadString();
				break;
			case 3:
				this.activationDistance = _input.ReadFloat();
				break;
			case 30:
				this.moves = (MoveSequenceItem[])_input.ReadObjects(typeof(MoveSequenceItem));
				break;
			case 40:
				this.obstacles = (BossObstacleItem[])_input.ReadObjects(typeof(BossObstacleItem));
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(valvivex.ProtoOutput _output) {
			// id is always written. The two arrays are written whenever non-null, so an empty
			// array still produces its key.
			_output.Write(1, this.id);
			if (this.activationDistance != 0) {
				_output.Write(3, this.activationDistance);
			}
			if (this.moves != null) {
				_output.Write(30, (valvivex.ProtoItem[])this.moves);
			}
			if (this.obstacles != null) {
				_output.Write(40, (valvivex.ProtoItem[])this.obstacles);
			}
		}
	}
}
