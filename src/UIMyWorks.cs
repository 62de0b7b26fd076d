/*
 * Shows the player's saved works as a scrolling list of paint items, newest first, built lazily.
 * Awake loads the saved level names, creates up to six items, and listens for scroll changes. When
 * the view nears the bottom, a coroutine adds the next ten, yielding every five. Item i shows
 * entry Count-1-i of the name list. mIsCreating stops batches from overlapping. BeforeShow reloads
 * the list, puts newly added works at the top, and then replaces the stored names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMyWorks : UIDialog
{
	public ScrollRect mScroll;

	public Transform mParent;

	private List<string> mMyWorksData = new List<string>();

	private List<UIPaintImageItem> mPaintImageItems = new List<UIPaintImageItem>();

	private bool mIsCreating;

	private void Awake()
	{
		this.mMyWorksData = Singleton<DataLevel>.Instance.LoadMyWorkLevels();
		this.PreCreatePartItems();
		this.mScroll.onValueChanged.AddListener(delegate(Vector2 pos)
		{
			this.ScrollCreatePartItems(pos);
		});
	}

	private void PreCreatePartItems()
	{
		this.mIsCreating = true;
		for (int i = 0; i < this.mMyWorksData.Count && i < 6; i++)
		{
			// Reverse index: with 8 works, item 0 loads entry 7, the newest.
			int index = this.mMyWorksData.Count - 1 - i;
			DataLevelSave dataLevelSave = Singleton<DataLevel>.Instance.LoadLevel(this.mMyWorksData[index]);
			UIPaintImageItem item = UIPaintImageItem.Create(this.mParent, dataLevelSave.fileName, (int)dataLevelSave.levelType, 0, new Callback(this.ItemClick));
			item.StartUpdate(0f);
			this.mPaintImageItems.Add(item);
		}
		this.mIsCreating = false;
	}

	private void ScrollCreatePartItems(Vector2 pos)
	{
		if (this.mIsCreating)
		{
			return;
		}
		// Normalized position 0 is the bottom, so this fires in the lowest fifth of the scroll
		// range.
		if (this.mScroll.verticalNormalizedPosition <= 0.2f)
		{
			base.StartCoroutine(this.CreatePartItems());
		}
	}

	private IEnumerator CreatePartItems()
	{
		this.mIsCreating = true;
		int createdCount = this.mPaintImageItems.Count;
		// Continues from the item count, e.g. 6 items created and 30 works gives items 6 to 15.
		for (int i = createdCount; i < this.mMyWorksData.Count && i < createdCount + 10; i++)
		{
			int index = this.mMyWorksData.Count - 1 - i;
			DataLevelSave dataLevelSave = Singleton<DataLevel>.Instance.LoadLevel(this.mMyWorksData[index]);
			UIPaintImageItem item = UIPaintImageItem.Create(this.mParent, dataLevelSave.fileName, (int)dataLevelSave.levelType, 0, new Callback(this.ItemClick));
			this.mPaintImageItems.Add(item);
			// Waits a frame after every fifth item to spread the loading work.
			if ((i + 1) % 5 == 0)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		this.mIsCreating = false;
	}

	protected override void BeforeShow()
	{
		List<string> myWorksData = Singleton<DataLevel>.Instance.LoadMyWorkLevels();
		// Only growth is handled; new names are taken as appended at the end, and each new item is
		// moved to the top, so the last one created ends up first.
		if (myWorksData.Count > this.mMyWorksData.Count)
		{
			// Scrolls to the top, where new items appear.
			this.mScroll.verticalNormalizedPosition = 1f;
			this.mIsCreating = true;
			for (int i = this.mMyWorksData.Count; i < myWorksData.Count; i++)
			{
				DataLevelSave dataLevelSave = Singleton<DataLevel>.Instance.LoadLevel(myWorksData[i]);
				UIPaintImageItem item = UIPaintImageItem.Create(this.mParent, dataLevelSave.fileName, (int)dataLevelSave.levelType, 0, new Callback(this.ItemClick));
				item.transform.SetAsFirstSibling();
				this.mPaintImageItems.Add(item);
			}
			this.mIsCreating = false;
		}
		this.mMyWorksData.Clear();
		this.mMyWorksData.AddRange(myWorksData);
	}

	protected override void AfterShow()
	{
		if (Singleton<AdSdk>.Instance.GetVideoSwitch())
		{
			Singleton<AdSdk>.Instance.ShowSwitchMenuVideo();
		}
	}

	private void ItemClick()
	{
		// Shows loading, prepares the game, then hands over to the 3D game dialog and closes both
		// this dialog and the loader.
		UIControl.gUIControl.Loading(delegate
		{
			UIControl.gUIControl.PreStartGame(delegate
			{
				this.SetSonDialog(UIControl.gUIControl.ui3DGame);
				this.Close(true);
				UIControl.gUIControl.uiLoading.Close(true);
			});
		});
	}

	public void ShowLibrary()
	{
		base.JumpTo(UIControl.gUIControl.uiLibrary);
	}

	public void ShowImport()
	{
		base.JumpTo(UIControl.gUIControl.uiImport);
	}

	public void ShowOption()
	{
		base.JumpTo(UIControl.gUIControl.uiOption);
	}

	public override void DoClose()
	{
	}
}
