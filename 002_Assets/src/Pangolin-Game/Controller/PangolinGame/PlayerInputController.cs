/*
 * Turns mouse or touch input into the player's lateral position and a slow-motion pause. While the
 * pointer is held, the runner follows the drag, measured in inches from where the press began.
 * Releasing tweens Time.timeScale down to 0.05, and pressing again tweens it back to 1. Before the
 * first touch the game runs at full speed. Tick does this only while the session is playing and
 * otherwise resets the time scale at once; Init must run first to set the session and the movement
 * scale.
 */
using UnityEngine;
using DG.Tweening;

public class PlayerInputController :IInputController
{
    const float kFallbackDPI = 326.0f;

    public readonly RoadRunner runner = new RoadRunner();

    public GameSessionModel GameSession { get; private set; }
    public RoadRunner Runner { get { return runner; } }

    private float MovementPerInch;
    public float ScreenDPI
    {
        get {
            // Uses App.DPI when the screen reports a DPI, and the constant 326 otherwise.
            return Screen.dpi > 0f? App.DPI : kFallbackDPI;
        }
    }
    private float StartScreenX;
    private float StartModelPosition;
    private bool HasTouched = false;

    Tweener timescaleTween = null;


    pelvotro.pangolin.config.DeviceUiScreenOrientationConfig UiConfig = null;

    public void Init(GameSessionModel gameSession)
    {
        GameSession = gameSession;
        UiConfig = PangolinDevice.GetUIConfig ().GetOrientationConfig (Screen.orientation);
		// A sensitivity from 0 to 1 maps to 400 to 500 units per inch, then times 1.25; for
		// example, 0.5 gives 562.5, which the orientation's multiplier then scales when a config
		// exists.
		MovementPerInch = Mathf.Lerp(400f, 500f, PlayerPrefKeys.ControlSensitivityValueCached) * 1.25f;
        if (UiConfig != null)
        {
            MovementPerInch *= UiConfig.inGameInputMultiplier;
        }
    }

    public enum InputStates
    {
        None,
        Down,   // pointer down
        Up,     // pointer up
        Held    // pointer still down after 'Down'
    }


    

    InputStates inputState;

    bool isPauseSpeed;

    public void Tick(float deltaTime)
    {
        if (GameSession.State != GameSessionModel.GameState.Playing )
        {
            CleanTimescale();
            return;
        }

        inputState = InputStates.None;
        if( Input.GetMouseButtonDown(0) )
        {
            inputState = InputStates.Down;
            StartScreenX = Input.mousePosition.x;
            StartModelPosition = runner.Position;
        }
        else if( Input.GetMouseButtonUp(0) )
        {
            inputState = InputStates.Up;
        }
        bool held = Input.GetMouseButton(0);

        // Holding maps to Down as well, so Up only remains when the button is not held this frame.
        if( held )
        {
            inputState = InputStates.Down;
        }

        bool gameActiveAllowed = !App.Instance.IsOfflineBlocked();
        // Up, or None after the first touch, counts as not touching; that sets UserPause and slows
        // time.
        bool touching = inputState == InputStates.Down || inputState == InputStates.Held || (inputState == InputStates.None && !HasTouched);

        go = gameActiveAllowed && touching;
        UserPause = gameActiveAllowed && !touching;

        bool pauseSpeed = !go;
        // Tweens start only when the pause state changes, so holding or releasing over many frames
        // does not restart them.
        if (pauseSpeed != isPauseSpeed )
        {
            if (pauseSpeed)
            {
                GoPauseSpeed();
            }
            else
            {
                GoFullSpeed();
            }
        }

        if (go && held)
        {
            HasTouched = true;
            float posX = Input.mousePosition.x;
            float screenDistance = posX - StartScreenX;
            // Example: a 163-pixel drag on a 326 DPI screen is half an inch, so at 562.5 units per
            // inch the runner moves 281.25 from its position at press time, then is clamped to
            // half the coin area width either way.
            float distance = screenDistance / ScreenDPI * MovementPerInch;

            int hPos = CoordSystemOffsetHelper.HorizontalCoinAreaPosX;
            float posBefore = runner.Position;
            runner.Position = Mathf.Clamp(StartModelPosition + distance, -hPos / 2, hPos / 2);
            // Before minus after, so LateralSpeed is positive when the runner moves toward lower
            // positions.
            runner.LateralSpeed = posBefore - runner.Position;
        }

        // Distance is 0 on frames with no press, hold or release, and the vehicle's
        // playerDriveDistance otherwise.
        runner.Distance = (inputState == InputStates.None) ? 0 : GameSession.ActiveVehicle.Template.playerDriveDistance;
    }

    bool go;
    public bool Go
    {
        get { return go; }
    }

    public bool UserPause {
        get;
        private set;
    }

    private void GoPauseSpeed()
    {
        if (timescaleTween != null)
        {
            timescaleTween.Kill(false);
        }
        isPauseSpeed = true;
        // Any running tween is killed first, then timeScale eases to 0.05 over 0.2 seconds.
        timescaleTween = DOTween.To(() => Time.timeScale,
            dt => { Time.timeScale = dt; }, 0.05f, 0.2f);
            timescaleTween.timeScale = 1f;
    }

    private void GoFullSpeed()
    {
        //put back time scale
        if (timescaleTween != null)
        {
            timescaleTween.Kill(false);
        }
        isPauseSpeed = false;
        timescaleTween = DOTween.To(() => Time.timeScale,
            dt => { Time.timeScale = dt; }, 1f, 0.2f);
            timescaleTween.timeScale = 1f;
    }


    public void CleanTimescale()
    {
        isPauseSpeed = false;
        if (timescaleTween != null)
        {
            timescaleTween.Kill(false);
            timescaleTween = null;
            // Time.timeScale is reset only when a tween exists; if none was ever started, it is
            // left as it is.
            Time.timeScale = 1f;
        }
    }
}
