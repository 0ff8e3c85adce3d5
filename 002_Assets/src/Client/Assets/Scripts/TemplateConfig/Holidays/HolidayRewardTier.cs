/*
 * Describes a reward tier: a rank range, its rewards and an optional chest, read and written by
 * key with 0, null and empty fields left out, and the chest resolved from GameConfig by chest_id.
 */
using System.ComponentModel;
using JsonFx.Json;
using valvivex;

namespace pelvotro.pangolin.config
{
	/// <summary>The rewards (and chest) for finishing a holiday's leaderboard between two ranks, counted from 1.</summary>
	public class HolidayRewardTier : ValvivexItem
	{
		[DefaultValue(0)]
		public int rankTop;
		[DefaultValue(0)]
		public int rankBottom;
		public RewardTemplate[] rewards = new RewardTemplate[0];
		[DefaultValue("")]
		public string chest_id = string.Empty;

		private ChestTemplate _chest;
		[JsonIgnore]
		public ChestTemplate chest
		{
			get
			{
				if (_IsPropertyDirty(_chest, chest_id))
				{
					_chest = GetDb<GameConfig>().GetChestDatabaseById(chest_id);
				}
				return _chest;
			}
			set
			{
				// Setting the chest keeps chest_id in step; null clears the id to empty, so Write
				// then leaves key 4 out.
				chest_id = value == null ? string.Empty : value.id;
				_chest = value;
			}
		}

		public HolidayRewardTier()
		{}

		public HolidayRewardTier(ValvivexRoot root) : base(root)
		{}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch(_key)
			{
				case 1: rankTop = _input.ReadInt(); break;
				case 2: rankBottom = _input.ReadInt(); break;
				case 3: rewards = (RewardTemplate[])_input.ReadObjects(typeof(RewardTemplate)); break;
				case 4: chest_id = _input.ReadString(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			if (rankTop != 0) _output.Write(1, rankTop);
			if (rankBottom != 0) _output.Write(2, rankBottom);
			if (rewards != null) _output.Write(3, (ProtoItem[])rewards);
			if (!string.IsNullOrEmpty(chest_id)) _output.Write(4, chest_id);
		}
	}
}
