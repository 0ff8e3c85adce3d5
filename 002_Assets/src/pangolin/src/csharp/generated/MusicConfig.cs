/*
 * Stores a chest reward id and an upsell URL string under keys 1 and 2, with a property that
 * resolves the id into a ChestTemplate from GameConfig on demand and caches it.
 */
namespace pelvotro.pangolin.config {
	using System.ComponentModel;
	using JsonFx.Json;
	using valvivex;

	public class MusicConfig : valvivex.ValvivexItem {
		//
		// Public Fields (properties backed by storage fields)
		//
		[DefaultValue("")]
		public string AppleMusicSyncReward_id = string.Empty;
		[DefaultValue("")]
		public string AppleMusicUpsellUrl = string.Empty;
		
		private ChestTemplate _AppleMusicSyncReward;
		public MusicConfig() {
		}
		public MusicConfig(valvivex.ValvivexRoot root) : base(root) {
		}
		[JsonIgnore]
		public ChestTemplate AppleMusicSyncReward {
			get 
			{
				// The lookup runs only when _IsPropertyDirty flags the cached chest against the
				// stored id; otherwise the cached object is returned.
				if (this._IsPropertyDirty(this._AppleMusicSyncReward, this.AppleMusicSyncReward_id)) {
					this._AppleMusicSyncReward = this.GetDb<GameConfig>().GetChestDatabaseById(this.AppleMusicSyncReward_id);
				}
				
				return this._AppleMusicSyncReward;
				
			}
			set {
				// Assigning null clears the id to empty, and Write then leaves key 1 out entirely.
				this.AppleMusicSyncReward_id = value != null ? value.id : string.Empty;
				this._AppleMusicSyncReward = value;
			}
		}
		
		//
		// Protected Methods
		//
		protected override void ReadKey(int _key, valvivex.ProtoInput _input) {
			switch (_key) {
			case 1:
				this.AppleMusicSyncReward_id = _input.ReadString();
				break;
			case 2:
				this.AppleMusicUpsellUrl = _input.ReadString();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(valvivex.ProtoOutput _output) {
			if (!string.IsNullOrEmpty(this.AppleMusicSyncReward_id)) {
				_output.Write(1, this.AppleMusicSyncReward_id);
			}
			if (!string.IsNullOrEmpty(this.AppleMusicUpsellUrl)) {
				_output.Write(2, this.AppleMusicUpsellUrl);
			}
		}
	}
}
