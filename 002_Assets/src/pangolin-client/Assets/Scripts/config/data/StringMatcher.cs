/*
 * Holds a list of required strings, read from and written to key 1; Write emits the array even
 * when it is empty.
 */
using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config
{
	public class StringMatcher : ValvivexItem
	{
		public string[] requiredStrings = new string[0];

		public StringMatcher()
		{
		}
	
		public StringMatcher(ValvivexRoot root) : base(root)
		{
		}
	
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch(_key) {
			case 1:
				requiredStrings = _input.ReadStrings();
				break;
			default:
				_input.Skip();
				break;
			}
		}
	
		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, requiredStrings);
		}
	}
}
