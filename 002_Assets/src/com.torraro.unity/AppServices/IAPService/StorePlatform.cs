/*
 * Declares the store type, store id, SKU mapping and public key that an in-app purchase platform
 * supplies.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

internal interface IIapPlatform
{
    StoreType GetStoreType();
    string GetStoreId();
    string GetPlatformSku(InAppPurchaseSkuTemplate sku);
    string GetStorePublicKey();
}
