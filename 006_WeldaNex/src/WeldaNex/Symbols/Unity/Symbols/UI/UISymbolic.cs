namespace pelvotro.unityui
{
	/// <summary>
	/// Marks a component whose [UISymbolProperty] properties a UI symbol sets.
	/// </summary>
	public interface UISymbolic
	{
	}
}
