/*
 * Spins this object about z at a steady rate, showing the angle snapped to multiples of a fixed
 * step.
 */
using UnityEngine;

namespace pelvotro.pangolin.ui.transitions
{
    public class DiscreteRotation : MonoBehaviour
    {
        private float currentAngle;
        [SerializeField] private float degreesPerSecond;
        [SerializeField] private float degreesStep = 45;
        [SerializeField] private bool unscaled = true;

        private void Update()
        {
            if (degreesPerSecond > 0 || degreesPerSecond < 0)
            {
                currentAngle = (currentAngle + (unscaled ? Time.unscaledDeltaTime : Time.deltaTime) * degreesPerSecond) % 360;
                // With a 45 degree step and an accumulated 100 degrees, 100 / 45 rounds to 2, so
                // the shown angle is 90.
                float actualAngle = Mathf.Round(currentAngle / degreesStep) * degreesStep;
                transform.localRotation = Quaternion.Euler(0, 0, actualAngle);
            }
        }
    }
}
