/*
 * Request naming a store type, a chest id and an optional shop item id. storeType travels as a
 * uint under key 1, and the chest id is always written under key 2.
 */
namespace pelvotro.pangolin.commands{
using System.ComponentModel;
using pangolin_model = pelvotro.pangolin.model;

public class StartPurchaseReq : valvivex.ProtoItem
{
	public pangolin_model.StoreType storeType;
	public string inAppPurchaseChestId = string.Empty;
	[DefaultValue("")]
	public string shopItemId = string.Empty;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: storeType = (pangolin_model.StoreType)_input.ReadUint(); break;
			case 2: inAppPurchaseChestId = _input.ReadString(); break;
			case 3: shopItemId = _input.ReadString(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, (uint)storeType);
		_output.Write(2, inAppPurchaseChestId);
		// An empty shopItemId is not written; the reader then keeps its empty-string default, so
		// empty and absent look the same.
		if (!string.IsNullOrEmpty(shopItemId)) 		_output.Write(3, shopItemId);
	}
}
}
