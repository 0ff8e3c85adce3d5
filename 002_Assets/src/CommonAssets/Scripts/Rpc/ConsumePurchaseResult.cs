/*
 * Carries one purchase's outcome on the wire. skuId and result are always written. retry and the
 * three id strings are written only when true or non-empty, so a reader sees their defaults, false
 * and empty, when the keys are absent.
 */
namespace pelvotro.pangolin.commands{
using System.ComponentModel;

/// <summary>The server's verdict on one purchase: accepted (with the chest it buys and the store's order id), rejected (maybe to retry) or already consumed.</summary>
public class ConsumePurchaseResult : valvivex.ProtoItem
{
	public string skuId = string.Empty;
	public PurchaseResult result;
	[DefaultValue(false)]
	public bool retry = false;
	[DefaultValue("")]
	public string inAppPurchaseChestId = string.Empty;
	[DefaultValue("")]
	public string shopItemId = string.Empty;
	[DefaultValue("")]
	public string transactionId = string.Empty;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: skuId = _input.ReadString(); break;
			case 2: result = (PurchaseResult)_input.ReadUint(); break;
			case 3: retry = _input.ReadBool(); break;
			case 4: inAppPurchaseChestId = _input.ReadString(); break;
			case 5: shopItemId = _input.ReadString(); break;
			case 6: transactionId = _input.ReadString(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, skuId);
		_output.Write(2, (uint)result);
		// A false retry is never written; its DefaultValue(false) matches the field's starting
		// value, so a missing key reads back the same.
		if (retry) 		_output.Write(3, retry);
		if (!string.IsNullOrEmpty(inAppPurchaseChestId)) 		_output.Write(4, inAppPurchaseChestId);
		if (!string.IsNullOrEmpty(shopItemId)) 		_output.Write(5, shopItemId);
		if (!string.IsNullOrEmpty(transactionId)) 		_output.Write(6, transactionId);
	}
}
}
