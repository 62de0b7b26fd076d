/*
 * Sends each drag gesture either to this list's own ScrollRect or to the vertical controller's
 * ScrollRect, choosing once per gesture from the first movement. The horizontal flag on
 * mScrollRect records that choice for OnDrag and OnEndDrag. When enabled, scrolling also switches
 * each item's first child on or off by whether the item lies inside a window sized from the
 * viewport.
 */
using UnityEngine.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class HorizontalScrollControl : MonoBehaviour ,IEndDragHandler,IBeginDragHandler,IDragHandler
{
	public bool addVisibleListener;
	public ScrollRect mScrollRect;
	public RectTransform viewPort;
	int canShowHorizontalItemNum;
	public RectTransform itemsParent;
	public float horizontalItemwidth;
	public float horizontalItemSpacing;

	public VerticalScrollControl verticalScroll { get; set; }

	bool isReady = false;

	Vector2 beginDragPosition = Vector2.zero;
	Vector2 currentDragPosition = Vector2.zero;

	void Awake ()
	{
		mScrollRect.vertical = false;

		if (addVisibleListener) {
			mScrollRect.onValueChanged.AddListener (SetItemsVisible);
		}

		// Counts the slots that fit in the viewport, plus two: a width of 720 with item 200 and
		// spacing 40 gives 720/240 = 3, so 5.
		canShowHorizontalItemNum = (int)(viewPort.sizeDelta.x / (horizontalItemwidth + horizontalItemSpacing)) + 2;
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		isReady = false;
		beginDragPosition = eventData.position;
		mScrollRect.horizontal = false;
	}

	public void OnDrag (PointerEventData eventData)
	{
		currentDragPosition = eventData.position;

		if (!isReady && currentDragPosition != beginDragPosition) {

			float dx = Mathf.Abs (currentDragPosition.x - beginDragPosition.x);
			float dy = Mathf.Abs (currentDragPosition.y - beginDragPosition.y);

			// Ties count as vertical, so a move of (20, 20) leaves horizontal off and routes the
			// gesture to verticalScroll, which must be set by then.
			if (dx > dy) {
				mScrollRect.horizontal = true;
				isReady = true;
			} else {
				isReady = true;
			}

			// The chosen ScrollRect gets its begin event here, once per gesture, so it records the
			// start before the drag events below reach it.
			if (isReady) {
				if (mScrollRect.horizontal) {
					mScrollRect.OnBeginDrag (eventData);
				} else {
					verticalScroll.mScrollRect.OnBeginDrag (eventData);
				}
			}

		} 

		if (isReady) {
			if (mScrollRect.horizontal) {
				mScrollRect.OnDrag (eventData);
			} else {
				verticalScroll.mScrollRect.OnDrag (eventData);
			}
		} 

	}

	public void OnEndDrag (PointerEventData eventData)
	{ 
		if (isReady) {
			if (mScrollRect.horizontal) {
				mScrollRect.OnEndDrag (eventData);
			} else {
				verticalScroll.mScrollRect.OnEndDrag (eventData);
			}
		} 
		beginDragPosition = Vector2.zero;
		currentDragPosition = Vector2.zero;
	}

	public void SetItemsVisible (Vector2 pos)
	{
		StopCoroutine (DoSetItemsVisible ());
		StartCoroutine (DoSetItemsVisible ());

	}

	IEnumerator DoSetItemsVisible ()
	{

		// The window runs from minus half an item width to that edge plus one slot per visible
		// count: width 200, spacing 40 and 5 slots give -100 to 1100, with both ends excluded.
		float left = -(horizontalItemwidth * 0.5f);
		float right = left + (horizontalItemwidth + horizontalItemSpacing) * canShowHorizontalItemNum;

		for (int i = 0; i < itemsParent.childCount; i++) {

			float x = itemsParent.GetChild (i).GetComponent<RectTransform> ().anchoredPosition.x + itemsParent.anchoredPosition.x;

			if (x < right && x > left) {

				itemsParent.GetChild (i).GetChild (0).gameObject.SetActive (true);

			} else {

				itemsParent.GetChild (i).GetChild (0).gameObject.SetActive (false);

			}

			// Yields after every second child, so 10 children are handled over 5 frames.
			if ((i + 1) % 2 == 0) {
				yield return null;
			}

		}

	}

}
