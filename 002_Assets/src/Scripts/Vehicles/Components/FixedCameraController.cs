/*
 * Moves and zooms a fixed camera around the active vehicle on each late tick. It eases between a
 * normal state that follows the vehicle sideways and a zoomed-out state that stays centred.
 */
using pelvotro.pangolin.config;
using UnityEngine;

public class FixedCameraController : ICameraController
{
	private Camera Camera;

	private GameSessionModel GameSession;

	private float StartZoom;
	private Vector3 StartPos;

	private float MoveRatio;

	private float ZoomValue;
	private float ZoomVelocity;

	private Vector3 MoveVelocity;

	private DeviceUiScreenOrientationConfig UiConfig;

	public FixedCameraController(GameSessionModel gameSession, Camera camera, DeviceUiConfig uiConfig = null)
	{
		GameSession = gameSession;
		Camera = camera;
		StartZoom = Camera.orthographicSize;
		StartPos = Camera.transform.position;

		ZoomValue = 1;
		MoveRatio = 0.25f;

		UiConfig = PangolinDevice.GetUIConfig().GetOrientationConfig(Screen.orientation);
	}

	public void LateTick(float deltaTime)
	{
		if ( GameSession == null
			|| GameSession.ActiveVehicle == null
			|| GameSession.ActiveVehicle.Buffs == null
			|| GameSession.ActiveVehicle.Runner == null )
		{
			return;
		}

		if ( Camera == null )
		{
			return;
		}

		// ZoomValue eases toward 0 when zoom is on. At 1, the size is unchanged and x follows a
		// quarter of the runner position. At 0, the orthographic size grows by MoveRatio (5
		// becomes 6.25) and sideways following stops. UiConfig adds its own zoom on top.
		float target = GameSession.ActiveVehicle.Template.zoom || GameSession.ActiveVehicle.Buffs.Zoom ?
			0.0f :
			1.0f;
		ZoomValue = Mathf.SmoothDamp( ZoomValue, target, ref ZoomVelocity, 0.3f );
		
		float inGameCameraZoom = MoveRatio - ZoomValue * MoveRatio;


		if ( UiConfig != null )
		{
			inGameCameraZoom += UiConfig.inGameCameraZoom;
		}

		float ratio = MoveRatio - (1.0f - ZoomValue) * MoveRatio;
		float position = GameSession.ActiveVehicle.Runner.Position;
		Camera.transform.position = Vector3.SmoothDamp(Camera.transform.position, StartPos + new Vector3(position * ratio, 0.0f, 0.0f), ref MoveVelocity, 0.15f);

		Camera.orthographicSize = StartZoom * (1.0f + inGameCameraZoom);
	}
}
