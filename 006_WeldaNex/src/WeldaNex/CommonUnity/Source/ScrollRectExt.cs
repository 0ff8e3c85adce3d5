/*
 * Computes the normalized scroll value that centers a chosen point of an item in a ScrollRect's
 * viewport, horizontally or vertically. Each method reads the world corners of the viewport, the
 * content and the item into one shared four-element buffer, in that order. It reduces each set of
 * corners to a min and max along the axis before the buffer is refilled. It then maps the item
 * point into the content's scrollable range, clamped to [0,1].
 */
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.unityui
{
	public static class ScrollRectExt {
		/// <returns>Normalized percent [0,1] to be used in ScrollRect.normalizedHorizontalScrollPosition</returns>
		/// <param name="itemHotspot">Item hotspot. Defaults to 0.5f (middle of the item) </param>
		/// <param name="scrollRect">Scroll rect.</param>
		/// <param name="itemRect">Item rect.</param>
		public static float GetNormalizedHorizontalScrollPositionFor(this ScrollRect scrollRect, RectTransform itemRect, float itemHotspot = 0.5f) {
			scrollRect.viewport.GetWorldCorners(tempCorners);
			float vMin, vMax;
			MinMaxX(tempCorners, out vMin, out vMax);
			float viewSize = (vMax - vMin);
			
			scrollRect.content.GetWorldCorners(tempCorners);
			float cMin, cMax;
			MinMaxX(tempCorners, out cMin, out cMax);
			float size = (cMax - cMin);
			
			float normalizedScrollPosition;
			// When the content is no larger than the viewport there is nothing to scroll, so 0.5
			// is returned and the item's corners are never read.
			if(size > viewSize) {
				itemRect.GetWorldCorners(tempCorners);
				
				float iMin, iMax;
				MinMaxX(tempCorners, out iMin, out iMax);
				
				float itemCenterPoint = iMin + (iMax - iMin) * itemHotspot;
				// Subtracting half the viewport puts the item point at the view center. Example:
				// viewport 100 wide, content from 0 to 300, item from 150 to 170 with hotspot 0.5
				// gives center 160; 160 - 0 - 50 = 110, and 110 / (300 - 100) = 0.55.
				float itemFromLeftEdge = itemCenterPoint - cMin - viewSize * 0.5f;
				
				normalizedScrollPosition = Mathf.Clamp01(itemFromLeftEdge / (size - viewSize));
			}
			else {
				normalizedScrollPosition = .5f;
			}
			
			return normalizedScrollPosition;
		}

		public static float GetNormalizedVerticalScrollPositionFor(this ScrollRect scrollRect, RectTransform itemRect, float itemHotspot = 0.5f) {
			scrollRect.viewport.GetWorldCorners(tempCorners);
			float vMin, vMax;
			MinMaxY(tempCorners, out vMin, out vMax);
			float viewSize = (vMax - vMin);

			scrollRect.content.GetWorldCorners(tempCorners);
			float cMin, cMax;
			MinMaxY(tempCorners, out cMin, out cMax);
			float size = (cMax - cMin);

			float normalizedScrollPosition;
			if(size > viewSize) {
				itemRect.GetWorldCorners(tempCorners);
			
				float iMin, iMax;
				MinMaxY(tempCorners, out iMin, out iMax);

				float itemCenterPoint = iMin + (iMax - iMin) * itemHotspot;
				// Same formula along world Y, measured from the content's lowest Y edge despite
				// the variable name.
				float itemFromLeftEdge = itemCenterPoint - cMin - viewSize * 0.5f;

				normalizedScrollPosition = Mathf.Clamp01(itemFromLeftEdge / (size - viewSize));
			}
			else {
				normalizedScrollPosition = .5f;
			}

			return normalizedScrollPosition;
		}

		private static void MinMaxX(Vector3[] vecs, out float min, out float max) {
			// Seeds min and max from the first corner, so the array must hold at least one
			// element.
			min = max = vecs[0].x;
			for(int i=1; i < vecs.Length; i++) {
				Vector3 v = vecs[i];
				if(v.x < min) {
					min = v.x;
				}
				else if(v.x > max) {
					max = v.x;
				}
			}
		}

		private static void MinMaxY(Vector3[] vecs, out float min, out float max) {
			min = max = vecs[0].y;
			for(int i=1; i < vecs.Length; i++) {
				Vector3 v = vecs[i];
				if(v.y < min) {
					min = v.y;
				}
				else if(v.y > max) {
					max = v.y;
				}
			}
		}
      
		private static Vector3[] tempCorners = new Vector3[4];
   }
}
