/*
 * Checks catalogue queries, the asset downloader, the save store, ad settings, the rating prompt,
 * the dialog stack, the pager, the messenger, voxel flood fill, the painting game and the image
 * tools against fixed expectations. Each test builds its own inputs with the GameTest helpers and
 * reads results back in order. Catalogue tests re-initialise the shared DataManager before
 * inserting rows, and others start from Boot or the singletons directly. Tests that depend on time
 * or frames advance them with Run or Frames before checking callbacks, logs and files. Dates are
 * built relative to the current UTC day, so the expectations hold whenever the tests run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SimpleSQL;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules the jobs rest on, related cases grouped.
public class RuleTests : GameTest
{
    /// <summary>
    /// Builds a yyyyMMdd stamp for today's UTC date shifted by days, plus an optional time suffix.
    /// For example, UtcDay(-1, " 12:00") gives yesterday's UTC date followed by " 12:00". Starting
    /// from UtcNow.Date keeps the stamp independent of the machine's local zone.
    /// </summary>
    static string UtcDay(int days, string time = "") { return DateTime.UtcNow.Date.AddDays(days).ToString("yyyyMMdd") + time; }

    /// <summary>
    /// Initialises the shared DataManager on a SimpleSQLManager attached to a new GameObject.
    /// Catalogue tests call it before inserting rows.
    /// </summary>
    static DataManager Catalogue()
    {
        DataManager dm = Singleton<DataManager>.Instance;
        dm.Init(new GameObject("db").AddComponent<SimpleSQLManager>());
        return dm;
    }

    /// <summary>
    /// Keeps list order, so the assertions check ordering as well as membership.
    /// </summary>
    static List<string> Ids(List<DataPics> pics) { return pics.Select(p => p.pic_id).ToList(); }

    [Fact]
    public void DataManager_NewAndCategoryDayWindowsWithPromotionsFirstOnce()
    {
        DataManager dm = Catalogue();
        // Covers pictures dated today, tomorrow, yesterday with and without a time, and 10 to 40
        // days back. Picture 103 belongs to both c and d through the "c|d" category field.
        dm.InsertPicDatas(new List<List<string>>
        {
            Row("101", "0", "c", "t", "1", UtcDay(-1), "1"),
            Row("102", "0", "c", "t", "1", UtcDay(-10), "1"),
            Row("103", "0", "c|d", "t", "1", UtcDay(-20), "1"),
            Row("104", "0", "c", "t", "1", UtcDay(-30), "1"),
            Row("105", "0", "c", "t", "1", UtcDay(-40), "1"),
            Row("106", "0", "d", "t", "1", UtcDay(-10), "1"),
            Row("107", "0", "c", "t", "1", UtcDay(0), "1"),
            Row("108", "0", "c", "t", "1", UtcDay(-1, " 12:00"), "1"),
            Row("109", "0", "c", "t", "1", UtcDay(1), "1"),
        });
        // Promotes 103, 104 and 105 in c and 102 in d. The asserts below show the order and
        // placement these rows produce.
        dm.InsertPromoDatas(new List<List<string>>
        {
            Row("c", "103", "2", UtcDay(-5)),
            Row("c", "104", "1", UtcDay(-5)),
            Row("c", "105", "0", UtcDay(0)),
            Row("d", "102", "1", UtcDay(-5)),
        });
        // Only 108 (yesterday at 12:00) and 107 (today) count as new. Picture 101, dated yesterday
        // without a time, and 109, dated tomorrow, are left out.
        Assert.Equal(new[] { "108", "107" }, Ids(dm.GetNewPics()));
        // Picture 108 and then 101 lead the c list, followed by the promoted 104, 103 and 105, and
        // then the unpromoted 102. Pictures 107 (today) and 109 (tomorrow) stay out of this list.
        // Picture 105 appears even at 40 days old because it is promoted.
        Assert.Equal(new[] { "108", "101", "104", "103", "105", "102" }, Ids(dm.GetCategoryPics("c")));
        // Picture 102, promoted in d, comes first, then 106. Picture 103 is reached through its
        // shared "c|d" category.
        Assert.Equal(new[] { "102", "106", "103" }, Ids(dm.GetCategoryPics("d")));
        // Inserts id 103 again with only "d" as its category. The d list must stay exactly as
        // before, so a repeated id adds no second entry.
        dm.InsertPicDatas(new List<List<string>> { Row("103", "0", "d", "t", "1", UtcDay(-20), "1") });
        Assert.Equal(new[] { "102", "106", "103" }, Ids(dm.GetCategoryPics("d")));
    }

    [Fact]
    public void DataManager_AllPicsTodayThenPromotedOnceThenSafeOlder()
    {
        DataManager dm = Catalogue();
        // The last column is "1" for 201 to 204 and "0" for 205 and 206. The assert after
        // ForceSetNoDog shows that this column decides whether 205 is listed.
        dm.InsertPicDatas(new List<List<string>>
        {
            Row("201", "0", "a", "t", "1", Day(0), "1"),
            Row("202", "0", "a", "t", "1", Day(1), "1"),
            Row("203", "0", "a", "t", "1", Day(-10), "1"),
            Row("204", "0", "a", "t", "1", Day(-20), "1"),
            Row("205", "0", "a", "t", "1", Day(-30), "0"),
            Row("206", "0", "a", "t", "1", Day(-40), "0"),
        });
        // Picture 204 is promoted in both a and b. Picture 201 has a promotion row whose third
        // column is "0".
        dm.InsertPromoDatas(new List<List<string>> { Row("a", "204", "2", Day(-5)), Row("b", "204", "2", Day(-5)), Row("a", "206", "1", Day(-5)), Row("a", "201", "0", Day(-5)) });
        List<DataPics> all = dm.GetAllPics();
        // Today's 201 comes first, then the promoted 206 and 204, then the older 203. Picture 204
        // is listed once despite two promotion rows. Picture 202 (tomorrow) and 205 are absent,
        // while 206 is present despite its "0" flag because it is promoted.
        Assert.Equal(new[] { "201", "206", "204", "203" }, Ids(all));
        // Picture 201 is not flagged as promoted even though it has a promotion row.
        Assert.Equal(new[] { false, true, true, false }, all.Select(p => p.is_promo));
        Singleton<WatchDog>.Instance.ForceSetNoDog();
        // After ForceSetNoDog, picture 205 is appended at the end. The rest of the order is
        // unchanged.
        Assert.Equal(new[] { "201", "206", "204", "203", "205" }, Ids(dm.GetAllPics()));
        // A picture dated an hour ahead of UTC stays out of every list on a device east of UTC too.
        dm.InsertPicDatas(new List<List<string>> { Row("207", "0", "a", "t", "1", DateTime.UtcNow.AddHours(1).ToString("yyyyMMdd HH:mm"), "1") });
        // The current TZ value is kept so the finally block can put it back for later tests.
        string tz = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        // Clearing the cache makes TimeZoneInfo give up its stored local zone, so the new TZ value
        // takes effect on runtimes that read TZ.
        TimeZoneInfo.ClearCachedData();
        try
        {
            Assert.DoesNotContain("207", Ids(dm.GetAllPics()));
        }
        finally
        {
            // Restoring TZ and clearing the cache again runs even if the assert fails, so no other
            // test sees the Tokyo zone.
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void DataManager_NewestBannerBatchTargetsInOrderBackgroundsAndCategories()
    {
        DataManager dm = Catalogue();
        dm.InsertPicDatas(new List<List<string>> { Row("301", "0", "a", "t", "1", Day(-3), "1"), Row("302", "0", "a", "t", "1", Day(-3), "1") });
        // Banners 1 and 2 are dated three days back, banner 3 ten days back and banner 4 two days
        // ahead. Banner 2 targets 302, the id 999 that has no picture row, and 301.
        dm.InsertBannerDatas(new List<List<string>>
        {
            Row("2", "topic", "p", "B", "d", "GO", "g", "302|999|301", UtcDay(-3)),
            Row("1", "pay", "p", "A", "d", "GO", "g", "", UtcDay(-3)),
            Row("3", "topic", "p", "Old", "d", "GO", "g", "", UtcDay(-10)),
            Row("4", "topic", "p", "Soon", "d", "GO", "g", "", UtcDay(2)),
        });
        List<DataBanner> banners = dm.GetBanners();
        // Only banners 1 and 2 remain. Banner 1 comes first although it was inserted second.
        Assert.Equal(new[] { "1", "2" }, banners.Select(b => b.banner_id));
        // The unknown id 999 is dropped, and the surviving targets keep the order given in the
        // banner row.
        Assert.Equal(new[] { "302", "301" }, Ids(dm.GetBannerTargetPics(banners[1].target_pics)));
        // A null target list gives an empty result rather than throwing.
        Assert.Empty(dm.GetBannerTargetPics(null));
        dm.InsertBackgroundDatas(new List<List<string>> { Row("301", "#123456") });
        Assert.Equal("#123456", dm.GetBackground("301"));
        // A picture with no background row gets "ffffff", written without the "#" that stored
        // values carry.
        Assert.Equal("ffffff", dm.GetBackground("302"));
        dm.InsertCategoryDatas(new List<List<string>> { Row("x", "3"), Row("y", "1") });
        // After this second batch, which repeats y, only y and z are expected. Category x from the
        // first batch no longer appears.
        dm.InsertCategoryDatas(new List<List<string>> { Row("z", "2"), Row("y", "1") });
        Assert.Equal(new[] { "y", "z" }, dm.GetCategory().Select(c => c.name));
        // Each hex pair is read as a byte and scaled into 0 to 1. For example, "12" becomes
        // 18/255, and alpha is fixed at 1.
        Assert.Equal(new Color(0x12 / 255f, 0x34 / 255f, 0x56 / 255f, 1f), new GameObject().AddComponent<BackgroundColor>().GetBgColor("#123456"));
    }

    [Fact]
    public void AssetDownloader_OneAtATimeSharedCallbacksRetriesAndCache()
    {
        AssetDownloader dl = Singleton<AssetDownloader>.Instance;
        string icon = "http://assets.adserver.example/remote_config/icon/gift_box.png";
        string conf = "http://assets.adserver.example/remote_config/conf/normal.conf";
        string missing = "http://assets.adserver.example/remote_config/icon/none.png";
        var order = new List<string>();
        // Starts as true so that the assert can only pass if the conf callback really ran and
        // found the icon not yet cached.
        bool iconCachedWhenConfDone = true;
        // The missing file is requested with a count of 2. The three error logs asserted below
        // show it is tried three times in all, and its callback never runs, so "missing" never
        // appears in order.
        dl.DownloadFile(missing, 0f, 2, p => order.Add("missing"));
        // The conf callback records whether the icon is already cached at that moment. False
        // proves that queued downloads run one at a time.
        dl.DownloadContent(conf, 0f, 0, c => { order.Add("conf"); iconCachedWhenConfDone = dl.IsAssetCached(icon); });
        string p1 = null, p2 = null;
        dl.DownloadFile(icon, 0f, 0, p => { order.Add("icon1"); p1 = p; });
        // A second request for the same URL while the first is queued logs "Task already existed"
        // once. Both callbacks still run in request order and get the same path.
        dl.DownloadFile(icon, 0f, 0, p => { order.Add("icon2"); p2 = p; });
        // The cached path is an empty string before anything has downloaded.
        Assert.Equal("", dl.GetCachedAssetFilePath(icon));
        Run(3);
        Assert.Equal(new[] { "conf", "icon1", "icon2" }, order);
        Assert.False(iconCachedWhenConfDone);
        Assert.Equal(3, Log.Count(l => l.Contains("server sent an error")));
        Assert.Single(Log, l => l.Contains("Task already existed"));
        // A cached file is stored under Data, named by the MD5 sum of its URL.
        string cached = Path.Combine(Data, SolviVex.Utils.Md5Sum(icon));
        Assert.Equal(Path.GetFullPath(cached), Path.GetFullPath(p1));
        Assert.Equal(p1, p2);
        Assert.True(File.Exists(cached));
        Assert.Equal(p1, dl.GetCachedAssetFilePath(icon));
        Assert.False(dl.IsAssetCached(missing));
    }

    [Fact]
    public void GameSaveData_FlushesOnSaveAndDataLevelQueueSavesLatestOncePerFrame()
    {
        GameSaveData save = Singleton<GameSaveData>.Instance;
        // Loading a key that was never saved returns null.
        Assert.Null(save.Load<DataLevelSave>("nothing"));
        save.Save("flushed", new List<string> { "a" });
        save.DefaultSave("unflushed", 1);
        // Once the persistent path points at Data, the value stored with Save can be read back,
        // but the one stored with DefaultSave cannot.
        Application.SetPersistentDataPath(Data);
        Assert.Equal(new[] { "a" }, save.Load<List<string>>("flushed"));
        Assert.False(save.Exist("unflushed"));

        DataLevel levels = Singleton<DataLevel>.Instance;
        // Picture "a" is saved once, and "b" twice within the same frame, with the second save
        // marked finished.
        levels.SaveLevel("a", new DataLevelSave("a", Define.LevelType.pay));
        levels.SaveLevel("b", new DataLevelSave("b", Define.LevelType.video));
        levels.SaveLevel("b", new DataLevelSave("b", Define.LevelType.normal) { levelFinished = true });
        Assert.Equal(Define.LevelType.pay, levels.LoadLevel("a").levelType);
        // Picture "a" can be read at once, but "b" reads null until a frame passes. Afterwards it
        // holds the later, finished value.
        Assert.Null(levels.LoadLevel("b"));
        Frames(1);
        Assert.True(levels.LoadLevel("b").levelFinished);
        // Without the extra flag, picture "b" is created as normal. With true, it is created as
        // pay.
        Assert.Equal(Define.LevelType.normal, levels.CreateDataLevel("b", 2).levelType);
        Assert.Equal(Define.LevelType.pay, levels.CreateDataLevel("b", 2, true).levelType);
        levels.AddMyWorkLevel("x");
        levels.AddMyWorkLevel("y");
        // Adding "x" a second time does not repeat it, and the first-added order is kept.
        levels.AddMyWorkLevel("x");
        Assert.Equal(new[] { "x", "y" }, levels.LoadMyWorkLevels());
    }

    /// <summary>
    /// An AdBase whose ToString returns a given name and whose Ids joins the banner, interstitial,
    /// video and app-key ids with "|". The asserts show that results differ between the names
    /// "admob" and "vg5".
    /// </summary>
    class ProbeAd : AdBase
    {
        readonly string name;
        public ProbeAd(string name) { this.name = name; }
        public override string ToString() { return name; }
        public string Ids { get { return idBanner + "|" + idInterstitail + "|" + idVideo + "|" + appKey; } }
    }

    [Fact]
    public void AdConfig_ParsesPairsAndAdBaseTakesIdsAndPriorities()
    {
        AdConfig conf = new AdConfig();
        var pairs = conf.ParserParams("a=1;b=;c;d=2=3;=4;e=x");
        // Pairs are split on ";" and then on "=". Entries with no "=" ("c") or more than one
        // ("d=2=3") are dropped. An empty value ("b=") and an empty key ("=4") are both kept.
        Assert.Equal(new[] { "a:1", "b:", ":4", "e:x" }, pairs.Select(p => p.Key + ":" + p.Value));
        Assert.Empty(conf.ParserParams(null));
        conf.Init();
        // These are the settings Init gives a new AdConfig: the provider order, all three ad kinds
        // enabled, and an interval of 3.
        Assert.Equal(new[] { "own", "admob", "fb", "vg", "u3d", "ironsrc" }, conf.providers);
        Assert.True(conf.showBanner && conf.showInterstitial && conf.showRewardedVideo);
        Assert.Equal(3, conf.showInterval);
        var events = new List<AdBase.AdEvent>();
        ProbeAd admob = new ProbeAd("admob"), vg = new ProbeAd("vg5");
        admob.Init(null, conf, true, (ad, e) => events.Add(e));
        Assert.Equal(new[] { 1, 2, 1 }, new[] { admob.priorityBanner, admob.priorityInterstitial, admob.priorityVideo });
        Assert.Equal("ca-app-pub-0000000000000000/1000000001|ca-app-pub-0000000000000000/1000000002|ca-app-pub-0000000000000000/1000000003|", admob.Ids);
        // An admob probe sends one request event each for banner, interstitial and video, in that
        // order.
        Assert.Equal(new[] { AdBase.AdEvent.banner_request, AdBase.AdEvent.interstitial_request, AdBase.AdEvent.rewardvideo_request }, events);
        events.Clear();
        vg.Init(null, conf, true, (ad, e) => events.Add(e));
        // The vg5 probe gets banner priority 0 and an empty banner id. It sends no banner request.
        Assert.Equal(new[] { 0, 4, 3 }, new[] { vg.priorityBanner, vg.priorityInterstitial, vg.priorityVideo });
        Assert.Equal("|INTERSTITIAL-0000001|REWARDED-0000001|000000000000000000000001", vg.Ids);
        Assert.DoesNotContain(AdBase.AdEvent.banner_request, events);
    }

    [Fact]
    public void RateController_PromptsEveryRatePopThAskUntilRated()
    {
        Boot();
        RateController rate = Singleton<RateController>.Instance;
        // The rating prompt is never shown before WaitForSelfAds.
        Assert.False(rate.IsShowRate());
        WaitForSelfAds();
        // Prompts come on the third and sixth of six asks, and the count of asks is saved as 6 in
        // the "RateCtrlSaveDate" PlayerPrefs JSON.
        Assert.Equal(new[] { false, false, true, false, false, true }, Enumerable.Range(0, 6).Select(i => rate.IsShowRate()));
        Assert.Equal(6, (int)JObject.Parse(PlayerPrefs.GetString("RateCtrlSaveDate"))["askedRateTime"]);
        // Rating 2 logs no "showRate", and the following asks never prompt again.
        rate.Rate(2);
        Assert.DoesNotContain(Log, l => l.Contains("showRate"));
        Assert.Equal(new[] { false, false, false }, Enumerable.Range(0, 3).Select(i => rate.IsShowRate()));
        rate.Rate(4);
        // Rating 4 logs "showRate".
        Assert.Contains(Log, l => l.Contains("showRate"));
    }

    [Fact]
    public void UIDialog_ShowCloseSonParentAndFloatSonsBlockClose()
    {
        Boot();
        UILibrary lib = UI.uiLibrary;
        int shown = 0, closed = 0;
        UI.uiOption.beforeShowCallback = () => shown++;
        lib.afterCloseCallback = () => closed++;
        // Makes the options dialog a son of the library, so closing the library shows the options
        // dialog in its place.
        lib.SetSonDialog(UI.uiOption);
        lib.Close(false);
        Run(0.2f);
        Assert.False(lib.IsShow());
        Assert.True(UI.uiOption.IsShow());
        Assert.Same(UI.uiOption, UI.mCurrentTopDialog);
        Assert.Equal(1, shown);
        Assert.Equal(1, closed);
        // Closing the son brings the parent back. The shown count stays 1 because
        // beforeShowCallback is set only on the son.
        UI.uiOption.Close(false);
        Run(0.2f);
        Assert.True(lib.IsShow());
        Assert.False(UI.uiOption.IsShow());
        Assert.Equal(1, shown);
        lib.Close(false);
        // Checked without advancing time: the son does not reopen, and the close callback count is
        // still 1.
        Assert.False(UI.uiOption.IsShow());
        Assert.Equal(1, closed);
        lib.Show(false);
        Run(0.2f);
        UI.ShowGuide();
        Run(0.5f);
        UIFloatDialog guide = Engine.FindActive("UIGuide(Clone)").GetComponent<UIFloatDialog>();
        Assert.Contains(guide, lib.GetFloatSonDialog());
        Assert.Same(lib, UI.mCurrentTopDialog);
        // While the guide is open as a float son, DoClose on the library does not log
        // "moveTaskToBack".
        lib.DoClose();
        Assert.DoesNotContain(Log, l => l.Contains("moveTaskToBack"));
        guide.DoClose();
        Run(0.5f);
        Assert.Empty(lib.GetFloatSonDialog());
        // Unity's overloaded == reports the destroyed guide component as null.
        Assert.True(guide == null);
        lib.DoClose();
        // With no float sons left, DoClose logs "moveTaskToBack".
        Assert.Contains(Log, l => l.Contains("moveTaskToBack"));
        // JumpTo hides the library and makes the target dialog the top dialog.
        lib.JumpTo(UI.uiMyWorks);
        Run(0.2f);
        Assert.False(lib.IsShow());
        Assert.Same(UI.uiMyWorks, UI.mCurrentTopDialog);
    }

    [Fact]
    public void ScrollPage_StartsWithoutPagesAndAPageShownLaterMovesNoPage()
    {
        GameObject go = new GameObject("pages", typeof(ScrollRect), typeof(ScrollPage));
        ScrollRect rect = go.GetComponent<ScrollRect>();
        rect.content = new GameObject("content", typeof(RectTransform)).GetComponent<RectTransform>();
        GameObject[] children = Enumerable.Range(0, 4).Select(i => new GameObject("page" + i)).ToArray();
        foreach (GameObject child in children)
        {
            // Every page starts inactive, so the pager first runs with no visible pages. It must
            // not throw, and NextPage returns false.
            child.SetActive(false);
            child.transform.SetParent(rect.content, false);
        }
        ScrollPage pager = go.GetComponent<ScrollPage>();
        pager.ui_Toggle = Enumerable.Range(0, 4).Select(i => new GameObject("toggle" + i)).ToArray();
        int moves = 0;
        pager.mNextPageCallback = () => moves++;
        pager.mLastPageCallback = () => moves++;
        Run(0.5f);
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]"));
        Assert.False(pager.NextPage());
        for (int i = 0; i < 3; i++) children[i].SetActive(true);
        pager.SetCurrentPage(1);
        Run(1);
        children[3].SetActive(true);
        Run(1);
        // Turning pages on and setting the current page never calls the next or last page
        // callbacks.
        Assert.Equal(0, moves);
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]"));
    }

    [Fact]
    public void Messenger_ListenersByArityMissingAndCleanup()
    {
        var got = new List<string>();
        Messenger.Broadcast("none");
        // Broadcasting an event nobody listens to, with or without arguments, must not throw.
        Messenger.Broadcast("none", 1, "x");
        Messenger.AddListener("zero", () => got.Add("zero"));
        Messenger.AddListener("zero", () => got.Add("zero again"));
        Messenger.AddListener<int>("one", i => got.Add("one " + i));
        Messenger.AddListener<int, string>("two", (i, s) => got.Add("two " + i + s));
        Messenger.Broadcast("zero");
        Messenger.Broadcast("one", 5);
        Messenger.Broadcast("two", 6, "b");
        // Both zero-argument listeners run in the order they were added. Each arity is dispatched
        // to its own listeners.
        Assert.Equal(new[] { "zero", "zero again", "one 5", "two 6b" }, got);
        // Messenger is static, so Cleanup both checks that listeners are removed and keeps them
        // from leaking into other tests.
        Messenger.Cleanup();
        Messenger.Broadcast("zero");
        Messenger.Broadcast("one", 5);
        Assert.Equal(4, got.Count);
    }

    [Fact]
    public void VoxelPaintTool_FillsFaceJoinedVoxelsOfOneColour()
    {
        var chunk = new MVVoxelChunk { voxels = new byte[3, 3, 2] };
        // Colour 4 voxels (0,0,0), (1,0,0), (1,1,0) and (1,1,1) touch face to face. Voxel (2,2,0)
        // has no colour 4 face neighbour, so it must not be filled.
        foreach (var p in new[] { (0, 0, 0), (1, 0, 0), (1, 1, 0), (1, 1, 1), (2, 2, 0) }) chunk.voxels[p.Item1, p.Item2, p.Item3] = 4;
        chunk.voxels[2, 0, 0] = 5;
        chunk.voxels[0, 1, 0] = 5;
        List<Vector3> fill = VoxelPaintTool.GetUnPaintVoxs(new MVVoxel(0, 0, 0, 4), chunk);
        // The seed voxel comes first. The rest are compared after sorting, because their order is
        // not fixed.
        Assert.Equal(new Vector3(0, 0, 0), fill[0]);
        Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(1, 1, 1) }.OrderBy(v => v.ToString()), fill.OrderBy(v => v.ToString()));
        // The two colour 5 voxels do not touch, so filling from (2,0,0) returns only that voxel.
        Assert.Equal(new[] { new Vector3(2, 0, 0) }, VoxelPaintTool.GetUnPaintVoxs(new MVVoxel(2, 0, 0, 5), chunk));
    }

    [Fact]
    public void UI3DGame_WrongColourFinishedColourMovesLastVoxelFinishes()
    {
        Boot();
        Open("6001");
        PaintMode();
        Assert.Equal(1, Current);
        GameObject two = Vox.allVox["Voxel (1, 0, 0)"];
        Tap(two);
        Assert.False(Painted(two));
        // Tapping a voxel of another colour paints nothing, and one colour 2 voxel is still left.
        Assert.Equal(1, Left(2));
        GameObject first = Vox.allVox["Voxel (0, 0, 0)"];
        Tap(first);
        Tap(first);
        // The second tap on an already painted voxel does not lower the count again.
        Assert.Equal(1, Left(1));
        Assert.Equal(1, Current);
        Tap(Vox.allVox["Voxel (2, 0, 0)"]);
        Assert.Equal(2, Current);
        // Painting the last colour 1 voxel moves play to colour 2. Its index is 1, so
        // mCurrentColorIndex is zero-based while Current is not.
        Assert.Equal(1, UI.mCurrentColorIndex);
        Tap(two);
        Assert.Equal(3, Current);
        Assert.False(UI.mCurrentDataLevel.levelFinished);
        Tap(Vox.allVox["Voxel (1, 1, 0)"]);
        // The level is marked finished only when the last voxel of the last colour is painted.
        // Every used colour then has none left.
        Assert.True(UI.mCurrentDataLevel.levelFinished);
        Assert.All(Vox.usedPallate, c => Assert.Equal(0, Left(c)));
    }

    [Fact]
    public void PixelTool_MosaicKeepsBlockCornersAndPixelationReducesColours()
    {
        PixelTool tool = Singleton<PixelTool>.Instance;
        Texture2D src = new Texture2D(6, 6);
        Color32[] px = new Color32[36];
        for (int i = 0; i < 36; i++) px[i] = new Color32((byte)(i * 7), (byte)(255 - i), 10, 255);
        src.SetPixels32(px);
        src.Apply();
        Texture2D mosaic = tool.MakeMosaic(src, 4);
        // With a block size of 4, the 6x6 source gives a 3-wide mosaic.
        Assert.Equal(3, mosaic.width);
        Color32[] m = mosaic.GetPixels32();
        // The mosaic keeps every second pixel of rows 0, 2 and 4.
        Assert.Equal(new[] { px[0], px[2], px[4], px[12], px[14], px[16], px[24], px[26], px[28] }, m);
        Texture2D tall = new Texture2D(6, 9);
        tall.SetPixels32(px.Concat(px.Take(18)).ToArray());
        // A taller texture whose first six rows match src gives the same mosaic.
        Assert.Equal(m, tool.MakeMosaic(tall, 4).GetPixels32());
        Color32 gray = tool.MakePixel(src, true).GetPixels32()[35];
        // Grey uses the Rec. 709 luminance weights. For px[35] = (245, 220, 10), that is 52.09 +
        // 157.34 + 0.72 = 210.15, truncated to 210.
        byte g = (byte)(px[35].r * 0.2126f + px[35].g * 0.7152f + px[35].b * 0.0722f);
        Assert.Equal(new Color32(g, g, g, 229), gray);
        // With false, MakePixel returns the source pixels unchanged.
        Assert.Equal(px, tool.MakePixel(src, false).GetPixels32());

        Texture2D wide = new Texture2D(20, 10);
        Color32[] w = new Color32[200];
        // The left half is (255,0,0) and the right half (250,0,0), so the two halves differ by
        // five in red.
        for (int i = 0; i < 200; i++) w[i] = i % 20 < 10 ? new Color32(255, 0, 0, 255) : new Color32(250, 0, 0, 255);
        wide.SetPixels32(w);
        wide.Apply();
        Color32[] res = tool.MakePixel(wide, 10, 1f, 16).GetPixels32();
        Assert.Equal(100, res.Length);
        Assert.Equal(new Color32(255, 255, 255, 255), res[0]);
        Assert.Equal(new Color32(255, 0, 0, 255), res[50]);
        // The result has 100 pixels. Index 0 is white, index 50 is pure red, and FinalCount is 2,
        // so the two nearby reds have merged into one.
        Assert.Equal(2, tool.FinalCount);
    }

    [Fact]
    public void PadFile_RoundTripsThroughOpenAndLeave()
    {
        Boot();
        Directory.CreateDirectory(Path.Combine(Data, ".pad"));
        // Each line holds three coordinates and a colour, and the blank line is skipped. Painting
        // (1,1,0) with colour 3 leaves none of colour 3.
        File.WriteAllText(PadFile("6001"), "2,0,0,1\n\n1,1,0,3\n");
        Open("6001");
        Assert.True(Painted(Vox.allVox["Voxel (2, 0, 0)"]));
        Assert.True(Painted(Vox.allVox["Voxel (1, 1, 0)"]));
        Assert.False(Painted(Vox.allVox["Voxel (0, 0, 0)"]));
        Assert.Equal(new[] { 1, 1, 0 }, new[] { Left(1), Left(2), Left(3) });
        PaintMode();
        Back();
        Run(2);
        // Leaving the level writes the painted voxels back in the same form without the blank
        // line.
        Assert.Equal("2,0,0,1\n1,1,0,3\n", File.ReadAllText(PadFile("6001")));
    }
}
