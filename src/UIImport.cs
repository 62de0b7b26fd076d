/*
 * Lists saved camera-work levels as paint items, newest first, and creates them in batches. Awake
 * caches the level list and builds up to five items, then scrolling near the bottom starts a
 * coroutine that adds ten more. BeforeShow reloads the list and inserts any levels past the cached
 * count near the top. mIsCreating stops a new batch from starting while one is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIImport : UIDialog
{
    public ScrollRect mScroll;
    public Transform mParent;

    private bool mIsCreating;
    private List<string> mCameraWorksData = new List<string>();
    private List<UIPaintImageItem> mPaintImageItems = new List<UIPaintImageItem>();


    void Awake()
    {
        mCameraWorksData = DataLevel.Instance.LoadCameraWorkLevels();
        PreCreatePartItems();

        mScroll.onValueChanged.AddListener(ScrollCreatePartItems);
    }

    private void PreCreatePartItems()
    {
        mIsCreating = true;
        // The loop reads from the end of the list so the newest level comes first. With 8 levels,
        // i = 0..4 reads indices 7, 6, 5, 4, 3.
        for (int i = 0; i < mCameraWorksData.Count && i < 5; i++)
        {
            int reverseIndex = mCameraWorksData.Count - 1 - i;
            DataLevelSave saveLevel = DataLevel.Instance.LoadLevel(mCameraWorksData[reverseIndex]);
            var tempItem = UIPaintImageItem.Create(mParent, saveLevel.fileName, (int)saveLevel.levelType, 0, ItemClick);
            // Only these first items get StartUpdate(0.0f); items from later batches do not.
            tempItem.StartUpdate(0.0f);
            mPaintImageItems.Add(tempItem);
        }
        mIsCreating = false;
    }

    private void ScrollCreatePartItems(Vector2 pos)
    {
        if (mIsCreating)
        {
            return;
        }
        // A vertical normalized position of 0 is the bottom of a ScrollRect, so this fires in the
        // lowest 20% of the scroll range.
        if (mScroll.verticalNormalizedPosition <= 0.2f)
        {
            StartCoroutine(CreatePartItems());
        }
    }

    private IEnumerator CreatePartItems()
    {
        mIsCreating = true;
        // The batch resumes at the number of items already made and keeps walking backward. With 5
        // made and 30 levels, i = 5..14 reads indices 24 down to 15. It yields a frame after i = 9
        // and i = 14, and mIsCreating stays true across those yields.
        int step = mPaintImageItems.Count;
        for (int i = step; i < mCameraWorksData.Count && i < step + 10; i++)
        {
            int reverseIndex = mCameraWorksData.Count - 1 - i;
            DataLevelSave saveLevel = DataLevel.Instance.LoadLevel(mCameraWorksData[reverseIndex]);
            var tempItem = UIPaintImageItem.Create(mParent, saveLevel.fileName, (int)saveLevel.levelType, 0, ItemClick);
            mPaintImageItems.Add(tempItem);

            if ((i + 1) % 5 == 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        mIsCreating = false;
    }

    protected override void BeforeShow()
    {
        List<string> cameraWorksData = DataLevel.Instance.LoadCameraWorkLevels();
        // Only growth is handled: entries past the cached count are treated as new, and the view
        // jumps back to the top.
        if (cameraWorksData.Count > mCameraWorksData.Count)
        {
            mScroll.verticalNormalizedPosition = 1.0f;
            mIsCreating = true;
            for (int i = mCameraWorksData.Count; i < cameraWorksData.Count; i++)
            {
                DataLevelSave saveLevel = DataLevel.Instance.LoadLevel(cameraWorksData[i]);
                var tempItem = UIPaintImageItem.Create(mParent, saveLevel.fileName, (int)saveLevel.levelType, 0, ItemClick);
                // Every new item goes to sibling index 1, so each later one lands above the
                // earlier ones. The newest ends up just after mParent's first child.
                tempItem.transform.SetSiblingIndex(1);
                // Adding these to mPaintImageItems keeps CreatePartItems' reverse index pointing
                // at the next unbuilt level, because the level list grows by the same amount.
                mPaintImageItems.Add(tempItem);
            }
            mIsCreating = false;
        }

        // The cache is replaced on every show, even when nothing was added.
        mCameraWorksData.Clear();
        mCameraWorksData.AddRange(cameraWorksData);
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

    public void ShowLibrary()
    {
        JumpTo(UIControl.gUIControl.uiLibrary);
    }

    public void ShowMyWorks()
    {
        JumpTo(UIControl.gUIControl.uiMyWorks);
    }

    public void ShowOption()
    {
        JumpTo(UIControl.gUIControl.uiOption);
    }

    /// <summary>
    /// Empty override, so DoClose on this dialog does nothing.
    /// </summary>
    public override void DoClose()
    {

    }
}
