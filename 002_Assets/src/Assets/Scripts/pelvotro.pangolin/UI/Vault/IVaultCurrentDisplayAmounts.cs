/*
 * Reports the vault amount currently displayed for a given resource type.
 */
using pelvotro.pangolin.config;

public interface IVaultCurrentDisplayAmounts
{
	int GetDisplayedVaultResourceAmount(ResourceType collectCurrencyResource);
}
