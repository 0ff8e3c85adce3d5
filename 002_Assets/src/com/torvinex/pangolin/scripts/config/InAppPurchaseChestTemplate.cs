/*
 * Links an in-app purchase SKU to a chest by id, and names a stat to raise when the purchase
 * succeeds. The sku and chest properties resolve their ids through GetDb<GameConfig>() and cache
 * the result. Their setters store the id back, and ReadKey and Write carry the ids and the stat as
 * keys 1 to 4.
 */
using pelvotro.pangolin.config;
using JsonFx.Json;
using System.ComponentModel;
using System.Linq;
using valvivex;

namespace pelvotro.pangolin.config {
   public class InAppPurchaseChestTemplate : ValvivexItem {
      public string id = string.Empty;
      [DefaultValue("")]
      public string sku_id = string.Empty;
      [DefaultValue("")]
      public string chest_id = string.Empty;
      [DefaultValue(StatType.None)]
      public StatType increaseStatOnSuccess = StatType.None;
      public InAppPurchaseChestTemplate() {}
      public InAppPurchaseChestTemplate(ValvivexRoot root) : base(root) {}
      private InAppPurchaseSkuTemplate _sku;
      [JsonIgnore]
      public InAppPurchaseSkuTemplate sku { get {
         // Looks the SKU up by sku_id again only when _IsPropertyDirty flags the cache against
         // that id. Otherwise it returns the cached object.
         if(_IsPropertyDirty(_sku, sku_id)) {
            _sku = GetDb<GameConfig>().GetInAppPurchaseSkuDatabaseById(sku_id);
         }
         return _sku;
      }
      set {
         // A null value stores an empty id, which Write still emits under key 2.
         sku_id = value == null ? string.Empty : value.id;
         _sku = value;
      }
      }
      private ChestTemplate _chest;
      [JsonIgnore]
      public ChestTemplate chest { get {
         // Same pattern for the chest, through GetChestDatabaseById.
         if(_IsPropertyDirty(_chest, chest_id)) {
            _chest = GetDb<GameConfig>().GetChestDatabaseById(chest_id);
         }
         return _chest;
      }
      set {
         chest_id = value == null ? string.Empty : value.id;
         _chest = value;
      }
      }
#region Read
      protected override void ReadKey(int _key, ProtoInput _input) {
         switch(_key) {
            case 1:
            id = _input.ReadString();
            break;
            case 2:
            sku_id = _input.ReadString();
            break;
            case 3:
            chest_id = _input.ReadString();
            break;
            case 4:
            // The enum is read as an unsigned integer and cast. A number with no named StatType
            // member is still kept.
            increaseStatOnSuccess = (StatType)_input.ReadUint();
            break;
            default:
            _input.Skip();
            break;
         }
      }
#endregion
#region Write
      public override void Write(ProtoOutput _output) {
         _output.Write(1, id);
         // sku_id and chest_id are written even when empty. increaseStatOnSuccess is left out when
         // it is None, and ReadKey then keeps None from the initializer.
         _output.Write(2, sku_id);
         _output.Write(3, chest_id);
         if(increaseStatOnSuccess != StatType.None) {
            _output.Write(4, (uint)increaseStatOnSuccess);
         }
      }
#endregion
   }
}
