/*
 * Carries the claim outcome as a uint at key 1; a response without it leaves result at 0, which is
 * Unknown.
 */
namespace pelvotro.pangolin.commands{

/// <summary>How the holiday reward claim went.</summary>
public class ClaimHolidayRewardResp : valvivex.ProtoItem
{
	public ClaimHolidayRewardResult result;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			// The cast does no range check, so an unlisted number stays an unnamed enum value.
			case 1: result = (ClaimHolidayRewardResult)_input.ReadUint(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, (uint)result);
	}
}
}
