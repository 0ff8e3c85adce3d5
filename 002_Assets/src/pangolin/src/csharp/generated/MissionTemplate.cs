/*
 * Holds one mission's configuration record and converts it to and from the valvivex keyed format.
 * ReadKey is called per key in the input and assigns the matching field, while Write emits each
 * field under the same key number. Write skips values equal to their initializer defaults, so a
 * freshly constructed object that reads the output ends up with the same values. Name_id, Desc_id
 * and ChestReward_id are the stored form; the Name, Desc and ChestReward properties resolve them
 * into objects through GetDb lookups and cache the result.
 */
namespace pelvotro.pangolin.config {
	using System.ComponentModel;
	using JsonFx.Json;
	using valvivex;

	public class MissionTemplate : valvivex.ValvivexItem {
		//
		// Public Fields (properties backed by storage fields)
		//
		public string id = string.Empty;
		
		[DefaultValue("")]
		public string Name_id = string.Empty;
		[DefaultValue("")]
		public string Desc_id = string.Empty;
		
		[DefaultValue(StatType.None)]
		public StatType Stat = StatType.None;
		
		
		/// <summary>
		/// An empty array rather than null, so callers can iterate Rewards without a null check;
		/// Write emits key 7 whenever it is non-null, including when it is empty.
		/// </summary>
		public Resource[] Rewards = new Resource[0];
		[DefaultValue(0)]
		public int Weighting = 0;
		[DefaultValue(0)]
		public int MinLevel = 0;
		/// <summary>
		/// This is the only non-zero numeric default here, and Write compares against 1 rather than
		/// 0: a NumStars of 0 is written and a NumStars of 1 is not.
		/// </summary>
		[DefaultValue(1)]
		public int NumStars = 1;
		
		public MissionTagType[] Tags = new MissionTagType[0];
		
		[DefaultValue(0)]
		public int MaxLevel = 0;
		
		[DefaultValue("")]
		public string Icon = string.Empty;
		
		[DefaultValue(StatScopeType.Global)]
		public StatScopeType Scope = StatScopeType.Global;
		[DefaultValue(false)]
		public bool CompleteOnce = false;
		[DefaultValue("")]
		public string ChestReward_id = string.Empty;
		[DefaultValue(0L)]
		public long Amount = 0L;
		[DefaultValue(false)]
		public bool RewardsScaleWithLevel = false;
		[DefaultValue(MissionCategoryType.Legacy)]
		public MissionCategoryType MissionCategory = MissionCategoryType.Legacy;
		[DefaultValue(null)]
		public EventOverridesTemplate EventOverrides = null;
		
		/// <summary>
		/// Caches for the resolved objects; each one is only meaningful next to its matching _id
		/// field.
		/// </summary>
		private pelvotro.sharedlang.Translation _Name;
		private pelvotro.sharedlang.Translation _Desc;
		private ChestTemplate _ChestReward;
		public MissionTemplate() {
		}
		public MissionTemplate(valvivex.ValvivexRoot root) : base(root) {
		}
		[JsonIgnore]
		public pelvotro.sharedlang.Translation Name {
			get 
			{
				// Re-resolves only when _IsPropertyDirty reports the cache out of step with
				// Name_id, so repeated reads reuse the cached Translation instead of querying
				// LangConfig each time.
				if (this._IsPropertyDirty(this._Name, this.Name_id)) {
					this._Name = this.GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(this.Name_id);
				}
				
				return this._Name;
				
			}
			set {
				// Keeps the id and the cache together: a null value stores an empty id, which
				// Write then omits.
				this.Name_id = value != null ? value.id : string.Empty;
				this._Name = value;
			}
		}
		
		[JsonIgnore]
		public pelvotro.sharedlang.Translation Desc {
			get 
			{
				if (this._IsPropertyDirty(this._Desc, this.Desc_id)) {
					this._Desc = this.GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(this.Desc_id);
				}
				
				return this._Desc;
				
			}
			set {
				this.Desc_id = value != null ? value.id : string.Empty;
				this._Desc = value;
			}
		}
		
		[JsonIgnore]
		public ChestTemplate ChestReward {
			get 
			{
				if (this._IsPropertyDirty(this._ChestReward, this.ChestReward_id)) {
					this._ChestReward = this.GetDb<GameConfig>().GetChestDatabaseById(this.ChestReward_id);
				}
				
				return this._ChestReward;
				
			}
			set {
				this.ChestReward_id = value != null ? value.id : string.Empty;
				this._ChestReward = value;
			}
		}
		
		//
		// Protected Methods
		//
		protected override void ReadKey(int _key, valvivex.ProtoInput _input) {
			// Key numbers are the wire contract and must match those in Write. Any key not listed,
			// including unknown ones, goes to Skip so the rest of the record still parses.
			switch (_key) {
			case 1:
				this.id = _input.ReadString();
				break;
			case 2:
				this.Name_id = _input.ReadString();
				break;
			case 3:
				this.Desc_id = _input.ReadString();
				break;
			case 4:
				this.Stat = (StatType)_input.ReadUint();
				break;
			
			case 7:
				this.Rewards = (Resource[])_input.ReadObjects(typeof(Resource));
				break;
			case 8:
				this.Weighting = _input.ReadInt();
				break;
			case 9:
				this.MinLevel = _input.ReadInt();
				break;
			case 10:
				this.NumStars = _input.ReadInt();
				break;
			case 11:
				// Tags arrive as raw uints and are cast element by element into the enum; the loop
				// runs back to front, but each index is independent, so the order has no effect.
				uint[] _MissionTagTypes = _input.ReadUints();
				this.Tags = new MissionTagType[_MissionTagTypes.Length];
				for (int i=this.Tags.Length-1; i>=0; i--) {
					this.Tags[i] = (MissionTagType)_MissionTagTypes[i];
				}
				break;
			case 12:
				this.MaxLevel = _input.ReadInt();
				break;
			case 13:
				this.Icon = _input.ReadString();
				break;
			case 14:
				this.Scope = (StatScopeType)_input.ReadUint();
				break;
			case 16:
				this.CompleteOnce = _input.ReadBool();
				break;
			case 18:
				this.Amount = _input.ReadLong();
				break;
			case 20:
				this.RewardsScaleWithLevel = _input.ReadBool();
				break;
			case 21:
				this.MissionCategory = (MissionCategoryType)_input.ReadUint();
				break;
			case 22:
				this.EventOverrides = (EventOverridesTemplate)_input.ReadObject(typeof(EventOverridesTemplate));
				break;
			case 23:
				this.ChestReward_id = _input.ReadString();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(valvivex.ProtoOutput _output) {
			// Key 1 is written unconditionally; every other field is guarded so that values still
			// at their defaults add nothing to the output.
			_output.Write(1, this.id);
			if (!string.IsNullOrEmpty(this.Name_id)) {
				_output.Write(2, this.Name_id);
			}
			if (!string.IsNullOrEmpty(this.Desc_id)) {
				_output.Write(3, this.Desc_id);
			}
			if (this.Stat != StatType.None) {
				_output.Write(4, (uint)this.Stat);
			}
			
			if (this.Rewards != null) {
				_output.Write(7, (valvivex.ProtoItem[])this.Rewards);
			}
			if (this.Weighting != 0) {
				_output.Write(8, this.Weighting);
			}
			if (this.MinLevel != 0) {
				_output.Write(9, this.MinLevel);
			}
			if (this.NumStars != 1) {
				_output.Write(10, this.NumStars);
			}
			// Emits one key-11 entry per tag rather than a single array write; a null or empty
			// Tags array writes nothing.
			if (this.Tags != null && this.Tags.Length > 0) {
				for (int i=0, len=this.Tags.Length; i<len; i++) {
					_output.Write(11, (uint)this.Tags[i]);
				}
			}
			if (this.MaxLevel != 0) {
				_output.Write(12, this.MaxLevel);
			}
			if (!string.IsNullOrEmpty(this.Icon)) {
				_output.Write(13, this.Icon);
			}
			if (this.Scope != StatScopeType.Global) {
				_output.Write(14, (uint)this.Scope);
			}
			if (this.CompleteOnce) {
				_output.Write(16, this.CompleteOnce);
			}
			if (this.Amount != 0L) {
				_output.Write(18, this.Amount);
			}
			if (this.RewardsScaleWithLevel) {
				_output.Write(20, this.RewardsScaleWithLevel);
			}
			if (this.MissionCategory != MissionCategoryType.Legacy) {
				_output.Write(21, (uint)this.MissionCategory);
			}
			if (this.EventOverrides != null) {
				// The nested object is written only when present; with key 22 absent, a new object
				// that reads the output keeps the null default.
				_output.Write(22, this.EventOverrides, true);
			}
			if (!string.IsNullOrEmpty(this.ChestReward_id)) {
				_output.Write(23, this.ChestReward_id);
			}
		}
	}
}
