/*
 * Shows the paint items of one gallery tile. SetItems borrows the tile's existing items by moving
 * them into this scroll view and redirecting their clicks. It then creates items for the remaining
 * pictures whose show flag is 1. On close, the same list is handed back to the tile through
 * SetItems. After showing, a video ad plays when the ad switch is on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILevel : UIDialog
{
    public ScrollRect mScroll;
    public Transform mParent;
    private UIGalleryItem mGalleryItem;
    private List<UIPaintImageItem> mPaintImageItems = new List<UIPaintImageItem>();
    protected override void BeforeShow()
    {
    }

    protected override void AfterShow()
    {
        if (AdSdk.Instance.GetVideoSwitch())
        {
            AdSdk.Instance.ShowSwitchMenuVideo();
        }
    }
    public override void DoClose()
    {
        // Closing is refused while a floating child dialog is open.
        if (floatSonDialog.Count != 0)
        {
            return;
        }
        // The callback is set before Close so the items go back to the gallery tile once this
        // dialog has closed.
        afterCloseCallback = () =>
        {
            mGalleryItem.SetItems(mPaintImageItems);
        };
        this.Close();
    }

    public void SetItems(UIGalleryItem galleryItem, List<DataPics> dataPics, List<UIPaintImageItem> paintImageItems)
    {
        mScroll.verticalNormalizedPosition = 1.0f;
        mGalleryItem = galleryItem;
        // The caller's list object is kept rather than copied, so items added below also appear in
        // the list the tile passed in.
        mPaintImageItems = paintImageItems;
        for (int i = 0; i < mPaintImageItems.Count; i++)
        {
            mPaintImageItems[i].gameObject.SetActive(true);
            mPaintImageItems[i].transform.SetParent(mParent);
            mPaintImageItems[i].SetClickCallback(ItemClick);
        }

        // Creation starts at the number of items already borrowed, so those are taken to stand for
        // the first entries of dataPics. With 4 items and 10 pictures, indices 4..9 are checked
        // and only those with show == 1 become items.
        for (int i = mPaintImageItems.Count; i < dataPics.Count; i++)
        {
            if (dataPics[i].show == 1)
            {
                UIPaintImageItem item = UIPaintImageItem.Create(mParent, dataPics[i].pic_id, dataPics[i].type, dataPics[i].timestamp, ItemClick);
                mPaintImageItems.Add(item);
            }
        }
    }
    private void ItemClick()
    {
        UIControl.gUIControl.Loading(() =>
        {
            UIControl.gUIControl.PreStartGame(() =>
            {
                SetSonDialog(UIControl.gUIControl.ui3DGame);
                this.Close();
                UIControl.gUIControl.uiLoading.Close();
            });

        });
    }

    public void ShowMyWorks()
    {
        // Each button registers its target as the child dialog before this one closes.
        SetSonDialog(UIControl.gUIControl.uiMyWorks);
        this.Close();
    }

    public void ShowImport()
    {
        SetSonDialog(UIControl.gUIControl.uiImport);
        this.Close();
    }

    public void ShowOption()
    {
        SetSonDialog(UIControl.gUIControl.uiOption);
        this.Close();
    }
}
