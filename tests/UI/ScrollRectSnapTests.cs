/*
 * Checks that a ScrollRectSnap, with a 300-wide viewport, pages its content by whole viewport
 * widths, animates steps over several frames, and keeps the page inside the range when the count
 * shrinks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Pangolin.Tests.UI
{
    public class ScrollRectSnapTests
    {
        [Fact]
        public void TheSelectorsPagerGlidesToThePageAskedForWithinTheItemsItHas()
        {
            EngineLoop.Reset();
            var go = new GameObject("Vehicles", typeof(RectTransform));
            var scroll = go.AddComponent<ScrollRect>();
            scroll.viewport = (RectTransform)go.transform;
            scroll.viewport.sizeDelta = new Vector2(300, 200);
            scroll.content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
            var snap = go.AddComponent<ScrollRectSnap>();
            var pages = new List<int>();
            snap.OnPageChanged.AddListener(pages.Add);

            snap.Refresh(3);
            // Passing true moves the content at once, with no glide, so page 1 of width 300 sits
            // at x = -300.
            snap.SnapTo(1, true);
            Assert.Equal(-300f, scroll.content.anchoredPosition.x);

            // From page 1 of pages 0 to 2, the target is page 2 (x = -600), and the list expects
            // only one 2 from these two calls.
            snap.SnapToNext();
            snap.SnapToNext();
            EngineLoop.RunFrames(2);
            Assert.InRange(scroll.content.anchoredPosition.x, -599f, -301f);
            EngineLoop.RunFrames(60);
            Assert.Equal(-600f, scroll.content.anchoredPosition.x, 1);

            // With two pages, page 2 no longer exists, so the test expects a move back to page 1
            // (-300) and a third report.
            snap.Refresh(2);
            Assert.Equal(-300f, scroll.content.anchoredPosition.x);
            Assert.Equal(new[] { 1, 2, 1 }, pages);
        }
    }
}
