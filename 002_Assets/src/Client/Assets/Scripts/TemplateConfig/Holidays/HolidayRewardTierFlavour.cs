using System.ComponentModel;
using valvivex;

namespace pelvotro.pangolin.config
{
	/// <summary>How a reward tier looks in a holiday's flavour: its tint, as a hex colour without the '#'.</summary>
	public class HolidayRewardTierFlavour : ValvivexItem
	{
		[DefaultValue("")]
		public string colour = string.Empty;

		public HolidayRewardTierFlavour()
		{}

		public HolidayRewardTierFlavour(ValvivexRoot root) : base(root)
		{}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch(_key)
			{
				case 1: colour = _input.ReadString(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			if (!string.IsNullOrEmpty(colour)) _output.Write(1, colour);
		}
	}
}
