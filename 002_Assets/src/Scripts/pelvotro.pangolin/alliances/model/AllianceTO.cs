/*
 * Reads and writes an alliance as fields 1 to 4: id, type as an int, data and member count; only
 * data is left out, and only when null.
 */
using valvivex;

namespace pelvotro.alliances.model
{
	// An alliance as the server sends it (and as the client caches it).
	public class AllianceTO : ProtoItem
	{
		public string id = string.Empty;
		public AllianceType type;
		public AllianceDataTO data;
		public int memberCount;

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: id = _input.ReadString(); break;
				// An int outside AllianceType is cast through unchanged rather than rejected.
				case 2: type = (AllianceType)_input.ReadInt(); break;
				case 3: data = (AllianceDataTO)_input.ReadObject(typeof(AllianceDataTO)); break;
				case 4: memberCount = _input.ReadInt(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, id);
			_output.Write(2, (int)type);
			if (data != null)
			{
				_output.Write(3, data);
			}
			_output.Write(4, memberCount);
		}
	}
}
