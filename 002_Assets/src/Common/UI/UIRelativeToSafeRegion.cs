/*
 * Grows and shifts a RectTransform outward by per-edge offsets taken from a screen config, for
 * each edge whose ToScreen flag is set. UpdatePosition adds to the transform's current anchored
 * position and size rather than to a stored base, so each call stacks on whatever earlier calls
 * left.
 */
using pelvotro.unityui;
using UnityEngine;
using UnityEngine.Serialization;

public class UIRelativeToSafeRegion : MonoBehaviour
{
	[Header("Offsets To Screen Edge")]
	[FormerlySerializedAs("TopOfssetToScreen")]
	public bool TopOffsetToScreen = false;
	public bool TopOffsetInverse = false;
	[FormerlySerializedAs("BottomOfssetToScreen")]
	public bool BottomOffsetToScreen = false;
	public bool BottomOffsetInverse = false;
	[FormerlySerializedAs("LeftOfssetToScreen")]
	public bool LeftOffsetToScreen = false;
	public bool LeftOffsetInverse = false;
	[FormerlySerializedAs("RightOfssetToScreen")]
	public bool RightOffsetToScreen = false;
	public bool RightOffsetInverse = false;

	SAUIScreenConfig _currentUiConfig;

	RectTransform _rectTransform;
	protected RectTransform rectTransform {
		get {
			if (_rectTransform == null) {
				_rectTransform = transform as RectTransform;
			}
			return _rectTransform;
		}
	}

	public void UpdatePosition(SAUIScreenConfig screenConfig)
	{
		if (screenConfig == null) {
			return;
		}

		var anchorPos = rectTransform.anchoredPosition;
		var sizeDelta = rectTransform.sizeDelta;

		// Each Inverse flag flips the sign of its edge's offset, so a top offset of 40 becomes -40
		// when TopOffsetInverse is set.
		float topOffset = screenConfig.Offset.top * (TopOffsetInverse ? -1 : 1);
		float bottomOffset = screenConfig.Offset.bottom * (BottomOffsetInverse ? -1 : 1);
		float leftOffset = screenConfig.Offset.left * (LeftOffsetInverse ? -1 : 1);
		float rightOffset = screenConfig.Offset.right * (RightOffsetInverse ? -1 : 1);

		// Top and left move the anchor by the offset as well as growing the size, while bottom and
		// right only change the size.
		if (TopOffsetToScreen) {
			anchorPos.y += topOffset;
			sizeDelta.y += topOffset;
		}

		if (BottomOffsetToScreen) {
			sizeDelta.y += bottomOffset;
		}

		if (LeftOffsetToScreen) {
			anchorPos.x += leftOffset;
			sizeDelta.x += leftOffset;
		}

		if (RightOffsetToScreen) {
			sizeDelta.x += rightOffset;
		}

		rectTransform.anchoredPosition = anchorPos;
		rectTransform.sizeDelta = sizeDelta;
	}
}
