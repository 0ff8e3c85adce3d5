/*
 * Stands in for player input by moving a RoadRunner itself: while the session is Playing, each
 * Tick swings Position along a sine of game time, within ±467.5. It never reports a user pause.
 */
using UnityEngine;

public class AutoPlayInputController : IInputController, ITickable {
    private readonly RoadRunner runner = new RoadRunner();

    public AutoPlayInputController() {}

    public GameSessionModel GameSession { get; private set; }
    public RoadRunner Runner { get { return runner; } }

    public bool Go { get; private set; }

    public bool UserPause { get { return false; } }

    public void Init(GameSessionModel gameSession) {
        this.GameSession = gameSession;
        Go = false;
    }

    public void Tick(float deltaTime) {
        if(GameSession.State != GameSessionModel.GameState.Playing) return;
        Go = true;

        if(Go) {
            float ls = Runner.Position;
            Runner.Position = Mathf.Sin(Time.time)*467.5f;
            // Old minus new, per tick rather than per second: moving from 100 to 120 gives -20.
            Runner.LateralSpeed = ls - Runner.Position;
        }
    }

    public void CleanTimescale() {}
}
