using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on a ScrollRect and scrolls it so that an item of its content is centred in the view,
/// as far as the content allows.
/// </summary>
public class ScrollRectEnsureVisible : MonoBehaviour {

	private ScrollRect mScrollRect;

	public void CenterOnItem(RectTransform target)
	{
		if (mScrollRect == null)
			mScrollRect = GetComponent<ScrollRect>();
		if (mScrollRect == null || mScrollRect.content == null || target == null)
			return;

		RectTransform content = mScrollRect.content;
		RectTransform viewport = mScrollRect.viewport != null ? mScrollRect.viewport : mScrollRect.transform as RectTransform;
		if (viewport == null)
			return;

		// The item's centre, in the content's local space.
		Vector3 itemCenter = content.InverseTransformPoint(target.TransformPoint(target.rect.center));
		Rect contentRect = content.rect;
		Rect viewRect = viewport.rect;

		// A normalized position of 0 shows the content's left or bottom edge, 1 its right or top
		// edge; the view is centred on the item by putting the view's lower corner half a view
		// before the item.
		if (mScrollRect.horizontal)
		{
			float scrollableWidth = contentRect.width - viewRect.width;
			if (scrollableWidth > 0f)
				mScrollRect.horizontalNormalizedPosition = Mathf.Clamp01((itemCenter.x - contentRect.xMin - viewRect.width * 0.5f) / scrollableWidth);
		}

		if (mScrollRect.vertical)
		{
			float scrollableHeight = contentRect.height - viewRect.height;
			if (scrollableHeight > 0f)
				mScrollRect.verticalNormalizedPosition = Mathf.Clamp01((itemCenter.y - contentRect.yMin - viewRect.height * 0.5f) / scrollableHeight);
		}
	}
}
