/*
 * Sizes every cell of a grid layout to the full size of its parent canvas each frame, in edit mode
 * as well as in play mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui
{
    [ExecuteInEditMode]
    public class StretchGridCellToCanvas: MonoBehaviour
    {
        private Canvas canvas;
        private GridLayoutGroup gridLayout;

        private void OnEnable()
        {
            InitComponents();
        }

        private void OnDisable()
        {
            // Dropping the grid reference makes InitComponents fetch it again when the component
            // is re-enabled. The canvas reference is kept.
            gridLayout = null;
        }

        private void InitComponents()
        {
            if (canvas == null)
            {
                canvas = GetComponentInParent<Canvas>();
            }
            
            if (gridLayout == null)
            {
                gridLayout = GetComponent<GridLayoutGroup>();
            }
        }

        void LateUpdate()
        {
            InitComponents();

            if (canvas == null || gridLayout == null) return;

            RectTransform rect = (RectTransform)canvas.transform;
            gridLayout.cellSize = new Vector3(rect.rect.width, rect.rect.height, 0);
        }
    }
}
