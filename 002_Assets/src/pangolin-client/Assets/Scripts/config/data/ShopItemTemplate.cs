using valvivex;
using JsonFx.Json;
using pelvotro.sharedlang;

namespace pelvotro.pangolin.config {
	/// <summary>
	/// Shop entry read from and written to the keyed proto stream. Write leaves out any field that
	/// still equals its initializer, and ReadKey assigns only the keys that are present, so a
	/// left-out key reads back as that initializer. To change a default, change the initializer,
	/// the DefaultValue attribute and the Write check together.
	/// </summary>
	public class ShopItemTemplate : ValvivexItem {
	
		/// <summary>
		/// Always written under key 1, even when empty.
		/// </summary>
		public string Id = string.Empty;
	
		[System.ComponentModel.DefaultValue("")]
		public string Name_id = string.Empty;
		private Translation _Name;
	
		[System.ComponentModel.DefaultValue("")]
		public string Description_id = string.Empty;
		private Translation _Description;
	
		[System.ComponentModel.DefaultValue("")]
		public string Image = string.Empty;
	
		/// <summary>
		/// Leave this on null for resources
		/// <para>Cost to purchase item</para>
		/// </summary>
		[System.ComponentModel.DefaultValue(null)]
		public Resource Cost;
	
		/// <summary>
		/// Keys 6, 12 and 13 use ReadIntZ on read and WriteZ on write. Both ends must keep that
		/// pairing, because they have to agree on the encoding.
		/// </summary>
		[System.ComponentModel.DefaultValue(1)]
		public int Quantity = 1;
	
		/// <summary>
		/// Referenced to refresh in-game inventory if quantity changes
		/// <para>Only used for Resources</para>
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string Chest_id = string.Empty;
		private ChestTemplate _Chest;
	
		/// <summary>
		/// Referenced to refresh in-game inventory if quantity changes
		/// <para>Only used for IAPs</para>
		/// </summary>
		public string[] IapChest_id = new string[0];
		private InAppPurchaseChestTemplate[] _IapChest;
	
		[System.ComponentModel.DefaultValue("")]
		public string Prefab = string.Empty;
	
		[System.ComponentModel.DefaultValue(1)]
		public int NumPerRow = 1;
	
		[System.ComponentModel.DefaultValue(1)]
		public int Order = 1;
	
		/// <summary>
		/// If set to 0 (default), a gacha box should not be added to the client's specific gacha bundle instance.
		/// </summary>
		[System.ComponentModel.DefaultValue(0)]
		public int MinBoxGacha = 0;
	
		/// <summary>
		/// If set to 0 (default), a gacha box should not be added to the client's specific gacha bundle instance.
		/// </summary>
		[System.ComponentModel.DefaultValue(0)]
		public int MaxBoxGacha = 0;
	
		[System.ComponentModel.DefaultValue(true)]
		public bool ShowConfirmation = true;
	
		[System.ComponentModel.DefaultValue(8640000)]
		public int Duration = 8640000;
	
		[System.ComponentModel.DefaultValue(1)]
		public int Weighting = 1;
	
		[System.ComponentModel.DefaultValue(false)]
		public bool IsSpecialOffer = false;
	
		[System.ComponentModel.DefaultValue(false)]
		public bool IsAppleMusicUpsell = false;
	
		[System.ComponentModel.DefaultValue("")]
		public string MoreInfoText_id = string.Empty;
		private Translation _MoreInfoText;
	
		/// <summary>
		/// Indicates whether this shop item is to be displayed within the Drone Shop menu.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool IsDroneMenuItem = false;
	
		/// <summary>
		/// Indicates whether this shop item is an Insufficient Funds Upsell.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool IsInsufficientFundsUpsell = false;
	
		/// <summary>
		/// Indicates whether this shop item is a Promoted IAP.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool IsPromotedIAP = false;
	
		/// <summary>
		/// Written only when not null. An item read without key 32 keeps this empty array.
		/// </summary>
		public Requirement[] UnlockedRequirement = new Requirement[0];
	
		/// <summary>
		/// Optional.
		/// <para>Short-circuits appearance in the shop, but still forces purchasable</para>
		/// </summary>
		public string[] VisibleRequirement_id = new string[0];
		private Requirement[] _VisibleRequirement;
	
		/// <summary>
		/// Provides the Id of the shop bundle from which this shop bundle item was cloned.
		/// <para>Used in conjunction with the WatchRewardVerifier condition Ids must be different, but content the same.</para>
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string ClonedFromBundleId = string.Empty;
	
		/// <summary>
		/// Provides the Ids of the shop bundles which this shop bundle item has been cloned into.
		/// <para>Used in conjunction with the WatchRewardVerifier condition Ids must be different, but content the same.</para>
		/// </summary>
		public string[] ClonedByBundleIds = new string[0];
	
		[System.ComponentModel.DefaultValue(false)]
		public bool ExcludedFromShop = false;
	
		[System.ComponentModel.DefaultValue(true)]
		public bool showResources = true;
	
		/// <summary>
		/// Write treats both null and 0 as absent, so an id of 0 reads back as null.
		/// </summary>
		[System.ComponentModel.DefaultValue(0)]
		public uint? vehicleBodyDisplay_id = null;
		private VehicleBodyConfig _vehicleBodyDisplay;
	

		/// <summary>
		/// In the lookup properties below, only the _id string is serialised. The private field
		/// just caches the resolved object, and assigning null stores an empty id.
		/// </summary>
		[JsonIgnore]
		public Translation Name { get {
			if (_IsPropertyDirty (_Name, Name_id))
				_Name = GetDb<LangConfig>().GetTranslationById(Name_id);
			return _Name;
		} set {
			Name_id = value != null ? value.id : string.Empty;
			_Name = value; } }
		[JsonIgnore]
		public Translation Description { get {
			if (_IsPropertyDirty (_Description, Description_id))
				_Description = GetDb<LangConfig>().GetTranslationById(Description_id);
			return _Description;
		} set {
			Description_id = value != null ? value.id : string.Empty;
			_Description = value; } }
		[JsonIgnore]
		public ChestTemplate Chest { get {
			if (_IsPropertyDirty (_Chest, Chest_id))
				_Chest = GetDb<GameConfig>().GetChestDatabaseById(Chest_id);
			return _Chest;
		} set {
			Chest_id = value != null ? value.id : string.Empty;
			_Chest = value; } }
		/// <summary>
		/// List lookups resolve only while the cache is null. Reassigning IapChest_id after the
		/// first read does not change what IapChest returns; only the setter updates both.
		/// </summary>
		[JsonIgnore]
		public InAppPurchaseChestTemplate[] IapChest { get {
			if (_IapChest == null)
				_IapChest = GetDb<GameConfig>().GetInAppPurchaseChestDatabaseList(IapChest_id);
			return _IapChest;
		} set {
			IapChest_id = _GetListIds(value, (InAppPurchaseChestTemplate o) => o.id);
			_IapChest = value; } }
		[JsonIgnore]
		public Translation MoreInfoText { get {
			if (_IsPropertyDirty (_MoreInfoText, MoreInfoText_id))
				_MoreInfoText = GetDb<LangConfig>().GetTranslationById(MoreInfoText_id);
			return _MoreInfoText;
		} set {
			MoreInfoText_id = value != null ? value.id : string.Empty;
			_MoreInfoText = value; } }
		/// <summary>
		/// Resolved once, while the cache is null. Later edits to VisibleRequirement_id are not
		/// picked up by this getter.
		/// </summary>
		[JsonIgnore]
		public Requirement[] VisibleRequirement { get {
			if (_VisibleRequirement == null)
				_VisibleRequirement = GetDb<GameConfig>().GetRequirementDatabaseList(VisibleRequirement_id);
			return _VisibleRequirement;
		} set {
			VisibleRequirement_id = _GetListIds(value, (Requirement o) => o.id);
			_VisibleRequirement = value; } }
		[JsonIgnore]
		public VehicleBodyConfig vehicleBodyDisplay { get {
			if (_IsPropertyDirty (_vehicleBodyDisplay, vehicleBodyDisplay_id))
				_vehicleBodyDisplay = vehicleBodyDisplay_id.HasValue ? GetDb<GameConfig>().GetVehicleBodyConfigById(vehicleBodyDisplay_id.Value) : null;
			return _vehicleBodyDisplay;
		} set {
			vehicleBodyDisplay_id = value != null ? value.id as uint? : null;
			_vehicleBodyDisplay = value; } }
	
		public ShopItemTemplate() {
		}
	
		public ShopItemTemplate(ValvivexRoot root) : base(root) {
		}
	
		/// <summary>
		/// Unknown keys fall through to Skip, so a stream carrying keys this class does not read
		/// still loads. A key that appears twice keeps its last value.
		/// </summary>
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch(_key) {
			case 1:
				Id = _input.ReadString ();
				break;
			case 2:
				Name_id = _input.ReadString ();
				break;
			case 3:
				Description_id = _input.ReadString ();
				break;
			case 4:
				Image = _input.ReadString ();
				break;
			case 5:
				Cost = (Resource)_input.ReadObject (typeof(Resource));
				break;
			case 6:
				Quantity = _input.ReadIntZ ();
				break;
			case 7:
				Chest_id = _input.ReadString ();
				break;
			case 10:
				IapChest_id = _input.ReadStrings ();
				break;
			case 11:
				Prefab = _input.ReadString ();
				break;
			case 12:
				NumPerRow = _input.ReadIntZ ();
				break;
			case 13:
				Order = _input.ReadIntZ ();
				break;
			case 20:
				MinBoxGacha = _input.ReadInt ();
				break;
			case 21:
				MaxBoxGacha = _input.ReadInt ();
				break;
			case 22:
				ShowConfirmation = _input.ReadBool ();
				break;
			case 23:
				Duration = _input.ReadInt ();
				break;
			case 24:
				Weighting = _input.ReadInt ();
				break;
			case 25:
				IsSpecialOffer = _input.ReadBool ();
				break;
			case 27:
				IsAppleMusicUpsell = _input.ReadBool ();
				break;
			case 28:
				MoreInfoText_id = _input.ReadString ();
				break;
			case 29:
				IsDroneMenuItem = _input.ReadBool ();
				break;
			case 30:
				IsInsufficientFundsUpsell = _input.ReadBool ();
				break;
			case 31:
				IsPromotedIAP = _input.ReadBool ();
				break;
			case 32:
				UnlockedRequirement = (Requirement[])_input.ReadObjects (typeof(Requirement), Requirement.ReadAndCreate);
				break;
			case 33:
				VisibleRequirement_id = _input.ReadStrings ();
				break;
			case 34:
				ClonedFromBundleId = _input.ReadString ();
				break;
			case 35:
				ClonedByBundleIds = _input.ReadStrings ();
				break;
			case 36:
				ExcludedFromShop = _input.ReadBool ();
				break;
			case 37:
				showResources = _input.ReadBool ();
				break;
			case 38:
				vehicleBodyDisplay_id = (uint?)_input.ReadUint();
				break;
			default:
				_input.Skip ();
				break;
			}
		}
	
		/// <summary>
		/// The key numbers are the wire contract. Each must match its case in ReadKey, and
		/// renumbering or reusing one changes how already stored data is read.
		/// </summary>
		public override void Write(ProtoOutput _output) {
			_output.Write (1, Id);
			if (!string.IsNullOrEmpty(Name_id))
				_output.Write (2, Name_id);
			if (!string.IsNullOrEmpty(Description_id))
				_output.Write (3, Description_id);
			if (!string.IsNullOrEmpty(Image))
				_output.Write (4, Image);
			if (Cost != null)
				_output.Write (5, Cost, true);
			if (Quantity != 1)
				_output.WriteZ (6, Quantity);
			if (!string.IsNullOrEmpty(Chest_id))
				_output.Write (7, Chest_id);
			// The three string arrays (keys 10, 33 and 35) are always written, whether empty or
			// not.
			_output.Write (10, IapChest_id);
			if (!string.IsNullOrEmpty(Prefab))
				_output.Write (11, Prefab);
			if (NumPerRow != 1)
				_output.WriteZ (12, NumPerRow);
			if (Order != 1)
				_output.WriteZ (13, Order);
			if (MinBoxGacha != 0)
				_output.Write (20, MinBoxGacha);
			if (MaxBoxGacha != 0)
				_output.Write (21, MaxBoxGacha);
			// Written only when false, the non-default value.
			if (!ShowConfirmation)
				_output.Write (22, ShowConfirmation);
			// Written only when it differs from the initializer 8640000, so both must stay in
			// step.
			if (Duration != 8640000)
				_output.Write (23, Duration);
			if (Weighting != 1)
				_output.Write (24, Weighting);
			if (IsSpecialOffer)
				_output.Write (25, IsSpecialOffer);
			if (IsAppleMusicUpsell)
				_output.Write (27, IsAppleMusicUpsell);
			if (!string.IsNullOrEmpty(MoreInfoText_id))
				_output.Write (28, MoreInfoText_id);
			if (IsDroneMenuItem)
				_output.Write (29, IsDroneMenuItem);
			if (IsInsufficientFundsUpsell)
				_output.Write (30, IsInsufficientFundsUpsell);
			if (IsPromotedIAP)
				_output.Write (31, IsPromotedIAP);
			if (UnlockedRequirement != null)
				_output.Write (32, (ProtoItem[])UnlockedRequirement);
			_output.Write (33, VisibleRequirement_id);
			if (!string.IsNullOrEmpty(ClonedFromBundleId))
				_output.Write (34, ClonedFromBundleId);
			_output.Write (35, ClonedByBundleIds);
			if (ExcludedFromShop)
				_output.Write (36, ExcludedFromShop);
			if (!showResources)
				_output.Write (37, showResources);
			if (vehicleBodyDisplay_id != null && vehicleBodyDisplay_id.Value != 0u)
				_output.Write (38, vehicleBodyDisplay_id.Value);
		}
	}
}
