/*
 * Describes one purchasable SKU: store identifiers for Google Play and the App Store, a nominal
 * price in US cents, and flags for subscription, permanence and whether it is active. ReadKey and
 * Write carry these as keys 1 to 7.
 */
using pelvotro.pangolin.config;
using JsonFx.Json;
using System.ComponentModel;
using System.Linq;
using valvivex;

namespace pelvotro.pangolin.config {
   public class InAppPurchaseSkuTemplate : ValvivexItem {
      public string id = string.Empty;
      public string googlePlaySku = string.Empty;
      public string appStoreSku = string.Empty;
      /// <summary>
      /// Whole cents, for example 499 for a price of 4.99 USD.
      /// </summary>
      public int nominalUsdCentsValue;
      [DefaultValue(false)]
      public bool isSubscription;
      [DefaultValue(false)]
      public bool isPermanent;
      /// <summary>
      /// Starts true, so a SKU is active unless key 7 is read as false.
      /// </summary>
      [DefaultValue(true)]
      public bool active = true;
      public InAppPurchaseSkuTemplate() {}
      public InAppPurchaseSkuTemplate(ValvivexRoot root) : base(root) {}
#region Read
      protected override void ReadKey(int _key, ProtoInput _input) {
         switch(_key) {
            case 1:
            id = _input.ReadString();
            break;
            case 2:
            googlePlaySku = _input.ReadString();
            break;
            case 3:
            appStoreSku = _input.ReadString();
            break;
            case 4:
            nominalUsdCentsValue = _input.ReadInt();
            break;
            case 5:
            isSubscription = _input.ReadBool();
            break;
            case 6:
            isPermanent = _input.ReadBool();
            break;
            case 7:
            active = _input.ReadBool();
            break;
            default:
            _input.Skip();
            break;
         }
      }
#endregion
#region Write
      /// <summary>
      /// The four identity and price fields are always written. Each bool is written only when it
      /// differs from its default, so active appears in the output only as false.
      /// </summary>
      public override void Write(ProtoOutput _output) {
         _output.Write(1, id);
         _output.Write(2, googlePlaySku);
         _output.Write(3, appStoreSku);
         _output.Write(4, nominalUsdCentsValue);
         if(isSubscription) {
            _output.Write(5, isSubscription);
         }
         if(isPermanent) {
            _output.Write(6, isPermanent);
         }
         if(!active) {
            _output.Write(7, active);
         }
      }
#endregion
   }
}
