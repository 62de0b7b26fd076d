/*
 * Routes one drag gesture on the library screen to either a shared horizontal page strip or the
 * vertical list of the current page, and snaps the strip to whole pages. A drag starts with the
 * ScrollRect disabled and detached. On the first moved frame, the larger axis of movement picks
 * which RectTransform becomes its content, and pointer events are then forwarded to it by hand.
 * When a horizontal drag ends, the position is compared with pagePositions to step one page left
 * or right, or back to the current page. A coroutine then eases the strip there and reports the
 * new page to UILibrary. SetPageNum must run before any snapping, since it fills pagePositions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UILibraryScrollControl : MonoBehaviour, IEndDragHandler, IBeginDragHandler, IDragHandler
{
	/// <summary>
	/// Set in Start so other code can reach the running instance; holds the last instance that
	/// started.
	/// </summary>
	public static UILibraryScrollControl gScrollControl;

	public bool containVertical;

	public ScrollRect mScrollRect;

	public RectTransform horizontalScrollArea;

	public List<RectTransform> verticalScrollAreas;

	/// <summary>
	/// Normalized horizontal positions, one per page, filled by SetPageNum; used both as snap
	/// targets and to size one page step.
	/// </summary>
	private List<float> pagePositions = new List<float>();

	private Vector2 beginDragPosition = Vector2.zero;

	private Vector2 currentDragPosition = Vector2.zero;

	/// <summary>
	/// Page now shown; it picks which vertical area receives vertical drags, and it is only updated
	/// after a snap finishes.
	/// </summary>
	private int currentPagePositionsIndex;

	private bool isInited;

	private void Awake()
	{
	}

	private void Start()
	{
		// Guards against running setup twice.
		if (this.isInited)
		{
			return;
		}
		this.isInited = true;
		UILibraryScrollControl.gScrollControl = this;
		// Pages come from UILibrary, so it must be set up before this Start runs; with an empty
		// list pagePositions stays empty.
		this.verticalScrollAreas = UILibrary.uiLibrary.GetPicturesWrapperList();
		if (this.verticalScrollAreas.Count > 0)
		{
			this.SetPageNum(this.verticalScrollAreas.Count);
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// Android reads the first touch directly; other platforms use the mouse position as the
		// pointer.
		if (Application.platform == RuntimePlatform.Android)
		{
			this.beginDragPosition = Input.GetTouch(0).position;
		}
		else
		{
			this.beginDragPosition = Input.mousePosition;
		}
		// Detaching content and disabling the ScrollRect keeps it from moving until OnDrag has
		// chosen an axis.
		this.mScrollRect.horizontal = false;
		this.mScrollRect.vertical = false;
		this.mScrollRect.content = null;
		this.mScrollRect.enabled = false;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			this.currentDragPosition = Input.GetTouch(0).position;
		}
		else
		{
			this.currentDragPosition = Input.mousePosition;
		}
		// Runs once per gesture: both axis flags are false only until an axis is picked, and an
		// unmoved pointer gives no direction yet.
		if (!this.mScrollRect.horizontal && !this.mScrollRect.vertical && this.currentDragPosition != this.beginDragPosition)
		{
			float dx = Mathf.Abs(this.currentDragPosition.x - this.beginDragPosition.x);
			float dy = Mathf.Abs(this.currentDragPosition.y - this.beginDragPosition.y);
			// Ties go vertical, e.g. a move of 10 right and 10 up scrolls the current page's list.
			if (dx <= dy)
			{
				this.mScrollRect.content = this.verticalScrollAreas[this.currentPagePositionsIndex];
				this.mScrollRect.vertical = true;
			}
			else
			{
				this.mScrollRect.content = this.horizontalScrollArea;
				this.mScrollRect.horizontal = true;
			}
			if (this.mScrollRect.content != null)
			{
				this.mScrollRect.enabled = true;
				// The ScrollRect missed the real begin-drag while disabled, so its drag is started
				// here with the current event.
				this.mScrollRect.OnBeginDrag(eventData);
			}
		}
		if (this.mScrollRect.content != null)
		{
			this.mScrollRect.OnDrag(eventData);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		this.beginDragPosition = Vector2.zero;
		this.currentDragPosition = Vector2.zero;
		if (this.mScrollRect.content != null)
		{
			this.mScrollRect.OnEndDrag(eventData);
		}
		if (this.mScrollRect.content != null && this.mScrollRect.horizontal)
		{
			int index = 0;
			float horizontalNormalizedPosition = this.mScrollRect.horizontalNormalizedPosition;
			// A positive difference means the strip moved past the current page's position toward
			// a higher page index.
			float xPosDiff = horizontalNormalizedPosition - this.pagePositions[this.currentPagePositionsIndex];
			if (this.CanMove(xPosDiff))
			{
				if (xPosDiff > 0f)
				{
					index = this.currentPagePositionsIndex + 1;
				}
				else if (xPosDiff < 0f)
				{
					index = this.currentPagePositionsIndex - 1;
				}
			}
			else
			{
				// A move below the CanMove threshold snaps back to the current page.
				index = this.currentPagePositionsIndex;
			}
			this.MoveToPageIndex(index);
		}
	}

	public void MoveToPageIndex(int index)
	{
		this.mScrollRect.content = this.horizontalScrollArea;
		this.mScrollRect.horizontal = true;
		this.mScrollRect.vertical = false;
		this.mScrollRect.enabled = true;
		base.StartCoroutine(this.DoMoveToPageIndex(index));
	}

	/// <summary>
	/// Clamps index into pagePositions, then over six frames lerps with factors 0.5 up to 1.0, so
	/// the last frame lands exactly on the target. If content is cleared meanwhile, e.g. by a new
	/// drag starting, the old index is kept and the strip jumps back to the old page.
	/// </summary>
	private IEnumerator DoMoveToPageIndex(int index)
	{
		if (index >= this.pagePositions.Count)
		{
			index = this.pagePositions.Count - 1;
		}
		if (index < 0)
		{
			index = 0;
		}
		bool completed = true;
		for (int step = 5; step <= 10; step++)
		{
			if (this.mScrollRect.content == null)
			{
				completed = false;
				break;
			}
			this.mScrollRect.horizontalNormalizedPosition = Mathf.Lerp(this.mScrollRect.horizontalNormalizedPosition, this.pagePositions[index], step * 0.1f);
			yield return new WaitForEndOfFrame();
		}
		if (completed)
		{
			this.currentPagePositionsIndex = index;
			this.UpdateTitlesAndToggles();
		}
		else
		{
			this.mScrollRect.horizontalNormalizedPosition = this.pagePositions[this.currentPagePositionsIndex];
		}
	}

	public void SetPageNum(int num)
	{
		for (int i = 0; i < this.verticalScrollAreas.Count; i++)
		{
			// Pages sit side by side 720 units apart; areas at or beyond num are hidden.
			this.verticalScrollAreas[i].anchoredPosition = new Vector2(720f * i, 0f);
			if (i < num)
			{
				this.verticalScrollAreas[i].gameObject.SetActive(true);
			}
			else
			{
				this.verticalScrollAreas[i].gameObject.SetActive(false);
			}
		}
		// Example num 3: strip width 2160 and positions 0, 0.5, 1; a single page gets one
		// position, 0.
		this.horizontalScrollArea.sizeDelta = new Vector2(720f * num, this.horizontalScrollArea.sizeDelta.y);
		this.pagePositions.Clear();
		for (int j = 0; j < num; j++)
		{
			float pagePosition = 0f;
			if (num != 1)
			{
				pagePosition = (float)j / (float)(num - 1);
			}
			this.pagePositions.Add(pagePosition);
		}
	}

	protected void UpdateTitlesAndToggles()
	{
		UILibrary.uiLibrary.ActiveCategory(this.currentPagePositionsIndex);
	}

	protected bool CanMove(float xPosDiff)
	{
		// A single page has nowhere to move.
		if (this.pagePositions.Count == 1)
		{
			return false;
		}
		float oneMove = this.pagePositions[1] - this.pagePositions[0];
		// A move of at least 1% of one page step counts; with 3 pages the step is 0.5 and the
		// threshold 0.005.
		return Mathf.Abs(xPosDiff) >= oneMove * 0.01f;
	}
}
