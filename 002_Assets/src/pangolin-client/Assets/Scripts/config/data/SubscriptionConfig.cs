/*
 * Configures a subscription: its id, the chest granted each period, the redeem period length and
 * per-period limit, a translated name and a player buff. Chest and buff ids resolve through the
 * game config and the name through the language config, each cached lazily in a private field.
 * ReadKey and Write share keys 1 to 6.
 */
using valvivex;
using JsonFx.Json;
using pelvotro.sharedlang;

namespace pelvotro.pangolin.config {
	public class SubscriptionConfig : ValvivexItem {
	
		public string id = string.Empty;
	
		[System.ComponentModel.DefaultValue("")]
		public string periodChest_id = string.Empty;
		private ChestTemplate _periodChest;
	
		/// <summary>
		/// Stays at 86400 unless key 3 is present; Write always emits it with WriteZ, paired with
		/// ReadIntZ on read.
		/// </summary>
		public int redeemPeriod = 86400;
	
		public int periodRedeemLimit = 1;
	
		[System.ComponentModel.DefaultValue("")]
		public string name_id = string.Empty;
		private Translation _name;
	
		[System.ComponentModel.DefaultValue("")]
		public string playerBuff_id = string.Empty;
		private PlayerBuffTemplate _playerBuff;
	

		/// <summary>
		/// Looks up the chest only when _IsPropertyDirty reports the cache as stale against
		/// periodChest_id; assigning null empties the id.
		/// </summary>
		[JsonIgnore]
		public ChestTemplate periodChest { get {
			if (_IsPropertyDirty (_periodChest, periodChest_id))
				_periodChest = GetDb<GameConfig>().GetChestDatabaseById(periodChest_id);
			return _periodChest;
		} set {
			periodChest_id = value != null ? value.id : string.Empty;
			_periodChest = value; } }
		[JsonIgnore]
		public Translation name { get {
			if (_IsPropertyDirty (_name, name_id))
				_name = GetDb<LangConfig>().GetTranslationById(name_id);
			return _name;
		} set {
			name_id = value != null ? value.id : string.Empty;
			_name = value; } }
		[JsonIgnore]
		public PlayerBuffTemplate playerBuff { get {
			if (_IsPropertyDirty (_playerBuff, playerBuff_id))
				_playerBuff = GetDb<GameConfig>().GetPlayerBuffTemplateById(playerBuff_id);
			return _playerBuff;
		} set {
			playerBuff_id = value != null ? value.Id : string.Empty;
			_playerBuff = value; } }
	
		public SubscriptionConfig() {
		}
	
		public SubscriptionConfig(ValvivexRoot root) : base(root) {
		}
	
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch(_key) {
			case 1:
				id = _input.ReadString ();
				break;
			case 2:
				periodChest_id = _input.ReadString ();
				break;
			case 3:
				redeemPeriod = _input.ReadIntZ ();
				break;
			case 4:
				periodRedeemLimit = _input.ReadIntZ ();
				break;
			case 5:
				name_id = _input.ReadString ();
				break;
			case 6:
				playerBuff_id = _input.ReadString ();
				break;
			default:
				_input.Skip ();
				break;
			}
		}
	
		/// <summary>
		/// id, redeemPeriod and periodRedeemLimit are always written, even at their initial values;
		/// the three reference ids are dropped when empty.
		/// </summary>
		public override void Write(ProtoOutput _output) {
			_output.Write (1, id);
			if (!string.IsNullOrEmpty(periodChest_id))
				_output.Write (2, periodChest_id);
			_output.WriteZ (3, redeemPeriod);
			_output.WriteZ (4, periodRedeemLimit);
			if (!string.IsNullOrEmpty(name_id))
				_output.Write (5, name_id);
			if (!string.IsNullOrEmpty(playerBuff_id))
				_output.Write (6, playerBuff_id);
		}
	}
}
