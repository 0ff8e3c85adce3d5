/*
 * Describes one news entry: localized text ids, image and prefab names, display conditions, show
 * and hide times, icon placement values, and links to a shop item and a vehicle body. ReadKey
 * assigns fields by key, and Write emits them under the same keys, skipping defaults except for
 * the id. Text ids resolve into Translation objects through LangConfig, while the shop item and
 * vehicle body resolve through GameConfig. Each resolved object is cached next to its id and
 * refreshed when _IsPropertyDirty reports the two out of step. ShowDate and HideDate present the
 * stored millisecond counts as DateTime values relative to ValvivexConstants.Epoch.
 */
namespace pelvotro.pangolin.config {
	using System;
	using System.ComponentModel;
	using JsonFx.Json;
	using valvivex;

	public class NewsConfig : valvivex.ValvivexItem {
		//
		// Public Fields (properties backed by storage fields)
		//
		public string id = string.Empty;
		
		[DefaultValue("")]
		public string titleText_id = string.Empty;
		[DefaultValue("")]
		public string bodyText_id = string.Empty;
		[DefaultValue("")]
		public string closeButtonText_id = string.Empty;
		[DefaultValue("")]
		public string characterImage = string.Empty;
		
		/// <summary>
		/// A non-null empty array by default; Write emits key 6 whenever conditions is non-null,
		/// even with no entries.
		/// </summary>
		public StatCondition[] conditions = new StatCondition[0];
		[DefaultValue("")]
		public string ctaButtonText_id = string.Empty;
		[DefaultValue("")]
		public string externalLink_id = string.Empty;
		/// <summary>
		/// Milliseconds counted from ValvivexConstants.Epoch. 0 is both the default and the value
		/// Write omits, so an unset date reads as the epoch itself.
		/// </summary>
		[DefaultValue(0L)]
		public long ShowDateMsecs = 0L;
		[DefaultValue(0L)]
		public long HideDateMsecs = 0L;
		[DefaultValue("")]
		public string backgroundImage = string.Empty;
		[DefaultValue("")]
		public string prefab = string.Empty;
		[DefaultValue("")]
		public string shopItemLink_id = string.Empty;
		[DefaultValue(false)]
		public bool missionsMenuCta = false;
		[DefaultValue(false)]
		public bool autoShow = false;
		[DefaultValue(0f)]
		public float iconPositionX = 0;
		[DefaultValue(0f)]
		public float iconPositionY = 0;
		/// <summary>
		/// Defaults to 1, so Write compares against 1: a scale of 0 is written and a scale of 1 is
		/// not.
		/// </summary>
		[DefaultValue(1f)]
		public float iconScale = 1;
		[DefaultValue(false)]
		public bool showNotification = false;
		[DefaultValue(false)]
		public bool characterInIcon = false;
		/// <summary>
		/// Nullable, so that "no vehicle body" is distinct from any id. Write drops both null and
		/// 0, so a stored 0 reads back into a new object as null.
		/// </summary>
		[DefaultValue(0)]
		public uint? vehicleBodyDisplay_id = null;
		
		private pelvotro.sharedlang.Translation _titleText;
		private pelvotro.sharedlang.Translation _bodyText;
		private pelvotro.sharedlang.Translation _closeButtonText;
		private pelvotro.sharedlang.Translation _ctaButtonText;
		private pelvotro.sharedlang.Translation _externalLink;
		private ShopItemTemplate _shopItemLink;
		private VehicleBodyConfig _vehicleBodyDisplay;
		public NewsConfig() {
		}
		public NewsConfig(valvivex.ValvivexRoot root) : base(root) {
		}
		[JsonIgnore]
		public pelvotro.sharedlang.Translation titleText {
			get 
			{
				// Every text property follows this pattern: resolve through LangConfig only when
				// the cache is flagged against the id, then return the cache.
				if (this._IsPropertyDirty(this._titleText, this.titleText_id)) {
					this._titleText = this.GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(this.titleText_id);
				}
				
				return this._titleText;
				
			}
			set {
				// Null clears the id to empty, so Write omits key 2 and the id and cache stay
				// consistent.
				this.titleText_id = value != null ? value.id : string.Empty;
				this._titleText = value;
			}
		}
		
		[JsonIgnore]
		public pelvotro.sharedlang.Translation bodyText {
			get 
			{
				if (this._IsPropertyDirty(this._bodyText, this.bodyText_id)) {
					this._bodyText = this.GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(this.bodyText_id);
				}
				
				return this._bodyText;
				
			}
			set {
				this.bodyText_id = value != null ? value.id : string.Empty;
				this._bodyText = value;
			}
		}
		
		[JsonIgnore]
		public pelvotro.sharedlang.Translation closeButtonText {
			get 
			{
				if (this._IsPropertyDirty(this._closeButtonText, this.closeButtonText_id)) {
					this._closeButtonText = this.GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(this.closeButtonText_id);
				}
				
				return this._closeButtonText;
				
			}
			set {
				this.closeButtonText_id = value != null ? value.id : string.Empty;
				this._closeButtonText = value;
			}
		}
		
		[JsonIgnore]
		public pelvotro.sharedlang.Translation ctaButtonText {
			get 
			{
				if (this._IsPropertyDirty(this._ctaButtonText, this.ctaButtonText_id)) {
					this._ctaButtonText = this.GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(this.ctaButtonText_id);
				}
				
				return this._ctaButtonText;
				
			}
			set {
				this.ctaButtonText_id = value != null ? value.id : string.Empty;
				this._ctaButtonText = value;
			}
		}
		
		[JsonIgnore]
		public pelvotro.sharedlang.Translation externalLink {
			get 
			{
				if (this._IsPropertyDirty(this._externalLink, this.externalLink_id)) {
					this._externalLink = this.GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(this.externalLink_id);
				}
				
				return this._externalLink;
				
			}
			set {
				this.externalLink_id = value != null ? value.id : string.Empty;
				this._externalLink = value;
			}
		}
		
		public System.DateTime ShowDate {
			get {
				// Adds ShowDateMsecs to the epoch; for example, 1500 gives the epoch plus 1.5
				// seconds.
				return ValvivexConstants.Epoch.AddMilliseconds(this.ShowDateMsecs);
			}
			set {
				// The cast truncates fractional milliseconds: a DateTime 1.9 ms after the epoch
				// stores 1. A date before the epoch gives a negative count, which Write still
				// emits because it is non-zero.
				this.ShowDateMsecs = (long)(value - ValvivexConstants.Epoch).TotalMilliseconds;
			}
		}
		public System.DateTime HideDate {
			get {
				return ValvivexConstants.Epoch.AddMilliseconds(this.HideDateMsecs);
			}
			set {
				this.HideDateMsecs = (long)(value - ValvivexConstants.Epoch).TotalMilliseconds;
			}
		}
		
		[JsonIgnore]
		public ShopItemTemplate shopItemLink {
			get 
			{
				if (this._IsPropertyDirty(this._shopItemLink, this.shopItemLink_id)) {
					this._shopItemLink = this.GetDb<GameConfig>().GetShopItemById(this.shopItemLink_id);
				}
				
				return this._shopItemLink;
				
			}
			set {
				// Takes the stored id from ShopItemTemplate's Id property.
				this.shopItemLink_id = value != null ? value.Id : string.Empty;
				this._shopItemLink = value;
			}
		}
		
		[JsonIgnore]
		public VehicleBodyConfig vehicleBodyDisplay {
			get 
			{
				if (this._IsPropertyDirty(this._vehicleBodyDisplay, this.vehicleBodyDisplay_id)) {
					// With no id, the property yields null without calling GameConfig; otherwise
					// the uint is passed to GetVehicleBodyConfigById.
					this._vehicleBodyDisplay = this.vehicleBodyDisplay_id.HasValue ? this.GetDb<GameConfig>().GetVehicleBodyConfigById(this.vehicleBodyDisplay_id.Value) : null;
				}
				
				return this._vehicleBodyDisplay;
				
			}
			set {
				// A null value stores a null id rather than 0.
				this.vehicleBodyDisplay_id = value != null ? value.id : default(uint?);
				this._vehicleBodyDisplay = value;
			}
		}
		
		//
		// Protected Methods
		//
		protected override void ReadKey(int _key, valvivex.ProtoInput _input) {
			// Keys 7, 14 and 15, and any unknown key, fall to Skip.
			switch (_key) {
			case 1:
				this.id = _input.ReadString();
				break;
			case 2:
				this.titleText_id = _input.ReadString();
				break;
			case 3:
				this.bodyText_id = _input.ReadString();
				break;
			case 4:
				this.closeButtonText_id = _input.ReadString();
				break;
			case 5:
				this.characterImage = _input.ReadString();
				break;
			case 6:
				this.conditions = (StatCondition[])_input.ReadObjects(typeof(StatCondition));
				break;
			case 8:
				this.ctaButtonText_id = _input.ReadString();
				break;
			case 9:
				this.externalLink_id = _input.ReadString();
				break;
			case 10:
				this.ShowDateMsecs = _input.ReadLong();
				break;
			case 11:
				this.HideDateMsecs = _input.ReadLong();
				break;
			case 12:
				this.backgroundImage = _input.ReadString();
				break;
			case 13:
				this.prefab = _input.ReadString();
				break;
			case 16:
				this.shopItemLink_id = _input.ReadString();
				break;
			case 17:
				this.missionsMenuCta = _input.ReadBool();
				break;
			case 18:
				this.autoShow = _input.ReadBool();
				break;
			case 19:
				this.iconPositionX = _input.ReadFloat();
				break;
			case 20:
				this.iconPositionY = _input.ReadFloat();
				break;
			case 21:
				this.iconScale = _input.ReadFloat();
				break;
			case 22:
				this.showNotification = _input.ReadBool();
				break;
			case 23:
				this.characterInIcon = _input.ReadBool();
				break;
			case 24:
				// The uint from ReadUint is wrapped into the nullable field, so any key 24 present
				// gives the id a value, including 0.
				this.vehicleBodyDisplay_id = _input.ReadUint();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(valvivex.ProtoOutput _output) {
			// id is written unconditionally; everything else is written only when it differs from
			// its default.
			_output.Write(1, this.id);
			if (!string.IsNullOrEmpty(this.titleText_id)) {
				_output.Write(2, this.titleText_id);
			}
			if (!string.IsNullOrEmpty(this.bodyText_id)) {
				_output.Write(3, this.bodyText_id);
			}
			if (!string.IsNullOrEmpty(this.closeButtonText_id)) {
				_output.Write(4, this.closeButtonText_id);
			}
			if (!string.IsNullOrEmpty(this.characterImage)) {
				_output.Write(5, this.characterImage);
			}
			if (this.conditions != null) {
				_output.Write(6, (valvivex.ProtoItem[])this.conditions);
			}
			if (!string.IsNullOrEmpty(this.ctaButtonText_id)) {
				_output.Write(8, this.ctaButtonText_id);
			}
			if (!string.IsNullOrEmpty(this.externalLink_id)) {
				_output.Write(9, this.externalLink_id);
			}
			if (this.ShowDateMsecs != 0L) {
				_output.Write(10, this.ShowDateMsecs);
			}
			if (this.HideDateMsecs != 0L) {
				_output.Write(11, this.HideDateMsecs);
			}
			if (!string.IsNullOrEmpty(this.backgroundImage)) {
				_output.Write(12, this.backgroundImage);
			}
			if (!string.IsNullOrEmpty(this.prefab)) {
				_output.Write(13, this.prefab);
			}
			if (!string.IsNullOrEmpty(this.shopItemLink_id)) {
				_output.Write(16, this.shopItemLink_id);
			}
			if (this.missionsMenuCta) {
				_output.Write(17, this.missionsMenuCta);
			}
			if (this.autoShow) {
				_output.Write(18, this.autoShow);
			}
			if (this.iconPositionX != 0) {
				_output.Write(19, this.iconPositionX);
			}
			if (this.iconPositionY != 0) {
				_output.Write(20, this.iconPositionY);
			}
			if (this.iconScale != 1) {
				_output.Write(21, this.iconScale);
			}
			if (this.showNotification) {
				_output.Write(22, this.showNotification);
			}
			if (this.characterInIcon) {
				_output.Write(23, this.characterInIcon);
			}
			// Both checks are needed: null has no value to write, and 0 is treated as unset, so
			// neither one adds key 24.
			if (this.vehicleBodyDisplay_id != null && this.vehicleBodyDisplay_id.Value != 0u) {
				_output.Write(24, this.vehicleBodyDisplay_id.Value);
			}
		}
	}
}
