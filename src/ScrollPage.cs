/*
 * Snaps a horizontal ScrollRect to whole pages, one page per active child of its content. Update
 * rebuilds the list of normalized page positions when the active child count changes. It also
 * eases the scroll toward targethorizontal while no drag is in progress, clamps the position to
 * 0..1 and shows the toggle of the current page. Drag events, SetCurrentPage and NextPage only
 * change targethorizontal, and Update does the movement.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollPage : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    ScrollRect rect;
    public GameObject[] ui_Point ;
    float targethorizontal = 0;
    bool isDrag = false;
    float startime;
    public float smooting = 8;
    /// <summary>
    /// Normalized scroll position of each page. The current page is found by exact equality with
    /// targethorizontal.
    /// </summary>
    List<float> pages = new List<float>();
    float delay = 0.1f; //防止数据乱     

    public GameObject[] ui_Toggle;

    public Callback mLastPageCallback { get; set; }
    public Callback mNextPageCallback { get; set; }


    void Start()
    {
        rect = this.transform.GetComponent<ScrollRect>();// getcomponet很耗性能，但是就这一次

        GoBackToZero();
        startime = Time.time;
    }

    void Update()
    {
        if (Time.time < startime + delay)
        {
            return;
        }

        UpdatePages();

        if (!isDrag && pages.Count > 0)
        {
            rect.horizontalNormalizedPosition = Mathf.Lerp(rect.horizontalNormalizedPosition, targethorizontal, Time.deltaTime * smooting);  //在网页不设计在固定的宽高度会导致切换页面的滑动速度不同
        }

        if (rect.horizontalNormalizedPosition > 1)
        {
            rect.horizontalNormalizedPosition = 1;
        }
        else if (rect.horizontalNormalizedPosition < 0)
        {
            rect.horizontalNormalizedPosition = 0;
        }

        UpdateTogglesState();
    }


    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;

        int currentPageIndex = 0;
        int targetPageIndex = 0;

        for (int page = 0; page < pages.Count; page++)
        {
            if (targethorizontal == pages[page])
            {
                currentPageIndex = page;
                break;
            }
        }

        float posx = rect.horizontalNormalizedPosition;

        // Signed distance of the release point from the current page. A positive value means the
        // content was dragged toward a later page.
        float currentPagePos = posx - pages[currentPageIndex];

        // A null eventData, as sent by UpdatePages, keeps the current page. For example, with 3
        // pages spaced 0.5, releasing at 0.51 from page 1 gives 0.01, above the 0.005 threshold,
        // so the target becomes page 2 and mNextPageCallback runs.
        if (eventData != null && CanMove(currentPagePos))
        {
            if (currentPagePos > 0)
            {
                targetPageIndex = currentPageIndex + 1;
                if (mNextPageCallback != null)
                {
                    mNextPageCallback();
                }
            }
            else if (currentPagePos < 0)
            {
                targetPageIndex = currentPageIndex - 1;
                if (mLastPageCallback != null)
                {
                    mLastPageCallback();
                }
            }
        }
        else
        {
            targetPageIndex = currentPageIndex;
        }

        targethorizontal = pages[targetPageIndex];
    }


    void UpdatePages()
    {
        var childCount = rect.content.childCount;
        int activeCount = 0;
        for (int i = 0; i < childCount; i++)
        {
            if (rect.content.GetChild(i).gameObject.activeSelf)
            {
                activeCount++;
            }
        }

        childCount = activeCount;

        // When the count changes, OnEndDrag(null) keeps the target if it equals a position in the
        // new list, or resets it to page 0. Going from 3 pages (target 0.5) to 4 pages (0, 1/3,
        // 2/3, 1) resets to page 0. With no active children the old list is kept.
        if (pages.Count != childCount)
        {
            if (childCount != 0)
            {
                pages.Clear();

                for (int i = 0; i < childCount; i++)
                {
                    float page = 0;
                    if (childCount != 1)
                    {
                        // Page i sits at i/(N-1); for example, 5 pages give 0, 0.25, 0.5, 0.75 and
                        // 1, and a single page sits at 0.
                        page = i * 1 / (float)(childCount - 1);//计算每页的比例 1 ： 1  2 : 1  3 ； 1/3  4：1/4  5：1/5
                    }
                    pages.Add(page); //跳转页面时用
                }
            }
            OnEndDrag(null);
        }
    }



    /// <summary>
    /// Needs at least as many toggles as pages. All toggles are hidden, then only the one at the
    /// current page index is shown.
    /// </summary>
    public void UpdateTogglesState()
    {
        for(int i = 0; i < ui_Toggle.Length; i ++)
        {
            ui_Toggle[i].SetActive(false);
        }

        for(int i = 0; i < pages.Count; i ++)
        {
            if(targethorizontal == pages[i])
            {
                ui_Toggle[i].SetActive(true);
                break;
            }
        }

    }

    /// <summary>
    /// 回到原点
    /// </summary>
    public void GoBackToZero()
    {
        rect.horizontalNormalizedPosition = 0;
        SetCurrentPage(0);
    }

    public void SetCurrentPage(int index)
    {
        // Fetches the ScrollRect here so the method works even when called before Start has run.
        rect = this.transform.GetComponent<ScrollRect>();
        UpdatePages();//先更新
        if (pages.Count == 0)
        {
            return;
        }
        // An index past the end selects the last page.
        if (index >= pages.Count)
        {
            index = pages.Count - 1;
        }
        targethorizontal = pages[index];
    }

    public bool NextPage()
    {
        UpdatePages();
       

        int currentPageIndex = 0;
        for (int page = 0; page < pages.Count; page++)
        {
            if (targethorizontal == pages[page])
            {
                currentPageIndex = page;
                break;
            }
        }

        // Returns false on the last page. Unlike a drag, no page callback is raised.
        if (currentPageIndex >= pages.Count - 1)
        {
            return false;
        }

        targethorizontal = pages[currentPageIndex + 1];

        return true;
    }


    bool CanMove(float xPosDiff)
    {
        if (pages.Count == 1)
        {
            return false;
        }

        // Page spacing is 1/(N-1), and a move counts once it reaches 1% of that; for example,
        // 0.005 for 3 pages.
        float oneMove = pages[1] - pages[0];

        if (Mathf.Abs(xPosDiff) >= oneMove * 0.01f)
        {
            return true;
        }

        return false;
    }
}
