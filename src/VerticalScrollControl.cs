/*
 * Activates only the first child of rows near the viewport of a vertical ScrollRect, rechecked on
 * each scroll by a coroutine that restarts on every new scroll event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class VerticalScrollControl : MonoBehaviour
{
	public bool addVisibleListener;
	public ScrollRect mScrollRect;
	public RectTransform viewPort;
	int canShowVerticalItemNum;//可显示的行个数

	public RectTransform itemsParent;
	public float verticalItemHeight;
	public float VerticalItemSpacing;

	Coroutine mVisibleCoroutine;

	// Use this for initialization
	void Awake ()
	{
		mScrollRect.horizontal = false;
		if (addVisibleListener)
		{
			mScrollRect.onValueChanged.AddListener (SetItemsVisible);
		}
		// Rows that fit the viewport, plus two spare; e.g. height 1000 with 180-pixel rows and 20
		// spacing gives 5 + 2 = 7.
		canShowVerticalItemNum = (int)(viewPort.sizeDelta.y / (verticalItemHeight + VerticalItemSpacing)) + 2;

	}

	public void SetItemsVisible(Vector2 pos)
	{
		if (mVisibleCoroutine != null)
			StopCoroutine (mVisibleCoroutine);
		mVisibleCoroutine = StartCoroutine (DoSetItemsVisible ());
	}


	IEnumerator DoSetItemsVisible ()
	{
		float halfHeight = verticalItemHeight * 0.5f;
		// Continuing that example, top is 90 - 200 * 7 = -1310, so rows whose offset lies between
		// -1310 and 90 are shown.
		float top = halfHeight + -(verticalItemHeight + VerticalItemSpacing) * canShowVerticalItemNum;

		for(int i=0;i<itemsParent.childCount;i++)
		{
			RectTransform content = itemsParent.GetChild (i).GetComponent<RectTransform> ();
			float pos = (content.anchoredPosition + itemsParent.anchoredPosition).y;
			if (pos < halfHeight && pos > top) {
				itemsParent.GetChild (i).GetChild (0).gameObject.SetActive (true);
			} else {
				itemsParent.GetChild (i).GetChild (0).gameObject.SetActive (false);
			}
			// Yields after every second row, spreading the work across frames.
			if((i+1)%2==0)
				yield return null;
		}
	}
}
