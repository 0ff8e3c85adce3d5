/// <summary>
/// Tickable world-building strategy that is initialised with the game session.
/// </summary>
public interface IWorldBuilderStrategy : ITickable
{
	void Init(GameSessionModel gameSession);
}
