using UnityEngine;

namespace pelvotro.unityui
{
    /// <summary>
    /// UI that follows a world object: each frame it is placed on the root canvas where the main camera sees
    /// the target (plus a world offset), moved by a screen offset. When tracking is lost it stays where it was.
    /// </summary>
    public class SAUIWorldTracker : MonoBehaviour
    {
        private Transform target;
        private Vector2 screenOffset;
        private Vector3 worldOffset;
        private Vector3 worldPosition;
        private SARootUI rootUi;

        public void Track(Transform target, Vector2 screenOffset, Vector3 worldOffset)
        {
            this.target = target;
            this.screenOffset = screenOffset;
            this.worldOffset = worldOffset;
            UpdateTracking();
        }

        public void LoseTracking()
        {
            target = null;
        }

        public void UpdateTracking()
        {
            if (target)
            {
                worldPosition = target.position + worldOffset;
            }

            if (rootUi == null)
            {
                rootUi = GetComponentInParent<SARootUI>();
            }

            var rectTransform = transform as RectTransform;
            if (rootUi != null && rectTransform != null)
            {
                rectTransform.anchoredPosition = rootUi.WorldToScreenAnchor(worldPosition, Camera.main) + screenOffset;
            }
        }

        protected virtual void LateUpdate()
        {
            if (target)
            {
                UpdateTracking();
            }
        }
    }
}
