/*
 * Carries one store receipt to the server as five fields that are always written: the store type
 * as a uint and the rest as strings. Reading maps keys 1 to 5 back and skips any other key.
 */
namespace pelvotro.pangolin.commands{
using pangolin_model = pelvotro.pangolin.model;

/// <summary>Hands the server a store receipt to check and consume, with the price the store showed.</summary>
public class ConsumePurchaseReq : valvivex.ProtoItem
{
	public pangolin_model.StoreType storeType;
	public string currencyCode = string.Empty;
	public string localPrice = string.Empty;
	public string storeLocale = string.Empty;
	public string receiptJson = string.Empty;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			// The store type travels as its number, so a value with no matching StoreType member
			// still casts without error.
			case 1: storeType = (pangolin_model.StoreType)_input.ReadUint(); break;
			case 2: currencyCode = _input.ReadString(); break;
			case 3: localPrice = _input.ReadString(); break;
			case 4: storeLocale = _input.ReadString(); break;
			case 5: receiptJson = _input.ReadString(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, (uint)storeType);
		_output.Write(2, currencyCode);
		_output.Write(3, localPrice);
		_output.Write(4, storeLocale);
		_output.Write(5, receiptJson);
	}
}
}
