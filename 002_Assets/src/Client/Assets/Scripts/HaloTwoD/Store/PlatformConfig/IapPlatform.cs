/*
 * Supplies the Google Play store id, store type, public key and per-product SKU for in-app
 * purchases.
 */
using pelvotro.pangolin.model;
using OnePF;

public class IapPlatform : IIapPlatform
{
	public string GetPlatformSku(pelvotro.pangolin.config.InAppPurchaseSkuTemplate sku)
	{
		return sku.googlePlaySku;
	}

	public string GetStoreId()
	{
		return OpenIAB_Android.STORE_GOOGLE;
	}

	public string GetStorePublicKey()
	{
		return
			"YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	}

	public StoreType GetStoreType()
	{
		return StoreType.GooglePlay;
	}
}
