/*
 * Runs the picture library: a banner carousel above one picture page per category tab, with pages
 * laid side by side and filled in batches. Awake creates the tabs, then one page wrapper per tab,
 * then the banners. It loads the picture lists, starts preloading, and hooks the scroll listeners.
 * Scrolling near the bottom adds up to ten pictures to the current tab, and on "All" it also adds
 * content ad placements. Scrolling up slides the banner out by up to 330 units and keeps the other
 * pages level with the visible one. Ad placements that report a missing file arrive by message and
 * are removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILibrary : UIDialog
{
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened library.
    /// </summary>
    public static UILibrary uiLibrary;
    public UIScrollRectController mBannerScrollController;
    public ScrollRect mScroll;
    public ScrollRect mBannerScroll;
    public Transform mParent;
    public RectTransform mCategoryLine;
    public RectTransform mBannerWrapper;
    public RectTransform mBannerContent;
    public RectTransform mCategoryContent;

    /// <summary>
    /// This is the page of the last banner whose type contains "pay"; CleanPayBanner removes it for
    /// VIP users.
    /// </summary>
    private RectTransform mPayBannerPage;
    private RectTransform mBannerAdPlacement;
    /// <summary>
    /// Set true for the whole run of each creation coroutine so scroll events don't start an
    /// overlapping batch.
    /// </summary>
    private bool mIsCreating;
    // 记录默认的Banner位置
    private Vector2 mDefaultBannerPos;
    // 记录默认的滚动位置
    private Vector2 mDefaultScrollPos;

    public GameObject mPage;
    private List<UIBannerItem> mBannerItems = new List<UIBannerItem>();
    private List<DataPics> mAllPics = new List<DataPics>();
    /// <summary>
    /// Keyed by "All" plus each category name; "All" shares the same list object as mAllPics.
    /// </summary>
    private Dictionary<string, List<DataPics>> mAllCategoryPics = new Dictionary<string, List<DataPics>>();
    private List<DataCategory> mAllCategory = new List<DataCategory>();

    /// <summary>
    /// Each tab's category name maps to its page wrapper, and the matching count records how many
    /// data entries were already consumed for that page.
    /// </summary>
    private Dictionary<string, RectTransform> mCategoryPicturesList = new Dictionary<string, RectTransform>();
    private Dictionary<string, int> mCategoryPicturesLoadedCount = new Dictionary<string, int>();

    /// <summary>
    /// CreatePartItems reads this, so Awake sets it through ActiveCategory(0) before the scroll
    /// listener is added.
    /// </summary>
    public UICategoryItem mCurrentCategory
    {
        get;
        private set;
    }

    void Awake()
    {
        uiLibrary = this;

        // Order matters: wrappers are made from UICategoryItem.childItems, so the tabs must exist
        // first. The wrappers must exist before preloading and before mScroll.content is looked
        // up.
        CreateCategoryItems();
        CreatePictureWrappers();

        CreateBannerItems();
        mAllPics = DataManager.Instance.GetAllPics();
        mAllCategoryPics.Add("All", mAllPics);
        mAllCategory.ForEach(c => mAllCategoryPics[c.name] = DataManager.Instance.GetCategoryPics(c.name));
        // Unity runs a coroutine up to its first yield right away, so the "All" items exist before
        // the scroll content is assigned below.
        StartCoroutine(PreCreatePartItems());

        mScroll.content = mCategoryPicturesList["All"];
        ActiveCategory(0);

        mScroll.onValueChanged.AddListener(ScrollCreatePartItems);
        mScroll.onValueChanged.AddListener(UpdateBannerPosition);
        // These defaults are captured after the content is set; UpdateBannerPosition measures its
        // offsets from them.
        mDefaultBannerPos = mBannerWrapper.transform.localPosition;
        mDefaultScrollPos = mScroll.content.transform.localPosition;

        Messenger.AddListener<UIAdPlacement>("AD_PLACEMENT_FILE_NOT_FOUND", OnAdPlacementFail);
    }

    protected override void BeforeShow()
    {
        // VIP status is checked on every show, and the carousel always resets to its first page.
        if (IAPManager.Instance.IsVIP())
        {
            CleanPayBanner();
        }
        mBannerScrollController.LocateTargetHorizontalItem(0, 0, false);
    }

    public List<RectTransform> GetPicturesWrapperList()
    {
        // Pages are returned in tab order; a tab name without a wrapper makes the dictionary
        // lookup throw.
        List<RectTransform> ret = new List<RectTransform>();
        for (int i = 0; i < UICategoryItem.childItems.Count; i++)
        {
            ret.Add(mCategoryPicturesList[UICategoryItem.childItems[i].categoryName]);
        }
        return ret;
    }

    private void CreateCategoryItems()
    {
        mAllCategory = DataManager.Instance.GetCategory();
        // "All" is created before the category tabs.
        var allItem = UICategoryItem.Create(mCategoryContent, "All", OnCategoryActive);
        for (int i = 0; i < mAllCategory.Count; i++)
        {
            var tempItem = UICategoryItem.Create(mCategoryContent, mAllCategory[i].name, OnCategoryActive);
        }
    }

    public void ActiveCategory(int index)
    {
        // An index past the tab count is ignored.
        if (index < UICategoryItem.childItems.Count)
        {
            UICategoryItem item = UICategoryItem.childItems[index];
            UICategoryItem.SetCurrentItem(item);
            mCurrentCategory = item;
        }
    }

    private void OnCategoryActive(UICategoryItem item)
    {
        string categoryName = item.categoryName;
        // The tab is found again by name, and the page scroller moves to its index.
        UICategoryItem findItem = UICategoryItem.GetItemByName(categoryName);
        if (findItem != null)
        {
            mCurrentCategory = findItem;
            UILibraryScrollControl.gScrollControl.MoveToPageIndex(findItem.GetIndex());
        }
    }

    private void CreatePictureWrappers()
    {
        for (int i = 0; i < UICategoryItem.childItems.Count; i++)
        {
            GameObject go = Instantiate(Resources.Load("Prefabs/UIPictureItems")) as GameObject;
            go.transform.SetParent(mParent);
            // Pages are placed 720 units apart horizontally, so tab 2 sits at x = 1440.
            go.transform.localPosition = new Vector3(i * 720, 0, 0);
            go.transform.localScale = Vector3.one;
            mCategoryPicturesList.Add(UICategoryItem.childItems[i].categoryName, go.transform as RectTransform);
            mCategoryPicturesLoadedCount.Add(UICategoryItem.childItems[i].categoryName, 0);
        }
    }

    private void CreateBannerItems()
    {
        List<DataBanner> banners = DataManager.Instance.GetBanners();
        // The controller is sized to the banner count before its pages are read, so pages[i]
        // belongs to banners[i].
        mBannerScrollController.SetMaxPageNum(banners.Count);
        List<RectTransform> pages = mBannerScrollController.GetPages();
        List<int> cantUsePageIndex = new List<int>();
        for (int i = 0; i < banners.Count; i++)
        {
            var tempItem = UIBannerItem.Create(pages[i], banners[i].banner_type, banners[i].banner_pic, banners[i].banner_title,
                banners[i].banner_desc, banners[i].button_tag, banners[i].button_pic, banners[i].target_pics, BannerItemClick);
            // A null item marks an unusable banner. Its page is removed only after the loop so
            // pages[i] still lines up with banners[i] while creating.
            if (tempItem == null)
            {
                cantUsePageIndex.Add(i);
                continue;
            }
            if (banners[i].banner_type.Contains("pay"))
            {
                mPayBannerPage = pages[i];
            }
            mBannerItems.Add(tempItem);

        }
        for (int i = 0; i < cantUsePageIndex.Count; i++)
        {
            mBannerScrollController.RemovePage(pages[cantUsePageIndex[i]]);
        }
        // A card ad page is inserted only when cardIndex is not negative.
        if (SelfAdPlacement.Instance.cardIndex >= 0)
        {
            InsertBannerAdPlacement();
        }
    }

    private void BannerItemClick(UIDialog targetDialog)
    {
        SetSonDialog(targetDialog);
        Close();
    }

    public void CleanPayBanner()
    {
        // Clearing the field turns later calls into no-ops.
        if (mPayBannerPage != null)
        {
            mBannerScrollController.RemovePage(mPayBannerPage);
            mPayBannerPage = null;
        }
    }

    private IEnumerator PreCreatePartItems()
    {
        mIsCreating = true;

        Debug.Log(mAllPics.Count);
        // Up to 12 "All" entries are scanned. Every scanned entry counts as loaded, including
        // hidden ones, so CreatePartItems resumes after them.
        for (int i = 0; i < mAllPics.Count && i < 12; i++)
        {
            if (mAllPics[i].show == 1)
            {
                var tempItem = UIPaintImageItem.Create(mCategoryPicturesList["All"], mAllPics[i], ItemClick);
                tempItem.StartUpdate(0.0f);
            }
            mCategoryPicturesLoadedCount["All"]++;
        }
        yield return new WaitForEndOfFrame();

        // Index 0 is skipped because the "All" page is filled above. Each remaining tab waits one
        // frame, even when it has no picture list.
        for (int i = 1; i < UICategoryItem.childItems.Count; i++)
        {
            string categoryName = UICategoryItem.GetNameByIndex(i);
            Debug.Log("categoryName " + categoryName);
            if (mAllCategoryPics.ContainsKey(categoryName))
            {
                for (int j = 0; j < mAllCategoryPics[categoryName].Count && j < 12; j++)
                {
                    DataPics dataPics = mAllCategoryPics[categoryName][j];
                    var tempItem = UIPaintImageItem.Create(mCategoryPicturesList[categoryName], dataPics, ItemClick);
                    tempItem.StartUpdate(0.0f);
                    mCategoryPicturesLoadedCount[categoryName]++;
                }
            }
            yield return new WaitForEndOfFrame();
        }
        mIsCreating = false;
    }

    private IEnumerator CreatePartItems()
    {
        mIsCreating = true;
        // The tab name is captured once, so switching tabs during a batch keeps filling the
        // original page.
        string currentCategoryName = mCurrentCategory.categoryName;
        if (!mAllCategoryPics.ContainsKey(currentCategoryName))
        {
            mIsCreating = false;
            yield break;
        }
        // The batch resumes where loading stopped. With 12 loaded and 40 entries, i = 12..21, with
        // frame yields after i = 14 and i = 19.
        int step = mCategoryPicturesLoadedCount[currentCategoryName];
        for (int i = step; i < mAllCategoryPics[currentCategoryName].Count && i < step + 10; i++)
        {
            DataPics dataPics = mAllCategoryPics[currentCategoryName][i];
            if (dataPics.show == 1)
            {
                var tempItem = UIPaintImageItem.Create(mCategoryPicturesList[currentCategoryName], dataPics, ItemClick);
            }
            mCategoryPicturesLoadedCount[currentCategoryName]++;

            if ((i + 1) % 5 == 0)
            {
                yield return new WaitForEndOfFrame();
            }

            if (currentCategoryName == "All")
            {
                // On "All", an ad item is appended after each index divisible by itemStep. With
                // itemStep 5, the batch above adds ads after i = 15 and i = 20.
                if (SelfAdPlacement.Instance.itemStep > 0 && i % SelfAdPlacement.Instance.itemStep == 0)
                {
                    InsertContentAdPlacement();
                }
            }
        }
        mIsCreating = false;
    }

    private void InsertBannerAdPlacement()
    {
        // If ad placement isn't ready yet, this method subscribes itself to AD_PLACEMENT_READY and
        // runs again when that fires.
        if (SelfAdPlacement.Instance.inited)
        {
            if (SelfAdPlacement.Instance.cardIndex >= 0)
            {
                mBannerAdPlacement = mBannerScrollController.AddPage(SelfAdPlacement.Instance.cardIndex);
            }
            else
            {
                mBannerAdPlacement = mBannerScrollController.AddPage();
            }
            // 放Banner广告用来占位
            foreach (Transform child in mBannerAdPlacement)
            {
                GameObject.Destroy(child.gameObject);
            }
            SelfAdPlacementUnitData adData = SelfAdPlacement.Instance.GetRandomAdUnit();
            // When no ad unit is available, the placeholder page is removed.
            if (adData != null)
            {
                UIAdPlacement uiAdPlacement = UIAdPlacement.Create(mBannerAdPlacement, SelfAdPlacementSize.SIZE_CARD, adData, null);
            }
            else
            {
                Debug.Log("SelfAdPlacement: SelfAdPlacementUnitData is null");
                mBannerScrollController.RemovePage(mBannerAdPlacement);
            }
        }
        else
        {
            Messenger.AddListener("AD_PLACEMENT_READY", InsertBannerAdPlacement);
        }
    }

    private void InsertContentAdPlacement()
    {
        // When not initialized, no content ad is added and no retry is scheduled.
        if (SelfAdPlacement.Instance.inited)
        {
            SelfAdPlacementUnitData adData = SelfAdPlacement.Instance.GetRandomAdUnit();
            if (adData != null)
            {
                UIAdPlacement uiAdPlacement = UIAdPlacement.Create(mCategoryPicturesList["All"], SelfAdPlacementSize.SIZE_ITEM, adData, null);
            }
        }
    }

    private void OnAdPlacementFail(UIAdPlacement ui)
    {
        // A failed card ad removes its carousel page and clears the field. A failed item ad only
        // destroys its object.
        if (ui.itemSize == SelfAdPlacementSize.SIZE_CARD)
        {
            mBannerScrollController.RemovePage(mBannerAdPlacement);
            mBannerAdPlacement = null;
            UnityEngine.Object.Destroy(ui.gameObject);
        }
        else if (ui.itemSize == SelfAdPlacementSize.SIZE_ITEM)
        {
            UnityEngine.Object.Destroy(ui.gameObject);
        }
    }

    private void UpdateBannerPosition(Vector2 pos)
    {

        if (!mScroll.vertical)
        {
            return;
        }
        float contentPosOffsetY;
        {
            Vector3 currentScrollPos = mScroll.content.transform.localPosition;
            // The offset is how far the content has moved up from its default, clamped at 0. The
            // banner follows it up to 330: at 200 the banner rises 200; at 500 it stops at 330 and
            // its content is hidden.
            contentPosOffsetY = Mathf.Max(currentScrollPos.y - mDefaultScrollPos.y, 0);
        }

        float maxBannerPosOffsetY = 330;
        mBannerWrapper.transform.localPosition = mDefaultBannerPos + new Vector2(0, Mathf.Min(maxBannerPosOffsetY, contentPosOffsetY));
        if (contentPosOffsetY >= maxBannerPosOffsetY)
        {
            mBannerContent.gameObject.SetActive(false);
        }

        else
        {

            // While the banner is still visible, every other page is set to the visible page's y,
            // so switching tabs keeps the same scroll depth. Past 330 this syncing stops.
            foreach (var kvp in mCategoryPicturesList)
            {
                if (mScroll.content != kvp.Value)
                {
                    Vector3 tempPos = kvp.Value.transform.localPosition;
                    tempPos.y = mScroll.content.transform.localPosition.y;
                    kvp.Value.transform.localPosition = tempPos;
                }
            }
            mBannerContent.gameObject.SetActive(true);
        }
    }

    private void ScrollCreatePartItems(Vector2 pos)
    {
        if (mIsCreating)
        {
            return;
        }
        // This is a tighter threshold than the import screen: a batch starts only in the lowest
        // 10% of the scroll range.
        if (mScroll.verticalNormalizedPosition <= 0.1f)
        {
            StartCoroutine(CreatePartItems());
        }
    }

    private void ItemClick()
    {
        // Loading runs first, then PreStartGame. Its callback opens the 3D game as a child and
        // closes this dialog and the loading screen.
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
        JumpTo(UIControl.gUIControl.uiMyWorks);
    }

    public void ShowImport()
    {
        JumpTo(UIControl.gUIControl.uiImport);
    }

    public void ShowOption()
    {
        JumpTo(UIControl.gUIControl.uiOption);
    }

    public override void DoClose()
    {
        // Ignored while a floating child dialog is open; otherwise the app is sent to the
        // background instead of the library closing.
        if (floatSonDialog.Count>0)
        {
            return;
        }
        AdSdk.Instance.SentToBack();
    }
}
