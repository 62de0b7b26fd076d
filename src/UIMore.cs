/*
 * Lists promoted apps from AdRewardBoard as rows on one scroll page. Awake pre-builds 30 rows.
 * BeforeShow hides the banner and the other active dialogs, resizes the rows to the reward list
 * and fills them over several frames. CloseWindow restores exactly the dialogs that BeforeShow
 * hid, along with the banner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIMore : UIFloatDialog
{
	public UIScrollRectController mScrollController;
	private List<UIMoreListItem> moreItemList = new List<UIMoreListItem>();
	protected List<UIDialog> uiDialogs = new List<UIDialog>();
	public int rewardRate;

	void Awake()
	{
		mScrollController.SetMaxPageNum(1);
		CreateMoreItem();
	}

	protected override void BeforeShow()
	{
		Singleton<AdSdk>.Instance.HideBanner();
		// Without the includeInactive flag only active dialogs are returned, so dialogs already
		// hidden stay hidden after closing.
		UIDialog[] activeDialogs = GameObject.Find("Canvas").GetComponentsInChildren<UIDialog>();
		uiDialogs.Clear();
		for (int i = 0; i < activeDialogs.Length; ++i)
		{
			if (activeDialogs[i] == this)
			{
				continue;
			}
			activeDialogs[i].gameObject.SetActive(false);
			uiDialogs.Add(activeDialogs[i]);
		}

		UpdateItemNum();
		UpdateItemState();
		mScrollController.SetPageNum(1);
		mScrollController.LocateTargetHorizontalItem(0, 0, false);
		mScrollController.LocateTargetVerticalItem(0, 0, false);
	}

	public void CreateMoreItem()
	{
		for (int i = 0; i < 30; ++i)
		{
			UIMoreListItem moreItem = UIMoreListItem.Create(mScrollController.GetPages()[0].transform);
			moreItemList.Add(moreItem);
		}
	}

	public void UpdateItemNum()
	{
		List<AdRewardSave> adRewardList = Singleton<AdRewardBoard>.Instance.GetAdRewardList();
		// Rows are trimmed from the end or added until the counts match. With 30 rows and 12
		// rewards, 18 rows are destroyed.
		if (moreItemList.Count > adRewardList.Count)
		{
			int removeCnt = moreItemList.Count - adRewardList.Count;
			for (int i = 0; i < removeCnt; ++i)
			{
				Destroy(moreItemList[moreItemList.Count - 1].gameObject);
				moreItemList.RemoveAt(moreItemList.Count - 1);
			}
		}
		else if (moreItemList.Count < adRewardList.Count)
		{
			int moreItemNum = adRewardList.Count - moreItemList.Count;
			for (int i = 0; i < moreItemNum; ++i)
			{
				UIMoreListItem moreItem = UIMoreListItem.Create(mScrollController.GetPages()[0].transform);
				moreItemList.Add(moreItem);
			}
		}
	}

	public void UpdateItemState()
	{
		StartCoroutine(AsyncUpdateItemState());
	}

	IEnumerator AsyncUpdateItemState()
	{
		if (rewardRate == 0)
		{
			// A zero rate is treated as 1.
			rewardRate = 1;
		}
		List<AdRewardSave> adRewardList = Singleton<AdRewardBoard>.Instance.GetAdRewardList();
		for (int i = 0; i < adRewardList.Count; ++i)
		{
			// The guard covers rows removed by a click while this coroutine is still running.
			if (i < moreItemList.Count)
			{
				moreItemList[i].SetRate(rewardRate);
				moreItemList[i].ShowState(adRewardList[i]);
			}
			// Yields after every third row (indexes 2, 5, 8...), spreading the texture loads over
			// frames.
			if ((i + 1) % 3 == 0)
			{
				yield return null;
			}
		}
	}

	public void RemoveItem(UIMoreListItem item)
	{
		if (moreItemList.Contains(item))
		{
			moreItemList.Remove(item);
		}
	}

	public override void DoClose()
	{
		// Closing is ignored while a child float dialog is still open.
		if (floatSonDialog.Count > 0)
		{
			return;
		}
		CloseWindow();
	}

	public void CloseWindow()
	{
		for (int i = 0; i < uiDialogs.Count; ++i)
		{
			uiDialogs[i].gameObject.SetActive(true);
		}
		Singleton<AdSdk>.Instance.ShowBanner();
		Close();
	}

	protected override void DoAfterClose()
	{
		if (afterCloseCallback != null)
		{
			afterCloseCallback();
			// Cleared after use so the callback runs only once per close.
			afterCloseCallback = null;
		}
		AfterClose();

		gameObject.SetActive(false);
	}

	void OnApplicationPause()
	{
		Debug.Log("UIMore OnResume");
		// Reward states are re-read first, since installs can change while the app is in the
		// background, and then each row is redrawn from its stored save.
		Singleton<AdRewardBoard>.Instance.RefreshAllState();
		for (int i = 0; i < moreItemList.Count; ++i)
		{
			moreItemList[i].RefreshState();
		}
	}
}
