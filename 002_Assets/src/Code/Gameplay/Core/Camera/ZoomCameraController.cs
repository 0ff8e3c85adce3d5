/*
 * Constructing the controller starts three DOTween tweens on the camera, all with the same
 * duration, delay and InCirc easing. One moves the camera to a point offset from the active
 * vehicle's Runner Position and Distance, one rolls it to -25 degrees on Z, and one cuts the
 * orthographic size to 75%, for example 10 to 7.5. LateTick does nothing.
 */
using DG.Tweening;
using UnityEngine;

namespace pelvotro.pangolin
{
    internal class ZoomCameraController : ICameraController
    {
        private GameSessionModel GameSession;
        private Camera Camera;

        public ZoomCameraController(GameSessionModel gameSession, Camera main, float duration, float delay)
        {
            GameSession = gameSession;
            Camera = main;
            Camera.transform.DOMove(new Vector3(GameSession.ActiveVehicle.Runner.Position + 60, GameSession.ActiveVehicle.Runner.Distance + 50, -60), duration).SetEase(Ease.InCirc).SetDelay(delay);
            Camera.transform.DORotate(new Vector3(0, 0, -25), duration).SetEase(Ease.InCirc).SetDelay(delay);
            Camera.DOOrthoSize(Camera.orthographicSize * 0.75f, duration).SetEase(Ease.InCirc).SetDelay(delay);
        }

        public void LateTick(float deltaTime)
        {
        }
    }
}
