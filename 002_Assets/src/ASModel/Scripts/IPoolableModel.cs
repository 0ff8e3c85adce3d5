/// <summary>
/// Identifiable model that can be reset so a pool can reuse it.
/// </summary>
public interface IPoolableModel : IIdentifiable
{
	void PoolReset();
}
