/*
 * Keeps a horizontal ScrollRect on whole pages. SnapTo clamps and sets the target page, and Update
 * eases the content toward -page × page width on each frame that no drag is under way. page starts
 * at -1, which holds Update still until the first SnapTo. Refresh must receive the page count
 * first, or every snap clamps to page 0.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Pages a horizontal scroll view, one page a viewport wide: the content glides to the page it is snapped to,
/// a drag ends on the nearest page, and OnPageChanged tells of each new page snapped to.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollRectSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    [Serializable]
    public class PageChangedEvent : UnityEvent<int>
    {
    }

    public float SnapSpeed = 10f;
    public PageChangedEvent OnPageChanged = new PageChangedEvent();

    private ScrollRect scrollRect;
    private int pageCount;
    private int page = -1;
    private bool dragging;

    private ScrollRect Scroll
    {
        get
        {
            if (scrollRect == null)
            {
                scrollRect = GetComponent<ScrollRect>();
            }
            return scrollRect;
        }
    }

    private float PageWidth
    {
        get
        {
            RectTransform view = Scroll.viewport != null ? Scroll.viewport : (RectTransform)Scroll.transform;
            return view.rect.width;
        }
    }

    public void Refresh(int pageCount)
    {
        this.pageCount = pageCount;
        // This only pulls back when the current page no longer exists. A count of 0 clamps to page
        // 0.
        if (page >= pageCount)
        {
            SnapTo(pageCount - 1, true);
        }
    }

    public void SnapTo(int page, bool instant)
    {
        page = Mathf.Clamp(page, 0, Mathf.Max(0, pageCount - 1));
        if (instant && Scroll.content != null)
        {
            Scroll.content.anchoredPosition = new Vector2(-page * PageWidth, Scroll.content.anchoredPosition.y);
        }

        // OnPageChanged fires only on a change, so snapping again to the same page raises no
        // event.
        if (this.page != page)
        {
            this.page = page;
            OnPageChanged.Invoke(page);
        }
    }

    public void SnapToNext()
    {
        SnapTo(page + 1, false);
    }

    public void SnapToPrevious()
    {
        SnapTo(page - 1, false);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
        var width = PageWidth;
        if (width > 0 && Scroll.content != null)
        {
            // For example, a content x of -560 on a 400-wide page gives 1.4, which rounds to page
            // 1.
            SnapTo(Mathf.RoundToInt(-Scroll.content.anchoredPosition.x / width), false);
        }
    }

    private void Update()
    {
        var content = Scroll.content;
        if (dragging || content == null || page < 0)
        {
            return;
        }

        var position = content.anchoredPosition;
        // The Lerp factor is SnapSpeed × frame time, clamped to 1. At 10 and 1/60 s, about a sixth
        // of the remaining gap closes per frame. Unscaled time keeps the content moving when
        // timeScale is 0.
        position.x = Mathf.Lerp(position.x, -page * PageWidth, Mathf.Clamp01(SnapSpeed * Time.unscaledDeltaTime));
        content.anchoredPosition = position;
    }
}
