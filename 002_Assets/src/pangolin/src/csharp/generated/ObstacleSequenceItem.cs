/*
 * Describes one obstacle spawn within a sequence: lane, follow speed, distance and time delays,
 * lane clamping, a spawn position type, and ids of an obstacle template and an NPC vehicle. The
 * two ids resolve through GameConfig into ObstacleTemplate and VehicleTemplate objects, which are
 * cached beside the ids and refreshed when _IsPropertyDirty flags them. ReadKey and Write share
 * keys 1 to 3 and 5 to 9.
 */
namespace pelvotro.pangolin.config {
	using System.ComponentModel;
	using JsonFx.Json;
	using valvivex;

	public class ObstacleSequenceItem : valvivex.ValvivexItem {
		//
		// Public Fields (properties backed by storage fields)
		//
		[DefaultValue(0f)]
		public float spawnLane = 0;
		[DefaultValue(0f)]
		public float followPlayerSpeed = 0;
		[DefaultValue(0f)]
		public float distanceDelay = 0;
		[DefaultValue("")]
		public string template_id = string.Empty;
		[DefaultValue(0f)]
		public float timeDelay = 0;
		[DefaultValue(false)]
		public bool clampToLane = false;
		/// <summary>
		/// Carried on the wire as a uint cast from the enum; FixedPosition is the default and is
		/// never written.
		/// </summary>
		[DefaultValue(ObstacleSpawnType.FixedPosition)]
		public ObstacleSpawnType spawnPositionType = ObstacleSpawnType.FixedPosition;
		[DefaultValue("")]
		public string vehicle_id = string.Empty;
		
		private ObstacleTemplate _template;
		private VehicleTemplate _vehicle;
		public ObstacleSequenceItem() {
		}
		public ObstacleSequenceItem(valvivex.ValvivexRoot root) : base(root) {
		}
		[JsonIgnore]
		public ObstacleTemplate template {
			get 
			{
				// Queries the obstacle database in GameConfig only when the cache is flagged
				// against template_id.
				if (this._IsPropertyDirty(this._template, this.template_id)) {
					this._template = this.GetDb<GameConfig>().GetObstacleDatabaseById(this.template_id);
				}
				
				return this._template;
				
			}
			set {
				this.template_id = value != null ? value.id : string.Empty;
				this._template = value;
			}
		}
		
		[JsonIgnore]
		public VehicleTemplate vehicle {
			get 
			{
				// Resolves through GetNpcVehicleDatabaseById only when the cache is flagged
				// against vehicle_id.
				if (this._IsPropertyDirty(this._vehicle, this.vehicle_id)) {
					this._vehicle = this.GetDb<GameConfig>().GetNpcVehicleDatabaseById(this.vehicle_id);
				}
				
				return this._vehicle;
				
			}
			set {
				// Clearing with null empties the id, and Write then omits key 9.
				this.vehicle_id = value != null ? value.id : string.Empty;
				this._vehicle = value;
			}
		}
		
		//
		// Protected Methods
		//
		protected override void ReadKey(int _key, valvivex.ProtoInput _input) {
			// Key 4 and any unknown key go to Skip, leaving the field values untouched.
			switch (_key) {
			case 1:
				this.spawnLane = _input.ReadFloat();
				break;
			case 2:
				this.followPlayerSpeed = _input.ReadFloat();
				break;
			case 3:
				this.distanceDelay = _input.ReadFloat();
				break;
			case 5:
				this.template_id = _input.ReadString();
				break;
			case 6:
				this.timeDelay = _input.ReadFloat();
				break;
			case 7:
				this.clampToLane = _input.ReadBool();
				break;
			case 8:
				this.spawnPositionType = (ObstacleSpawnType)_input.ReadUint();
				break;
			case 9:
				this.vehicle_id = _input.ReadString();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(valvivex.ProtoOutput _output) {
			// Floats are compared exactly against 0, so only a true zero (or -0f) is left out; any
			// other value, however small, is written.
			if (this.spawnLane != 0) {
				_output.Write(1, this.spawnLane);
			}
			if (this.followPlayerSpeed != 0) {
				_output.Write(2, this.followPlayerSpeed);
			}
			if (this.distanceDelay != 0) {
				_output.Write(3, this.distanceDelay);
			}
			if (!string.IsNullOrEmpty(this.template_id)) {
				_output.Write(5, this.template_id);
			}
			if (this.timeDelay != 0) {
				_output.Write(6, this.timeDelay);
			}
			if (this.clampToLane) {
				_output.Write(7, this.clampToLane);
			}
			if (this.spawnPositionType != ObstacleSpawnType.FixedPosition) {
				_output.Write(8, (uint)this.spawnPositionType);
			}
			if (!string.IsNullOrEmpty(this.vehicle_id)) {
				_output.Write(9, this.vehicle_id);
			}
		}
	}
}
