/*
 * Builds a gallery row for one category that shows up to five picture thumbnails and opens the
 * full level list when clicked. CreateItems makes the thumbnails from category data; SetItems
 * re-parents an existing item list, keeping the first five visible and parking the rest hidden.
 * OnClick hands this row's data to the level dialog through its before-show callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGalleryItem : MonoBehaviour
{
    public Image mImage;
    public Text mTitle;
    public Transform mShowParent;
    public Transform mHideParent;
    public HorizontalScrollControl mHorizontalScroll;

    private List<DataPics> mDataPics = new List<DataPics>();
    private string mCategoryNmae;
    private List<List<string>> mLevels;
    private Callback mClickCallback;
    private Callback mPaintItemClickCallback;

    private List<UIPaintImageItem> mPaintImageItems = new List<UIPaintImageItem>();
    
    public static UIGalleryItem Create(Transform parent, string category, Callback click)
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/UIGalleryItem")) as GameObject;
        obj.transform.SetParent(parent);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        UIGalleryItem item = obj.GetComponent<UIGalleryItem>();
        item.mCategoryNmae = category;
        item.mTitle.text = category;
        item.mLevels = Singleton<DataLevelCsv>.Instance.GetLevels(0);
        item.mClickCallback = click;
        return item;
    }

    public void SetIcon(Sprite sprite)
    {
        mImage.sprite = sprite;
        mImage.SetNativeSize();
    }

    public List<UIPaintImageItem> CreateItems(Callback itemClick)
    {
        mPaintItemClickCallback = itemClick;
        // The category named "New" reads the new-pictures list rather than a named category.
        if (mCategoryNmae == "New")
        {
            mDataPics = Singleton<DataManager>.Instance.GetNewPics();
        }
        else
        {
            mDataPics = Singleton<DataManager>.Instance.GetCategoryPics(mCategoryNmae);
        }
        // Only the first five entries are considered and only those with show equal to 1 become
        // items, so fewer than five may appear.
        for (int i = 0; i < mDataPics.Count && i < 5; i++)
        {
            if (mDataPics[i].show == 1)
            {
                UIPaintImageItem item = UIPaintImageItem.Create(
                    mShowParent, mDataPics[i].pic_id, mDataPics[i].type, mDataPics[i].timestamp, itemClick);
                mPaintImageItems.Add(item);
            }
        }
        return mPaintImageItems;
    }

    /// <summary>
    /// Items past the fifth are moved under the hidden parent and deactivated; all get the click
    /// callback stored by CreateItems, so that call must come first.
    /// </summary>
    public void SetItems(List<UIPaintImageItem> paintImageItems)
    {
        mPaintImageItems = paintImageItems;
        for (int i = 0; i < mPaintImageItems.Count && i < 5; i++)
        {
            mPaintImageItems[i].transform.SetParent(mShowParent);
            mPaintImageItems[i].SetClickCallback(mPaintItemClickCallback);
        }
        for (int i = 5; i < mPaintImageItems.Count; i++)
        {
            mPaintImageItems[i].transform.SetParent(mHideParent);
            mPaintImageItems[i].SetClickCallback(mPaintItemClickCallback);
            mPaintImageItems[i].gameObject.SetActive(false);
        }
    }

    public void SetVerticalScroll(VerticalScrollControl vertical)
    {
        mHorizontalScroll.verticalScroll = vertical;
    }

    public void OnClick()
    {
        // The before-show callback is set before the click callback runs, so it is in place if
        // that callback shows the level dialog.
        UIControl.gUIControl.uiLevel.beforeShowCallback = new Callback(() =>
        {
            UIControl.gUIControl.uiLevel.SetItems(this, mDataPics, mPaintImageItems);
        });
        if (mClickCallback != null)
        {
            mClickCallback();
        }
    }
}
