/*
 * Dialog that borrows paint items from a banner. SetItems reparents them under this list and
 * routes their clicks here, and closing hands them back to the banner in the after-close callback.
 * Clicking an item shows loading, prepares the game, attaches the 3D game view as a son dialog,
 * then closes this dialog and the loading view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UITopicLibrary : UIDialog
{
	public Text mTitle;
	public ScrollRect mScroll;
	public Transform mParent;

	private UIBannerItem mBannerItem;
	private List<UIPaintImageItem> mPaintImageItems = new List<UIPaintImageItem>(); 

	protected override void BeforeShow()
	{
	}

	
	protected override void AfterShow()
	{
		if (Singleton<AdSdk>.Instance.GetVideoSwitch())
		{
			Singleton<AdSdk>.Instance.ShowSwitchMenuVideo();
		}
	}

	public override void DoClose()
	{
		// Closing is refused while any float son dialog is open.
		if(floatSonDialog.Count > 0)
		{
			return;
		}
		
		afterCloseCallback = delegate()
		{
			mBannerItem.SetItems(mPaintImageItems);
		};
		Close(true);
	}

	public void SetTitle(string title)
	{
		mTitle.text = title;
	}


	public void SetItems(UIBannerItem bannerItem, List<UIPaintImageItem> paintImageItems)
	{
		// Reset the scroll to the top, since a normalized position of 1 is the top of a vertical
		// ScrollRect.
		mScroll.verticalNormalizedPosition = 1;
		mBannerItem = bannerItem;
		mPaintImageItems = paintImageItems;
		for (int i = 0; i < mPaintImageItems.Count; i++)
		{
			mPaintImageItems[i].gameObject.SetActive(true);
			mPaintImageItems[i].transform.SetParent(mParent);
			mPaintImageItems[i].SetClickCallback(ItemClick);
		}
	}

	void ItemClick()
	{
		UIControl.gUIControl.Loading(delegate()
		{
			UIControl.gUIControl.PreStartGame(delegate()
			{
				SetSonDialog(UIControl.gUIControl.ui3DGame);
				Close(true);
				UIControl.gUIControl.uiLoading.Close(true);
			});
		});
	}
}
