/*
 * Keeps a GridLayoutGroup's columns stretched to fill the width of its RectTransform, in edit mode
 * as well as in play. On start and on every size change, it picks a column count from a minimum
 * cell width and clamps it between minColumns and maxColumns. It then widens the cells to share
 * the remaining space.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(GridLayoutGroup))]
public class LayoutGridCellStretch : UIBehaviour
{
    [SerializeField]
    private int minColumns = 1;
    [SerializeField]
    private int maxColumns = 3;
    [SerializeField]
    private float minWidth = 0;
	private float drawnWidth = 0;
    
    private GridLayoutGroup grid;
    private RectTransform rectTransform;

    protected override void Awake ()
    {
        grid = GetComponent<GridLayoutGroup>();
        rectTransform = GetComponent<RectTransform>();
        
        base.Awake();
    }
    
    protected override void Start ()
    {
        base.Start();
        
        if (grid)
        {
            UpdateCellSize();
        }
    }
    
    /// <summary>
    /// Handles the rect transform dimensions change event.
    /// </summary>
    protected override void OnRectTransformDimensionsChange ()
    {
        base.OnRectTransformDimensionsChange();
        
        if (grid)
        {
            UpdateCellSize();
        }
    }
    
    /// <summary>
    /// Updates the size of the cell.
    /// </summary>
    private void UpdateCellSize()
    {
        var rect = rectTransform.rect;
        var newWidth = rect.width;

        // Skips recomputing when the width has not changed since the last layout.
        if (drawnWidth == newWidth)
        {
            return;
        }

        drawnWidth = newWidth;

        // A minWidth below 1 is replaced by the grid's current cell width, and the field keeps
        // that value for later calls.
        if (minWidth < 1)
        {
            minWidth = Mathf.Max(1, grid.cellSize.x);
        }

        var padding = grid.padding.horizontal;
        var minSpace = grid.spacing.x;
        var availableSpace = rect.width - padding;
		var minColumnSpace = Mathf.Max(1, minWidth) + minSpace;
		// e.g. width 500, padding 20, spacing 10, minWidth 100: 480 / 110 floors to 4, and
		// maxColumns clamps it to 3, so cells become (480 - 20) / 3, about 153.3 wide.
		var columns = Mathf.Clamp(Mathf.FloorToInt(availableSpace/minColumnSpace), Mathf.Max(1, minColumns), Mathf.Max(1, maxColumns));
		var newCellWidth = (availableSpace - (minSpace*(columns - 1)))/columns;

        // A computed width of zero or less, as in a very narrow rect, leaves the grid unchanged.
        if (newCellWidth > 0)
        {
            grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            grid.constraintCount = columns;
            var cellSize = grid.cellSize;
            cellSize.x = newCellWidth;
            grid.cellSize = cellSize;
        }
    }
}
