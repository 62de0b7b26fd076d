/*
 * Drives one ScrollRect across two axes: a horizontal strip of pages, and a vertical list inside
 * the current page. The first movement of each drag picks the axis, points the ScrollRect's
 * content at either the strip or the current page, and forwards the drag events. Releasing a
 * horizontal drag snaps to the neighbouring page through LocateTargetHorizontalItem, which also
 * sets currentPageIndex and refreshes titles and toggles. SetMaxPageNum must run first, because it
 * clones pages, titles and toggles from the samples into the lists the other methods index. While
 * scrolling vertically, only rows near the viewport have their first child switched on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIScrollRectController : MonoBehaviour, IEndDragHandler, IBeginDragHandler, IDragHandler
{
	public ScrollRect mScrollRect;
	public RectTransform viewPort;
	private int canShowVerticalItemNum;
	public bool containVerticalMove;
	private int canShowHorizontalPageNum;
	public bool horizontalMovePage = true;
	public float pageSpace;
	public float eageSpace;
	public Text titleSample;
	public RectTransform horizontalScrollArea;
	public RectTransform pageSample;
	public float decelerationRate = 0.168f;
	private int pageNum;
	public HorizontalLayoutGroup togglesLayout;
	public GameObject toggleSample;
	private List<Text> titles = new List<Text>();
	private List<RectTransform> pages = new List<RectTransform>();
	private List<GameObject> toggles = new List<GameObject>();
	private Vector2 beginDragPosition = Vector2.zero;
	private Vector2 currentDragPosition = Vector2.zero;
	public float verticalItemHeight;
	private float VerticalitemSpacing;
	private Coroutine verticalItemVisibleCoroutine;
	private int currentPageIndex;
	private bool isReady;

	void Awake()
	{
		if(containVerticalMove)
		{
			mScrollRect.onValueChanged.AddListener(SetPageItemsVisible);
		}
		VerticalitemSpacing = pageSample.gameObject.GetComponent<VerticalLayoutGroup>().spacing;
		// Rows that fit in the viewport, plus two for partly visible rows; e.g. viewport height
		// 1000, item 200 and spacing 10 gives (int)(1000/210)+2 = 6.
		canShowVerticalItemNum = (int)(viewPort.sizeDelta.y / (verticalItemHeight + VerticalitemSpacing)) + 2;
		canShowHorizontalPageNum = (int)(viewPort.sizeDelta.x / pageSample.sizeDelta.x) + 2;
	}

	public void OnBeginDrag(PointerEventData eventData){
		isReady = false;
		beginDragPosition = eventData.position;
		StopAutoScroll ();
	}
	public void OnDrag(PointerEventData eventData){
		currentDragPosition = eventData.position;
		// The axis is decided once per drag, on the first move that differs from the start point;
		// isReady then locks it until the next OnBeginDrag.
		if(!isReady && currentDragPosition!=beginDragPosition){
			float xValue = Mathf.Abs (currentDragPosition.x - beginDragPosition.x);
			float yValue = Mathf.Abs (currentDragPosition.y - beginDragPosition.y);
			// Ties (xValue == yValue) go to the vertical branch.
			if(xValue>yValue)
			{
				if(!mScrollRect.horizontal){
					mScrollRect.vertical = false;
					mScrollRect.horizontal = true;
					mScrollRect.content = horizontalScrollArea;
				}
				isReady = true;
			}
			else
			{
				if(!mScrollRect.vertical){
					mScrollRect.vertical = true;
					mScrollRect.horizontal = false;
					// Vertical scrolling moves the current page itself, so content switches
					// whenever the page changes and a vertical drag starts.
					mScrollRect.content = pages[currentPageIndex];
				}
				isReady = true;
			}
			// The ScrollRect did not receive the pointer's begin-drag itself, so it is replayed
			// here once the axis is known.
			if(isReady){
				mScrollRect.decelerationRate = decelerationRate;
				mScrollRect.OnBeginDrag (eventData);
			}
		}

		if(isReady){
			mScrollRect.OnDrag (eventData);
		}
	}
	public void OnEndDrag(PointerEventData eventData){
		if(isReady){
			mScrollRect.OnEndDrag(eventData);
			if(mScrollRect.horizontal && horizontalMovePage){
				int movePageParam = currentPageIndex;
				// Dragging left (negative x) advances to the next page; dragging right goes back;
				// no x movement re-snaps to the current page.
				if(currentDragPosition.x-beginDragPosition.x<0){
					movePageParam++;
				}else if(currentDragPosition.x-beginDragPosition.x>0){
					movePageParam--;
				}
				// Zero deceleration stops ScrollRect inertia, so only the snap animation moves the
				// strip after release.
				mScrollRect.decelerationRate = 0;
				LocateTargetHorizontalItem (movePageParam, 0, true);
				// OnBeginDrag stopped the auto-scroll coroutine, so it is restarted here when
				// auto-scroll has been enabled.
				if(autoScroll){
					autoScrollCoroutine = StartCoroutine (DoAutoScroll());
				}
			}
		}
		beginDragPosition = Vector2.zero;
		currentDragPosition = Vector2.zero;
	}

	public void SetMaxPageNum(int num){
		pageNum = num;
		pages.Add(pageSample);
		// The first page sits one edge margin from the left; page i sits at
		// (width+pageSpace)*i+eageSpace.
		pageSample.anchoredPosition = new Vector2(pageSample.sizeDelta.x*0+eageSpace,0);
		for(int i=1;i<num;i++){
			GameObject pageObj = Instantiate(pageSample.gameObject,pageSample.parent);
			pages.Add(pageObj.GetComponent<RectTransform>());
			pages[i].anchoredPosition = new Vector2((pageSample.sizeDelta.x+pageSpace)*i+eageSpace,0);
		}
		// Strip width holds num pages, num-1 gaps and two edge margins; e.g. page 600, pageSpace
		// 20, edge 40, 3 pages: 620*3+80-20 = 1920.
		horizontalScrollArea.sizeDelta = new Vector2((pageSample.sizeDelta.x+pageSpace)*num+eageSpace*2-pageSpace,horizontalScrollArea.sizeDelta.y);
		titles.Add(titleSample);
		for(int i=1;i<num;i++){
			GameObject titleObj = Instantiate(titleSample.gameObject,titleSample.transform.parent);
			titles.Add(titleObj.GetComponent<Text>());
		}
		toggles.Add(toggleSample);
		for(int i=1;i<num;i++){
			GameObject toggleObj = GameObject.Instantiate(toggleSample,toggleSample.transform.parent);
			toggles.Add(toggleObj);
		}
		UpdateTogglesLayout (num);
		UpdateTitlesAndToggles();
	}
	public List<RectTransform> GetPages(){
		return pages;
	}
	/// <summary>
	/// The removed page is hidden and moved to the end of the list, then every page is re-laid out
	/// by its new index, so the page objects are reused rather than destroyed.
	/// </summary>
	public void RemovePage(RectTransform page){
		page.gameObject.SetActive (false);
		pages.Remove (page);
		pages.Add (page);
		for(int i=0;i<pages.Count;i++){
			pages [i].anchoredPosition = new Vector2 ((pageSample.sizeDelta.x + pageSpace) * i + eageSpace, 0);
		}
		SetPageNum (pageNum - 1);
		// If the current page was the last one, relocating clamps the index; e.g. 3 pages at index
		// 2, after removal pageNum is 2 and the index becomes 1.
		if(currentPageIndex>=pageNum && pageNum>0){
			LocateTargetHorizontalItem (currentPageIndex, 0, false);
		}
		UpdateTitlesAndToggles ();
	}

	public RectTransform AddPage(){
		return AddPage (pageNum);
	}
	/// <summary>
	/// Inserts a cloned page, title and toggle at index, so the three lists keep matching
	/// positions, then re-lays out every page from its list position.
	/// </summary>
	public RectTransform AddPage( int index){
		GameObject pageObj = Instantiate(pageSample.gameObject,pageSample.parent);
		RectTransform pageRectTrans = pageObj.GetComponent<RectTransform>();
		pages.Insert(index,pageRectTrans);

		GameObject titleObj = Instantiate(titleSample.gameObject,titleSample.transform.parent);
		titles.Insert(index,titleObj.GetComponent<Text>());

		GameObject toggleObj = GameObject.Instantiate(toggleSample,toggleSample.transform.parent);
		toggles.Insert(index,toggleObj);
		for(int i=0;i<pages.Count;i++){
			pages [i].anchoredPosition = new Vector2 ((pageSample.sizeDelta.x + pageSpace) * i + eageSpace, 0);
		}
		SetPageNum (pageNum + 1);
		UpdateTitlesAndToggles ();

		return pageRectTrans;
	}

	/// <summary>
	/// Pages at or beyond num stay in the list but are deactivated, and the strip width is
	/// recomputed to exclude them.
	/// </summary>
	public void SetPageNum(int num){
		pageNum = num;
		for(int i=0;i<pages.Count;i++){
			if(i<num){
				pages[i].gameObject.SetActive(true);
			}else{
				pages[i].gameObject.SetActive(false);
			}
		}
		horizontalScrollArea.sizeDelta = new Vector2((pageSample.sizeDelta.x+pageSpace)*num+eageSpace*2-pageSpace,horizontalScrollArea.sizeDelta.y);
		UpdateTogglesLayout (num);
		if(containVerticalMove){
			SetPageItemsVisible (Vector2.zero);
		}
	}

	/// <summary>
	/// Only the current page's title is shown; toggles are active for the first pageNum pages, and
	/// the first child of the current toggle marks the selection.
	/// </summary>
	protected void UpdateTitlesAndToggles(){
		if(titles.Count > 0){
			for(int i=0;i<titles.Count;i++){
				titles[i].gameObject.SetActive(false);
			}
			titles[currentPageIndex].gameObject.SetActive(true);
		}
		for(int i=0;i<toggles.Count;i++){
			toggles[i].transform.GetChild(0).gameObject.SetActive(false);
			toggles[i].SetActive(false);
		}
		for(int i=0;i<pageNum;i++){
			toggles [i].SetActive (true);
		}
		toggles[currentPageIndex].transform.GetChild(0).gameObject.SetActive(true);
	}
	public void UpdateTogglesLayout(int num){
		int i;
		for(i=0;i<toggles.Count;i++){
			if(i<num){
				toggles[i].SetActive(true);
			}else{
				toggles[i].transform.GetChild(0).gameObject.SetActive(false);
				toggles[i].SetActive(false);
			}
		}
		float totalWidth;
		float toggleImgWidth = toggleSample.GetComponent<RectTransform> ().sizeDelta.x;
		// Each toggle takes 1.5 widths plus 0.2 width between toggles; e.g. toggle 20, num 3: 90+8
		// = 98.
		totalWidth = toggleImgWidth * 1.5f * num + toggleImgWidth * 0.2f * (num - 1);
		float borderWidth = togglesLayout.transform.GetComponent<RectTransform> ().sizeDelta.x;
		// The cast happens before the division, so this is integer halving; with a border of 300
		// and total 98, each side gets 202/2 = 101.
		togglesLayout.padding.left = (int)(borderWidth - totalWidth) / 2;
		togglesLayout.padding.right = (int)(borderWidth - totalWidth) / 2;
	}

	/// <summary>
	/// Scroll offset is the row pitch times index, or times (index-space) to leave space rows
	/// above; e.g. pitch 210, index 5, space 2 gives 630, then capped at page height minus viewport
	/// height when that is positive.
	/// </summary>
	public void LocateTargetVerticalItem(int index,int space,bool playAnim,bool longer = false){
		float pos = 0;
		if(index<0){
			index = 0;
		}
		float maxLocateFix = pages[currentPageIndex].sizeDelta.y - viewPort.sizeDelta.y;
		pos = (verticalItemHeight + VerticalitemSpacing) * index;
		if(index>0 && space!=0){
			pos = (verticalItemHeight + VerticalitemSpacing)*(index - space);
		}
		if(pos>maxLocateFix && maxLocateFix>0){
			pos = maxLocateFix;
		}

		if(playAnim){
			StartCoroutine(MoveVerticalItemAnim(pages[currentPageIndex],pages[currentPageIndex].anchoredPosition.y, pos,longer));
		}else{
			pages[currentPageIndex].anchoredPosition = new Vector2(pages[currentPageIndex].anchoredPosition.x,pos);
			SetPageItemsVisible (Vector2.zero);
		}
	}
	/// <summary>
	/// Moves linearly in chunkNum equal steps and yields after every second step, so 10 steps span
	/// about 5 frames; each step refreshes row visibility.
	/// </summary>
	IEnumerator MoveVerticalItemAnim(RectTransform transform ,float locateFrom, float locatTo ,bool longer){
		float deltaPos = locatTo - locateFrom;
		int chunkNum = 10;
		if(longer){
			chunkNum = 25;
		}
		for(int i=1;i<=chunkNum;i++){
			transform.anchoredPosition = new Vector2 (transform.anchoredPosition.x,locateFrom + deltaPos / chunkNum * i);
			SetPageItemsVisible (Vector2.zero);
			if(i%2==0){
				yield return null;
			}
		}
	}

	/// <summary>
	/// Index is clamped to the active pages, and the offset is page pitch times index, capped at
	/// the strip's scrollable width.
	/// </summary>
	public void LocateTargetHorizontalItem(int index,int space,bool playAnim,bool longer = false){
		if(index<0){
			index = 0;
		}
		if(index>=pageNum){
			index = pageNum-1;
		}
		float maxLocateFix = horizontalScrollArea.sizeDelta.x - viewPort.sizeDelta.x;
		float locationParam;
		locationParam = (pageSample.sizeDelta.x + pageSpace) * index;
		if(index>0 && space!=0){
			locationParam = (pageSample.sizeDelta.x + pageSpace)*(index - space);
		}
		if(locationParam>maxLocateFix){
			locationParam = maxLocateFix;
		}

		// Middle pages are shifted back by half the viewport width left over, so they appear
		// centred; e.g. viewport 800, page 600, edge 40: (800-600-80)*0.5 = 60.
		if(index>0 && index < pageNum-1){
			locationParam -= (viewPort.sizeDelta.x-pageSample.sizeDelta.x-2*eageSpace)*0.5f;
		}

		if(playAnim){
			// The strip moves left to show later pages, hence the negated offset.
			StartCoroutine(MoveHorizontalItemAnim(horizontalScrollArea,horizontalScrollArea.anchoredPosition.x, -locationParam,longer));
		}else{
			horizontalScrollArea.anchoredPosition = new Vector2(-locationParam,horizontalScrollArea.anchoredPosition.y);
		}
		// The index is updated at once, before any animation finishes.
		currentPageIndex = index;
		UpdateTitlesAndToggles();
	}
	IEnumerator MoveHorizontalItemAnim(RectTransform transform ,float locateFrom, float locatTo ,bool longer){
		float deltaPos = locatTo - locateFrom;
		int chunkNum = 10;
		if(longer){
			chunkNum = 25;
		}
		for(int i=1;i<=chunkNum;i++){
			transform.anchoredPosition = new Vector2(locateFrom + deltaPos / chunkNum * i,transform.anchoredPosition.y);
			if(i%2==0){
				yield return null;
			}
		}
	}

	/// <summary>
	/// The argument is unused; the Vector2 signature lets this method be added as an onValueChanged
	/// listener. Restarting the coroutine keeps a single refresh pending.
	/// </summary>
	protected void SetPageItemsVisible(Vector2 pos){
		if(verticalItemVisibleCoroutine != null){
			StopCoroutine (verticalItemVisibleCoroutine);
		}
		verticalItemVisibleCoroutine = StartCoroutine (DoSetPageItemsVisible());
	}
	IEnumerator DoSetPageItemsVisible()
	{
		float itemDeltaHeight = VerticalitemSpacing + verticalItemHeight;
		if(itemDeltaHeight <= 0)
		{
			// Fallback row pitch used when the configured height plus spacing is not positive.
			itemDeltaHeight = 200f + 10f;
		}
		// First row shown is the page's scroll offset divided by the pitch; e.g. y 650, pitch 210
		// gives 3, so with 6 showable rows, rows 3 to 8 are shown and all others hidden.
		int firstShowIndex = (int)(pages[currentPageIndex].anchoredPosition.y / itemDeltaHeight);
		if(firstShowIndex<0){
			firstShowIndex = 0;
		}
		for(int i=0;i<firstShowIndex;i++){
			GameObject item = pages[currentPageIndex].GetChild(i).gameObject;
			item.transform.GetChild(0).gameObject.SetActive(false);
		}
		for(int i=firstShowIndex;i<pages[currentPageIndex].childCount;i++){
			if(i<firstShowIndex+canShowVerticalItemNum){
				GameObject item = pages[currentPageIndex].GetChild(i).gameObject;
				item.transform.GetChild(0).gameObject.SetActive(true);
			}else{
				GameObject item = pages[currentPageIndex].GetChild(i).gameObject;
				item.transform.GetChild(0).gameObject.SetActive(false);
			}
		}
		yield return null;
	}

	// 自动播放界面
	private bool autoScroll;
	private float autoScrollTime;
	private bool autoScrollOrder;
	Coroutine autoScrollCoroutine;
	/// <summary>
	/// Enables auto-scroll and starts the page cycling with the given delay in seconds;
	/// autoScrollOrder true means forward.
	/// </summary>
	public void StartAutoScroll(float time ){
		autoScroll = true;
		autoScrollTime = time;
		autoScrollOrder = true;
		autoScrollCoroutine = StartCoroutine (DoAutoScroll());
	}
	IEnumerator DoAutoScroll(){
		while(true){
			yield return new WaitForSeconds(autoScrollTime);
			// Direction flips at either end, so 3 pages cycle 0,1,2,1,0,1 and so on.
			if(autoScrollOrder && currentPageIndex+1 >= pageNum){
				autoScrollOrder = false;
			}else if(!autoScrollOrder && currentPageIndex-1<0){
				autoScrollOrder = true;
			}
			int desPageIndex = currentPageIndex;
			if(autoScrollOrder){
				desPageIndex ++;
			}else{
				desPageIndex --;
			}
			// The move uses the longer 25-step animation.
			mScrollRect.decelerationRate = 0;
			LocateTargetHorizontalItem (desPageIndex, 0, true,true);
		}
	}
	/// <summary>
	/// Only the coroutine is stopped; autoScroll stays set, so OnEndDrag resumes cycling after a
	/// drag.
	/// </summary>
	public void StopAutoScroll(){
		if(autoScrollCoroutine!=null){
			StopCoroutine (autoScrollCoroutine);
		}
	}
}
