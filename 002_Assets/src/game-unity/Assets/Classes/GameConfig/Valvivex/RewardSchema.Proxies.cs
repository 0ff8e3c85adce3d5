/*
 * Gives the generated reward config classes the IRewardProxy shape. Reward reports its quantity
 * and answers each As call with an `as` cast of itself, so exactly the one matching its runtime
 * subclass returns non-null. Each subclass exposes its fields through read-only properties of its
 * reward interface, which callers reach after that cast.
 */
namespace pelvotro.pangolin.config
{
    public partial class Reward : IRewardProxy
    {
        public int Quantity
        {
            get { return quantity; }
        }

        /// <summary>
        /// Returns null unless this is a CurrencyReward. Like AsVaultUnlockReward, it returns the
        /// concrete class rather than an interface.
        /// </summary>
        public CurrencyReward AsCurrencyReward()
        {
            return this as CurrencyReward;
        }

        public IPlayerBuffReward AsPlayerBuffReward()
        {
            return this as PlayerBuffReward;
        }

        public IDroneReward AsDroneReward()
        {
            return this as DroneReward;
        }

        public ISkinReward AsSkinReward()
        {
            return this as SkinReward;
        }

        public ISubscriptionReward AsSubscriptionReward()
        {
            return this as SubscriptionReward;
        }

        public IStatReward AsStatReward()
        {
            return this as StatReward;
        }

        public VaultUnlockReward AsVaultUnlockReward()
        {
            return this as VaultUnlockReward;
        }

        public IVehicleBodyReward AsVehicleBodyReward()
        {
            return this as VehicleBodyReward;
        }
    }

    public partial class SkinReward : ISkinReward
    {
        /// <summary>
        /// Passes the nullable field through unchanged, so callers must handle a missing id.
        /// </summary>
        public uint? SkinId
        {
            get { return Skin_id; }
        }
    }

    public partial class StatReward : IStatReward
    {
        public StatType Stat
        {
            get { return stat; }
        }

        public long Amount
        {
            get { return amount; }
        }

        public StatAwardType AwardType
        {
            get { return awardType; }
        }
    }

    public partial class SubscriptionReward : ISubscriptionReward
    {
        public string OrderId
        {
            get { return orderId; }
        }

        public SubscriptionConfig SubscriptionConfig
        {
            get { return subscriptionConfig; }
        }

        /// <summary>
        /// Reads the stored id field, independent of the SubscriptionConfig property above; neither
        /// getter derives one value from the other.
        /// </summary>
        public string SubscriptionConfigId
        {
            get { return subscriptionConfig_id; }
        }
    }

    public partial class PlayerBuffReward : IPlayerBuffReward
    {
        public string PlayerBuffId
        {
            get { return PlayerBuff_id; }
        }
    }

    public partial class DroneReward : IDroneReward
    {
        public string DroneId
        {
            get { return Drone_id; }
        }
    }

    public partial class VehicleBodyReward : IVehicleBodyReward
    {
        public VehicleBodyConfig Body
        {
            get { return body; }
        }

        /// <summary>
        /// Like SubscriptionConfigId, returns the id field directly rather than going through Body.
        /// </summary>
        public uint? BodyId
        {
            get { return body_id; }
        }
    }
}
