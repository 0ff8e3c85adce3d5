/*
 * Reads and writes an alliance's name, description and language as fields 1 to 3 and its custom
 * data as field 4; field numbers it doesn't know are skipped on read.
 */
using valvivex;

namespace pelvotro.alliances.model
{
	// What an alliance says about itself: name, description, language, and the game's own part (PangolinAllianceDataTO).
	public class AllianceDataTO : ProtoItem
	{
		public string name = string.Empty;
		public string description = string.Empty;
		public string lang = string.Empty;
		public CustomAllianceDataTO customData;

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: name = _input.ReadString(); break;
				case 2: description = _input.ReadString(); break;
				case 3: lang = _input.ReadString(); break;
				// Field 4 is read through PolymorphicAllianceTO, so the instance may be a subclass
				// chosen by its polymorphic id.
				case 4: customData = CustomAllianceDataTO.ReadAndCreate(_input); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, name);
			_output.Write(2, description);
			_output.Write(3, lang);
			// The three strings are always written, empty by default, but customData is left out
			// while null.
			if (customData != null)
			{
				_output.Write(4, customData);
			}
		}
	}
}
