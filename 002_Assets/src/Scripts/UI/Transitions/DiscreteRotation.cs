using UnityEngine;
namespace pelvotro.pangolin.ui.transitions
{
    /// <summary>
    /// A work around to counter the fact that the UI rotation gizmo isn't animated
    /// </summary>
    public class DiscreteRotation : MonoBehaviour
    {
        float currentAngle;
        [SerializeField]
        float degreesPerSecond;
        [SerializeField]
        private float degreesStep = 45;
        [SerializeField]
        private bool unscaled = true;
        // Update is called once per frame
        void Update()
        {
            // A speed of zero leaves the rotation untouched.
            if (degreesPerSecond > 0 || degreesPerSecond < 0)
            {
                // The angle accumulates smoothly and wraps at 360, keeping its sign when the speed
                // is negative. The applied rotation snaps to the nearest step: at 45, an angle of
                // 100 shows 90 and 113 shows 135.
                currentAngle = (currentAngle + (((unscaled) ? Time.unscaledDeltaTime : Time.deltaTime) * degreesPerSecond)) % 360;
                float step = Mathf.Round(currentAngle / degreesStep) * degreesStep;
                transform.localRotation = Quaternion.Euler(0, 0, step);
            }
        }
    }
}
