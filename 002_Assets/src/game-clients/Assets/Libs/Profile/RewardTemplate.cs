/*
 * Wraps a single config Reward so that it can act as an IRewardProxy. The Reward is read from and
 * written to proto field 1, the only field handled. Every proxy member hands off to the wrapped
 * reward, and returns 0 or null when no reward was read.
 */
using valvivex;

namespace pelvotro.pangolin.config
{
	/// <summary>
	/// A reward as a holiday tier lists it: one config reward, applied and shown like any other.
	/// </summary>
	public class RewardTemplate : ValvivexItem, IRewardProxy
	{
		public Reward reward;

		public RewardTemplate()
		{
		}

		public RewardTemplate(ValvivexRoot root) : base(root)
		{
		}

		/// <summary>
		/// Key 1 creates the reward; every other key is skipped, so data with extra fields still
		/// reads.
		/// </summary>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1:
					reward = Reward.ReadAndCreate(_input);
					break;
				default:
					_input.Skip();
					break;
			}
		}

		/// <summary>
		/// A null reward writes nothing, so after a round trip it reads back as null again.
		/// </summary>
		public override void Write(ProtoOutput _output)
		{
			if (reward != null)
				_output.Write(1U, reward);
		}

		public int Quantity
		{
			// Without a reward the quantity is 0 rather than an exception.
			get { return reward != null ? reward.Quantity : 0; }
		}

		public CurrencyReward AsCurrencyReward()
		{
			// Each As… method below follows the same rule: null with no reward, otherwise the
			// wrapped reward's own answer.
			return reward != null ? reward.AsCurrencyReward() : null;
		}

		public IPlayerBuffReward AsPlayerBuffReward()
		{
			return reward != null ? reward.AsPlayerBuffReward() : null;
		}

		public IDroneReward AsDroneReward()
		{
			return reward != null ? reward.AsDroneReward() : null;
		}

		public ISkinReward AsSkinReward()
		{
			return reward != null ? reward.AsSkinReward() : null;
		}

		public ISubscriptionReward AsSubscriptionReward()
		{
			return reward != null ? reward.AsSubscriptionReward() : null;
		}

		public IStatReward AsStatReward()
		{
			return reward != null ? reward.AsStatReward() : null;
		}

		public VaultUnlockReward AsVaultUnlockReward()
		{
			return reward != null ? reward.AsVaultUnlockReward() : null;
		}

		public IVehicleBodyReward AsVehicleBodyReward()
		{
			return reward != null ? reward.AsVehicleBodyReward() : null;
		}
	}
}
