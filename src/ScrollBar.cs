/*
 * Sizes a scroll handle so it shrinks as the item count grows, and steps it down its track by
 * index. ConfigureScrollLayoutJ caches the starting layout, derives the track and step size, then
 * calls PositionHandleFromZero, which later calls reuse to move the handle.
 */
using UnityEngine;

public class ScrollBar : MonoBehaviour
{
	private float topPosition;

	private float bottomPosition;

	private float trackLength;

	private float stepSize;

	private float handleHalfHeight;

	public float MinScale;

	public float ScalePerStep;

	private Transform handleTransform;

	private RectTransform handleRect;

	private float initialY;

	private float initialScaleY;

	public void PositionHandleFromZero(int index)
	{
		// Handle placement is skipped until ConfigureScrollLayoutJ has run with a positive item
		// count.
		if (handleHalfHeight != 0f)
		{
			Vector3 position = handleRect.anchoredPosition;
			position.y = topPosition - (handleHalfHeight + stepSize * (float)index);
			handleRect.anchoredPosition = position;
		}
	}

	public void ConfigureScrollLayoutJ(int itemCount, int index)
	{
		if (handleTransform == null)
		{
			handleTransform = transform;
			handleRect = GetComponent<RectTransform>();
			initialY = handleRect.anchoredPosition.y;
			initialScaleY = handleTransform.localScale.y;
		}
		if (itemCount > 0)
		{
			topPosition = initialY + initialScaleY / 2f;
			bottomPosition = topPosition - initialScaleY;
			// For example, scale 10, ScalePerStep 1 and 4 items give 6, clamped up to MinScale.
			float handleHeight = initialScaleY - (float)itemCount * ScalePerStep;
			if (handleHeight < MinScale)
			{
				handleHeight = MinScale;
			}
			handleTransform.localScale = new Vector3(handleTransform.localScale.x, handleHeight, handleTransform.localScale.z);
			handleHalfHeight = handleTransform.localScale.y / 2f;
			trackLength = topPosition - bottomPosition;
			// Travel left beyond the handle, split per item: track 10, handle 6, 4 items gives
			// step 1.
			stepSize = (trackLength - handleHeight) / (float)itemCount;
			PositionHandleFromZero(index);
		}
	}
}
