/*
 * Stores a declaring type name and a method name under keys 1 and 2. Write skips empty strings,
 * and ReadKey leaves a missing key at its empty initializer and skips unknown keys, so an
 * all-empty matcher round-trips as no data.
 */
using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config
{
	public class StackTraceFrameMatcher : ValvivexItem
	{
		
		[System.ComponentModel.DefaultValue("")]
		public string declaringType = string.Empty;
		
		[System.ComponentModel.DefaultValue("")]
		public string methodName = string.Empty;
		

	
		public StackTraceFrameMatcher()
		{
		}
	
		public StackTraceFrameMatcher(ValvivexRoot root) : base(root)
		{
		}
	
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch(_key) {
			case 1:
				declaringType = _input.ReadString();
				break;
			case 2:
				methodName = _input.ReadString();
				break;
			default:
				_input.Skip();
				break;
			}
		}
	
		public override void Write(ProtoOutput _output)
		{
			if (!string.IsNullOrEmpty(declaringType))
				_output.Write(1, declaringType);
			if (!string.IsNullOrEmpty(methodName))
				_output.Write(2, methodName);
		}
	}
}
