/*
 * Describes one upgrade step of a holiday's vehicle, read and written by key with default-valued
 * fields left out. Its name and help text are stored as translation ids and resolved from
 * LangConfig when the properties are read, with each lookup cached. IsFree tells from the cost
 * whether the step must be paid for.
 */
using System.ComponentModel;
using JsonFx.Json;
using pelvotro.sharedlang;
using valvivex;

namespace pelvotro.pangolin.config
{
	/// <summary>An upgrade of a holiday's vehicle: its type, level and stars, and what it costs (none: it comes free).</summary>
	public class HolidayVehicleUpgrade : ValvivexItem
	{
		[DefaultValue(UpgradeType.None)]
		public UpgradeType upgradeType = UpgradeType.None;
		[DefaultValue(0)]
		public int level;
		[DefaultValue(0)]
		public int stars;
		[DefaultValue(null)]
		public Resource cost;
		[DefaultValue("")]
		public string name_id = string.Empty;
		[DefaultValue("")]
		public string help_id = string.Empty;
		[DefaultValue("")]
		public string icon = string.Empty;

		private Translation _name;
		[JsonIgnore]
		public Translation name
		{
			get
			{
				if (_IsPropertyDirty(_name, name_id))
				{
					_name = GetDb<LangConfig>().GetTranslationById(name_id);
				}
				return _name;
			}
		}

		private Translation _help;
		[JsonIgnore]
		public Translation help
		{
			get
			{
				if (_IsPropertyDirty(_help, help_id))
				{
					_help = GetDb<LangConfig>().GetTranslationById(help_id);
				}
				return _help;
			}
		}

		public HolidayVehicleUpgrade()
		{}

		public HolidayVehicleUpgrade(ValvivexRoot root) : base(root)
		{}

		public bool IsFree()
		{
			// The step is free when there is no cost at all or the cost's amount is zero or less:
			// a cost of 5 is paid, while a cost of 0 or -3 is free.
			return cost == null || cost.amount <= 0;
		}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch(_key)
			{
				// upgradeType travels as a uint; None is left out on writing and is also the
				// field's starting value, so a missing key 1 reads as None.
				case 1: upgradeType = (UpgradeType)_input.ReadUint(); break;
				case 2: level = _input.ReadInt(); break;
				case 3: stars = _input.ReadInt(); break;
				case 4: cost = (Resource)_input.ReadObject(typeof(Resource)); break;
				case 5: name_id = _input.ReadString(); break;
				case 6: help_id = _input.ReadString(); break;
				case 7: icon = _input.ReadString(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			if (upgradeType != UpgradeType.None) _output.Write(1, (uint)upgradeType);
			if (level != 0) _output.Write(2, level);
			if (stars != 0) _output.Write(3, stars);
			if (cost != null) _output.Write(4, cost, true);
			if (!string.IsNullOrEmpty(name_id)) _output.Write(5, name_id);
			if (!string.IsNullOrEmpty(help_id)) _output.Write(6, help_id);
			if (!string.IsNullOrEmpty(icon)) _output.Write(7, icon);
		}
	}
}
