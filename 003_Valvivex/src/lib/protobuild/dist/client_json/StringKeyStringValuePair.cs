/*
 * A two-string message: field 1 is key and field 2 is value, each written only when non-empty and
 * each left as "" when absent on read.
 */
using System;

using System.ComponentModel;

namespace valvivex {
public class StringKeyStringValuePair: ValvivexItem {
	public string key = "";

	[DefaultValue("")]
	public string value = "";

	public StringKeyStringValuePair() : base () { }
	public StringKeyStringValuePair(ValvivexRoot root) : base ( root ) { }
	protected override void ReadKey( int _key, ProtoInput _input ) {
        switch(_key) {
            case 1: //key
			key = _input.ReadString();
			break;
            case 2: //value
			value = _input.ReadString();
			break;

            default:
                // Unknown fields are skipped, so messages that carry extra fields still parse.
                _input.Skip();
                break;
        }
	}
	public override void Write(ProtoOutput _output) {
		if(!String.IsNullOrEmpty(key)) _output.Write(1u, key);
		if(!String.IsNullOrEmpty(value)) _output.Write(2u, value);
	}
}
}
