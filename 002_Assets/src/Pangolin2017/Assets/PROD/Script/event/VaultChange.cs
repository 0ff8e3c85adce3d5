/*
 * Event value describing one vault change: the template, the causing currency and the threshold,
 * the previous and new amounts, the attempted and used amounts, and flags for openable and filled.
 */
namespace pelvotro.pangolin.events
{
    using config;

    public struct VaultChange
    {
        public VaultTemplate vaultTemplate;
        public VaultCurrency causingCurrency;
        public VaultDialogTriggerThreshold threshold;
        public bool nowOpenable;
        public bool nowFilled;
        public int prevAmount;
        public int newAmount;
        public int amountAttemptedToAdd;
        public int originalAmountAttemptedToAdd;
        public int originalAmountUsed;
    }
}
