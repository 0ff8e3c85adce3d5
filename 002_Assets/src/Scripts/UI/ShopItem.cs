using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A shop item as the shop screens show it: its name, image and cost (or, sold for money, its store price), and a button
/// that buys it from the shop.
/// </summary>
public class ShopItem : MonoBehaviour
{
	public Text NameLabel;
	public Text DescriptionLabel;
	public Image ItemImage;
	public ResourceSymbol CostSymbol;
	public Text PriceLabel;
	public ButtonSymbol BuyButton;

	private PlayerShop shop;
	private string source;

	public ShopItemTemplate ShopItemTemplate { get; private set; }

	public void Setup(ShopItemTemplate template, PlayerShop shop, string source)
	{
		ShopItemTemplate = template;
		this.shop = shop;
		this.source = source;

		if (template == null)
			return;

		if (NameLabel)
			NameLabel.text = Lang.Tran(template.Name_id);
		if (DescriptionLabel)
			DescriptionLabel.text = Lang.Tran(template.Description_id);
		if (ItemImage && !string.IsNullOrEmpty(template.Image))
			ResourceCache.LoadSpriteIntoImage(template.Image, ItemImage);

		bool hasCost = template.Cost != null && template.Cost.amount > 0;
		GameObjectUtils.SetActiveIfExists(CostSymbol, hasCost);
		if (CostSymbol && hasCost)
			CostSymbol.Set(template.Cost.type, template.Cost.amount);

		var iapChest = shop != null ? shop.GetIapChestTemplate(template) : null;
		var sku = iapChest != null ? iapChest.sku : null;
		GameObjectUtils.SetActiveIfExists(PriceLabel, sku != null);
		if (PriceLabel && sku != null)
			PriceLabel.text = sku.GetPriceStr();

		if (BuyButton)
			BuyButton.SetOnClick(Buy);
	}

	private void Buy()
	{
		if (shop != null && ShopItemTemplate != null)
			shop.BuyShopItem(ShopItemTemplate, OpTypes.Real, source, false);
	}
}
