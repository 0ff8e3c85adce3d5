/*
 * Pooled record of one road chunk. Init ties it to a game session, while the template, zone and
 * transition flag are set from outside. PoolReset clears them all and resets the chunk's runner.
 */
using pelvotro.pangolin.config;

public class RoadChunkModel : IPoolableModel, IIdentifiable
{
	public uint InstanceId { get; set; }

    public readonly RoadRunner Runner = new RoadRunner();
    public GameSessionModel GameSession;
    public RoadChunkTemplate Template;
    public ZoneTemplate Zone;
    public bool IsTransition;

    public void Init(GameSessionModel gameSessionModel) {
        GameSession = gameSessionModel;
    }

    public void PoolReset() {
        GameSession = null;
        Template = null;
        Zone = null;
		IsTransition = false;
		Runner.PoolReset();
    }
}
