/*
 * Drives a paged tutorial where each page plays its own animation from mAnimations, indexed by
 * mPageIndex. Swipes through the scroll page move the index via its callbacks; the continue button
 * advances a page or closes the dialog on the last one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGuide : UIFloatDialog
{
    public ScrollPage mScrollPage;
    public List<Animation> mAnimations;
    private int mPageIndex;

    private void Start()
    {
        // Swipe callbacks keep mPageIndex in step with the scroll page and play that page's
        // animation.
        mScrollPage.mLastPageCallback = new Callback(() =>
        {
            mPageIndex--;
            PlayAnimation(mAnimations[mPageIndex]);
        });
        mScrollPage.mNextPageCallback = new Callback(() =>
        {
            mPageIndex++;
            PlayAnimation(mAnimations[mPageIndex]);
        });
    }

    protected override void BeforeShow()
    {
        // Each show restarts at the first page.
        mPageIndex = 0;
        mScrollPage.GoBackToZero();
    }

    protected override void AfterShow()
    {
        PlayAnimation(mAnimations[mPageIndex]);
    }

    public void ClickContinue()
    {
        // NextPage returning false means the last page was reached, so the guide closes.
        if (!mScrollPage.NextPage())
        {
            DoClose();
        }
        else
        {
            mPageIndex++;
            PlayAnimation(mAnimations[mPageIndex]);
        }
    }
}
