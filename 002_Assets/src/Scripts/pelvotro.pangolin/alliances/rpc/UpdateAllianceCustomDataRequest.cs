/*
 * Request to replace an alliance's custom data: the alliance id in field 1, and custom data in
 * field 2, read through PolymorphicAllianceTO and omitted when null.
 */
using pelvotro.alliances.model;
using valvivex;

namespace pelvotro.alliances.rpc
{
	public class UpdateAllianceCustomDataRequest : ProtoItem
	{
		public string allianceId = string.Empty;
		public CustomAllianceDataTO customData;

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: allianceId = _input.ReadString(); break;
				case 2: customData = CustomAllianceDataTO.ReadAndCreate(_input); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, allianceId);
			if (customData != null) _output.Write(2, customData);
		}
	}
}
