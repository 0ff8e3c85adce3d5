/*
 * Vault display states; Normal is the zero default.
 */
namespace UI.Vault
{
	public enum VaultDisplayMode
	{
		Normal,
		NowOpenable,
		NowFilled,
		FilledRetrigger,
		Started,
		Auto,
	}
}
