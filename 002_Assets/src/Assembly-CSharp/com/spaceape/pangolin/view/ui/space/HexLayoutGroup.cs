/*
 * A uGUI layout that places same-size children in staggered rows. Odd rows are shifted right by
 * half a cell plus half the spacing, and each row sits one cell height plus spacing lower.
 * Placement happens during both layout-input passes and OnEnable, so the SetLayout overrides are
 * empty. A row wraps when another cell plus half a cell won't fit the padded width, or when a
 * column cap is reached. The finished block is then centred in the padded rect.
 */
using UnityEngine;
using UnityEngine.UI;

public class HexLayoutGroup : LayoutGroup
{
    public float Spacing;
    public Vector2 Size;
    public int MaxColumns;

    protected override void OnEnable()
    {
        base.OnEnable();
        CalculateHex();
    }

    public override void SetLayoutHorizontal()
    {
    }

    public override void SetLayoutVertical()
    {
    }

    public override void CalculateLayoutInputVertical()
    {
        CalculateHex();
    }

    public override void CalculateLayoutInputHorizontal()
    {
        CalculateHex();
    }

    private void CalculateHex()
    {
        // With no children there is nothing to place.
        if (this.transform.childCount == 0)
            return;

        Vector2 padding = new Vector2(this.padding.horizontal, this.padding.vertical);
        Vector2 layoutSize = this.rectTransform.rect.size - padding;
        Vector2 totalSize = new Vector2(0.0f, 0.0f);

        Vector2 childPos = new Vector2(0.0f, 0.0f);

        int row = 0;
        int column = 0;
        // A MaxColumns of 0 means no cap. At the first wrap the cap becomes the first row's count;
        // odd rows then take one fewer. MaxColumns 3 yields rows of 3, 2, 3.
        int sizeColumn = MaxColumns;
        int offset = 0;

        Vector2[] childPositions = new Vector2[this.transform.childCount];

        for (int i = 0; i < this.transform.childCount; ++i)
        {
            childPositions[i] = childPos;

            // The last child only records its position and is never advanced past, so the extents
            // end at its origin.
            if (i == this.transform.childCount - 1)
                continue;

            if (childPos.x + Spacing + Size.x * 1.5f > layoutSize.x || (sizeColumn != 0 && column + 1 >= sizeColumn - offset))
            {
                if (row == 0)
                    sizeColumn = column + 1;

                row++;
                column = 0;
                offset = row % 2 == 1 ? 1 : 0; // the first row is always a plus, so we're determining the offset on the first column AFTER that
                childPos.x = row % 2 == 1 ? Size.x * 0.5f + Spacing * 0.5f : 0.0f;
                childPos.y += Spacing + Size.y;

                totalSize.y = Mathf.Max(totalSize.y, childPos.y);
            }
            else
            {
                column++;
                childPos.x += Spacing + Size.x;

                totalSize.x = Mathf.Max(totalSize.x, childPos.x);
            }
        }

        totalSize.x = Mathf.Max(totalSize.x, childPos.x);
        totalSize.y = Mathf.Max(totalSize.y, childPos.y);

        // Extents measure to the last cell's origin, hence the extra half cell. Width 500, extent
        // 200 and cell 100 give an x of 150 - 50 = 100, so the cells span 100 to 400.
        Vector2 offsetToWorldCenter = (layoutSize - totalSize) * 0.5f - (Size * 0.5f);

        for (int i = 0; i < this.transform.childCount; ++i)
        {
            RectTransform child = (RectTransform)(this.transform.GetChild(i));
            // Positions are measured from the rect's top-left, so rows grow downward.
            SetChildAlongAxis(child, 0, offsetToWorldCenter.x + childPositions[i].x, Size.x);
            SetChildAlongAxis(child, 1, offsetToWorldCenter.y + childPositions[i].y, Size.y);
        }
    }
}
