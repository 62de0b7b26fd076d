/*
 * Plays the game end to end, one xUnit fact per job, using helpers inherited from GameTest such as
 * Boot, Relaunch, Run, Frames, Send, Open, PaintMode and Tap. Most facts begin with Boot. They
 * then act on the library, the game view and the dialogs, found by their "(Clone)" names, and
 * assert on visible state, the captured Log, PlayerPrefs, files under Data and Singleton stores.
 * Relaunch inside a fact checks that a choice or piece of progress outlives a restart. Messenger
 * listeners and stub switches are set before Boot so that events raised during startup are caught.
 * J23, J24 and J26 load scenes directly instead of booting the host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

// One test a job (J1-J26 of PLAN.md), through the scenes the host builds and the input it delivers.
public class JobTests : GameTest
{
    /// <summary>
    /// Boots without consent so the dialog appears. After "disagree", both flags in the stored JSON
    /// are false. The false firstShow is what keeps the dialog hidden after Relaunch.
    /// </summary>
    [Fact]
    public void J1_BootShowsGdprStoresChoiceThenLibrary()
    {
        Boot(agreeGdpr: false);
        Assert.True(Active("UIGDPRConfirmDialog(Clone)"));
        Send("UIGDPRConfirmDialog(Clone)", "ClickDisagree");
        Run(1);
        Assert.False(Active("UIGDPRConfirmDialog(Clone)"));
        JObject gdpr = JObject.Parse(PlayerPrefs.GetString("GDPRConfirm"));
        Assert.False((bool)gdpr["agree"]);
        Assert.False((bool)gdpr["firstShow"]);
        Assert.True(UI.uiLibrary.IsShow());
        // The catalogue holds 18 pictures, which is the tile count the first library page reaches
        // in J2 once it is scrolled to the end.
        Assert.Equal(18, Singleton<DataManager>.Instance.GetAllPics().Count);
        Assert.Contains("admob", Singleton<AdSdk>.Instance.adConfg.providers);
        Relaunch();
        Assert.False(Active("UIGDPRConfirmDialog(Clone)"));
    }

    /// <summary>
    /// Checks tab order, lazy page filling, a swipe that moves one tab right, and the banner
    /// titles.
    /// </summary>
    [Fact]
    public void J2_LibraryTabsPagesScrollAndNewestBanners()
    {
        Boot();
        List<string> tabs = UICategoryItem.childItems.Select(c => c.categoryName).ToList();
        Assert.Equal(new[] { "All", "popular", "animal", "kids", "food", "nature", "art", "building", "fashion", "holiday" }, tabs);
        List<RectTransform> pages = UI.uiLibrary.GetPicturesWrapperList();
        Assert.All(pages, p => Assert.NotEmpty(p.GetComponentsInChildren<UIPaintImageItem>(true)));
        // The first page starts with 12 tiles. Setting verticalNormalizedPosition to 0 (the bottom
        // in a Unity ScrollRect) makes it fill up to all 18 pictures.
        Assert.Equal(12, pages[0].GetComponentsInChildren<UIPaintImageItem>(true).Length);
        UI.uiLibrary.mScroll.verticalNormalizedPosition = 0f;
        Run(0.5f);
        Assert.Equal(18, pages[0].GetComponentsInChildren<UIPaintImageItem>(true).Length);
        UICategoryItem.GetItemByName("animal").OnClick();
        Run(0.5f);
        Assert.Equal("animal", UI.uiLibrary.mCurrentCategory.categoryName);
        // A swipe to the left moves to the next page.
        UILibraryScrollControl swipe = UI.uiLibrary.mScroll.GetComponent<UILibraryScrollControl>();
        // Input touches are set before each drag callback and cleared before OnEndDrag, so the
        // control sees a finger moving from x 600 to x 200 and then lifting. The tab moves from
        // "animal" to "kids", the next entry in the tab list.
        Input.SetTouches(new Touch { position = new Vector2(600, 600) });
        swipe.OnBeginDrag(new PointerEventData(null));
        Input.SetTouches(new Touch { position = new Vector2(200, 610) });
        swipe.OnDrag(new PointerEventData(null) { delta = new Vector2(-400, 10) });
        Input.ClearTouches();
        swipe.OnEndDrag(new PointerEventData(null));
        Run(0.5f);
        Assert.Equal("kids", UI.uiLibrary.mCurrentCategory.categoryName);
        List<string> titles = UI.uiLibrary.GetComponentsInChildren<UIBannerItem>().Select(b => b.mBgTitle.text).ToList();
        Assert.Equal(new[] { "Animals", "VIP", "Selfie" }, titles);
    }

    /// <summary>
    /// Covers each tile badge state: new, video, pay, finished and none. It also checks which image
    /// a tile uses.
    /// </summary>
    [Fact]
    public void J3_TilesShowThumbnailsAndBadges()
    {
        Boot();
        // Adds picture 7001 to the catalogue. Its gray image is copied from 6001's so the tile has
        // something to display.
        Singleton<DataManager>.Instance.InsertPicDatas(new List<List<string>> { Row("7001", "0", "art", "t", "1", Day(0), "1") });
        Directory.CreateDirectory(Path.Combine(Data, "gray"));
        File.Copy(Path.Combine(Engine.AssetsPath, "Resources", "Textures", "gray", "G6001.png"), Path.Combine(Data, "gray", "G7001.png"));
        // Marks 6002 as finished and adds it to my works. Its 5 x 7 thumbnail has a width no
        // shipped gray image uses, so the assertions below can tell which texture a tile loaded.
        DataLevelSave done = new DataLevelSave("6002", Define.LevelType.normal) { levelFinished = true };
        Singleton<GameSaveData>.Instance.Save("6002", done);
        Singleton<DataLevel>.Instance.AddMyWorkLevel("6002");
        Directory.CreateDirectory(Path.Combine(Data, "Thumbnail"));
        Texture2D thumb = new Texture2D(5, 7);
        File.WriteAllBytes(Path.Combine(Data, "Thumbnail", "U6002.png"), thumb.EncodeToPNG());
        // Relaunches so the library is rebuilt from the inserted row, the saved level and the
        // thumbnail file.
        Relaunch();
        Run(1);
        UIPaintImageItem fresh = Tile(UI.uiLibrary, "7001"), video = Tile(UI.uiLibrary, "6003"), pay = Tile(UI.uiLibrary, "6004"), painted = Tile(UI.uiLibrary, "6002"), plain = Tile(UI.uiLibrary, "6001");
        Assert.True(fresh.mNew.activeSelf);
        Assert.False(plain.mNew.activeSelf || plain.mVideo.activeSelf || plain.mPay.activeSelf || plain.mDone.activeSelf);
        Assert.True(video.mVideo.activeSelf && !video.mPay.activeSelf);
        Assert.True(pay.mPay.activeSelf && !pay.mVideo.activeSelf);
        Assert.True(painted.mDone.activeSelf);
        Assert.True(plain.mImage.gameObject.activeSelf);
        // A width of 5 proves the finished tile shows U6002.png. The plain tile's different width
        // proves it still shows its gray image.
        Assert.Equal(5, painted.mImage.texture.width);
        Assert.NotEqual(5, plain.mImage.texture.width);
    }

    [Fact]
    public void J4_OpenFreePictureLoadsModelWithOneButtonPerColour()
    {
        Boot();
        // Frames(2) runs long enough to catch the loading screen before Run(2) lets the load
        // complete.
        Tile(UI.uiLibrary, "6001").OnClick();
        Frames(2);
        Assert.True(UI.uiLoading.IsShow());
        Run(2);
        Assert.True(Game.IsShow());
        Assert.False(UI.uiLibrary.IsShow());
        Assert.False(UI.uiLoading.IsShow());
        // 6001 has 4 voxels using palette indices 1, 2 and 3. That gives exactly one active colour
        // button per used index, 3 in total.
        Assert.Equal(4, Vox.allVox.Count);
        Assert.Equal(new[] { 1, 2, 3 }, Vox.usedPallate);
        Assert.Equal(3, Game.GetComponentsInChildren<UIPaintColorButton>().Count(b => b.gameObject.activeSelf));
    }

    [Fact]
    public void J5_PaintTapAndLongPressDrag()
    {
        Boot();
        Open("6005");
        PaintMode();
        // The second button selects the second used palette entry. The tap then removes one voxel
        // of that colour from the rest count and from its label.
        Game.GetComponentsInChildren<UIPaintColorButton>()[1].OnClick();
        Assert.Equal(Vox.usedPallate[1], Current);
        int colour = Current, before = Left(colour);
        GameObject voxel = Visible(colour);
        Tap(voxel);
        Assert.True(Painted(voxel));
        Assert.Equal(before - 1, Left(colour));
        Assert.Equal((before - 1).ToString(), Game.restLabel.text);
        GameObject a = Visible(colour, v => !Painted(v));
        GameObject b = Visible(colour, v => !Painted(v) && v != a);
        Vector3 pa = Camera.main.WorldToScreenPoint(a.transform.position), pb = Camera.main.WorldToScreenPoint(b.transform.position);
        // The long press arms dragging. The drag from a's to b's screen point paints both a and b.
        // The count must drop by at least 3 (the tap plus a and b), since voxels passed over
        // between them may also be painted.
        FingerGestures.SimulateLongPress(pa);
        Frames(2);
        FingerGestures.SimulateDrag(pa, pb);
        Frames(2);
        Assert.True(Painted(a) && Painted(b));
        Assert.True(Left(colour) <= before - 3);
    }

    [Fact]
    public void J5_ArtistModeAfterVideoBucketFillsOneRegion()
    {
        Boot();
        Open("6001");
        PaintMode();
        // Watching the video from the paint guide turns on artist mode. Run(1) followed by Run(3)
        // gives the reward time to arrive.
        Game.ShowModelSelectGuide();
        Run(1);
        Assert.True(Active("UIPaintGuide(Clone)"));
        Send("UIPaintGuide(Clone)", "ClickWatch");
        Run(1);
        Run(3);
        Assert.True(Game.mArtistModel.activeSelf);
        // The left and right voxels sit two cells apart along x. The second tap on the painted
        // left voxel must not spread paint to the right one, so one voxel of colour 1 stays
        // unpainted.
        GameObject left = Vox.allVox["Voxel (0, 0, 0)"], right = Vox.allVox["Voxel (2, 0, 0)"];
        Tap(left);
        Assert.True(Painted(left));
        Tap(left);
        Run(0.5f);
        Assert.False(Painted(right));
        Assert.Equal(1, Left(1));
    }

    [Fact]
    public void J6_HintsTwentyOnFirstPlayThenVideoGivesThree()
    {
        Boot();
        Open("6005");
        PaintMode();
        // The first play grants 20 hints. One hint costs one count, and exactly one voxel in the
        // whole model gets painted.
        Assert.Equal(20, PlayerPrefs.GetInt("AICount"));
        Assert.Equal("20", Game.hintRestLabel.text);
        int colour = Current, before = Left(colour);
        Game.ShowHintTip();
        Run(2);
        Assert.Equal(19, PlayerPrefs.GetInt("AICount"));
        Assert.Equal(before - 1, Left(colour));
        Assert.Single(Vox.allVox.Values, Painted);
        // With zero hints, asking for a hint opens the watch dialog. After the video the count is
        // set to 3, and both the reward dialog and the label show it.
        PlayerPrefs.SetInt("AICount", 0);
        Game.ShowHintTip();
        Run(1);
        Assert.True(Active("UIAIColorGuide(Clone)"));
        Send("UIAIColorGuide(Clone)", "ClickWatch");
        Run(1);
        Run(1);
        Assert.Equal(3, PlayerPrefs.GetInt("AICount"));
        Assert.True(Active("UIReward(Clone)"));
        Assert.Equal("3", Game.hintRestLabel.text);
    }

    [Fact]
    public void J7_LeavingSavesProgressAndReopeningRestores()
    {
        Boot();
        Open("6005");
        PaintMode();
        int colour = Current;
        GameObject voxel = Visible(colour);
        Tap(voxel);
        // The voxel's data is kept so the saved pad file can be compared line for line. One tap
        // should write exactly one line, v.ToString().
        MVVoxel v = voxel.GetComponent<MVVoxModelVoxel>().voxel;
        // Leaving the game saves the pad file, the U thumbnail, the my-works entry and the level
        // record under its file name.
        Back();
        Run(2);
        Assert.True(UI.uiLibrary.IsShow());
        Assert.Equal(new[] { v.ToString() }, File.ReadAllLines(PadFile("6005")));
        Assert.True(File.Exists(Path.Combine(Data, "Thumbnail", "U6005.png")));
        Assert.Contains("6005", Singleton<DataLevel>.Instance.LoadMyWorkLevels());
        Assert.Equal("6005", Singleton<DataLevel>.Instance.LoadLevel("6005").fileName);
        Relaunch();
        Open("6005");
        // After Relaunch and reopening, the one saved tap is restored: 27 voxels of the colour
        // remain and the same named voxel is painted.
        Assert.Equal(27, Left(colour));
        Assert.True(Painted(Vox.allVox[voxel.name]));
    }

    [Fact]
    public void J8_LastVoxelFinishesWithTipsRateGalleryAndShare()
    {
        Boot();
        // The rate setting is written before Relaunch so that it is read during startup. The
        // finish then shows the done tip and the rate tip.
        SetRateAsks(2);
        Relaunch();
        Run(3);
        Open("6001");
        PaintMode();
        PaintAll();
        Assert.True(UI.mCurrentDataLevel.levelFinished);
        Assert.True(Seen("UITipDone(Clone)", 2));
        Assert.True(Seen("UITipRate(Clone)", 3));
        // Five stars mark the app as rated. Saving the picture writes exactly one camera_image
        // file to Gallery, and sharing logs a cancel.
        Engine.FindActive("UITipRate(Clone)").GetComponent<UITipRate>().StarMark(5);
        Run(1);
        Assert.True(Singleton<RateController>.Instance.rated);
        Run(5);
        Game.SavePicture();
        Assert.True(Seen("UITipSaved(Clone)", 2));
        Assert.Single(Directory.GetFiles(Path.Combine(Data, "Gallery"), "camera_image*"));
        Game.FBShare();
        Run(1);
        Assert.Contains(Log, l => l.Contains("ShareOnCancel") || l.Contains("cancel"));
        Back();
        Run(2);
        // Back saves the finish, so the stored level reports it as finished.
        Assert.True(Singleton<DataLevel>.Instance.LoadLevel("6001").levelFinished);
    }

    [Fact]
    public void J9_VideoPictureUnlocksAfterRewardedVideo()
    {
        // The listener is added before Boot to count every rewarded-video completion over the
        // whole job. The count is still 0 right after the click, and exactly 1 at the end.
        int completes = 0;
        Messenger.AddListener(AdSdk.MESSAGE_REWARDED_VIDEO_COMPLETE, () => completes++);
        Boot();
        Tile(UI.uiLibrary, "6003").OnClick();
        Assert.Equal(0, completes);
        Run(1);
        // Only log lines after the ad closes are searched. This checks that a new rewarded ad is
        // requested once the shown one is closed.
        Assert.Contains(Log.SkipWhile(l => !l.Contains("rewardvideo OnAdClosed")), l => l.Contains("RewardBasedVideoAd.LoadAd"));
        Assert.False(Game.IsShow());
        Assert.True(Active("UIUnlock(Clone)"));
        Send("UIUnlock(Clone)", "ClickOK");
        Run(3);
        Assert.True(Game.IsShow());
        Assert.Equal("6003", Game.VoxName);
        // After unlocking, the video picture opens as a normal level. Once painted and left, its
        // tile drops the video badge.
        Assert.Equal(Define.LevelType.normal, UI.mCurrentDataLevel.levelType);
        Send("UIGuide(Clone)", "ClickContinue");
        PaintMode();
        Tap(Visible(Current));
        Back();
        Run(2);
        Assert.False(Tile(UI.uiLibrary, "6003").mVideo.activeSelf);
        UI.uiLibrary.ShowMyWorks();
        Run(1);
        Assert.Equal(1, completes);
    }

    [Fact]
    public void J10_PayPictureShowsPricesPurchaseFailsVipPlays()
    {
        // The stub switch is restored in finally so that a failed assertion cannot leave later
        // tests without a store. Without a store, the pay tile shows the timeout dialog instead of
        // prices.
        Stubs.Devices.HasStore = false;
        try
        {
            Boot();
            Tile(UI.uiLibrary, "6004").OnClick();
            Run(1);
            Assert.True(Active("UITimeOut(Clone)"));
        }
        finally
        {
            Stubs.Devices.HasStore = true;
        }
        Relaunch();
        Tile(UI.uiLibrary, "6004").OnClick();
        Run(1.5f);
        Assert.True(Active("UIPay(Clone)"));
        UIPay pay = Engine.FindActive("UIPay(Clone)").GetComponent<UIPay>();
        // The pay dialog is registered as a floating child dialog of the library.
        Assert.Contains(pay, UI.uiLibrary.GetFloatSonDialog());
        Assert.Contains("$1.99", pay.uiWeek.text);
        // The weekly purchase fails here: the dialog closes and the game does not open.
        pay.OnSubscriptWeekly();
        Run(1);
        Assert.False(Active("UIPay(Clone)"));
        Assert.False(Game.IsShow());
        // Offline, the pay tile shows the timeout dialog. Reachability is restored before the next
        // step depends on it.
        Application.SetInternetReachability(NetworkReachability.NotReachable);
        Tile(UI.uiLibrary, "6004").OnClick();
        Run(1);
        Assert.True(Active("UITimeOut(Clone)"));
        Send("UITimeOut(Clone)", "ClickOK");
        Run(1);
        Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        UIScrollRectController carousel = UI.uiLibrary.mBannerScrollController;
        // Moves the banner carousel to item 2. After the VIP change and the pay dialog's close, at
        // least one active indicator toggle has its first child shown.
        carousel.LocateTargetHorizontalItem(2, 0, false);
        Tile(UI.uiLibrary, "6004").OnClick();
        Run(1.5f);
        MakeVip();
        Engine.FindActive("UIPay(Clone)").GetComponent<UIPay>().DoClose();
        Run(1);
        Assert.Contains(carousel.toggleSample.transform.parent.Cast<Transform>(), t => t.gameObject.activeSelf && t.GetChild(0).gameObject.activeSelf);
        // As VIP, the pay picture opens straight into the game.
        Tile(UI.uiLibrary, "6004").OnClick();
        Run(2);
        Assert.True(Game.IsShow());
        Assert.Equal("6004", Game.VoxName);
    }

    [Fact]
    public void J11_BannersOpenTopicPayAndSelfie()
    {
        Boot();
        UIBannerItem[] banners = UI.uiLibrary.GetComponentsInChildren<UIBannerItem>();
        // Each banner is found by title. VIP opens the pay dialog, Animals opens the topic
        // library, and Selfie opens the import screen.
        banners.First(b => b.mBgTitle.text == "VIP").OnClick();
        Run(1);
        Assert.True(Active("UIPay(Clone)"));
        Engine.FindActive("UIPay(Clone)").GetComponent<UIPay>().DoClose();
        Run(1);
        banners.First(b => b.mBgTitle.text == "Animals").OnClick();
        Run(1);
        Assert.True(UI.uiTopicLibrary.IsShow());
        Assert.Equal("Animals", UI.uiTopicLibrary.mTitle.text);
        // The topic lists the animal pictures in ascending order. The library's animal page (J22)
        // and home row (J21) list the same three in descending order.
        Assert.Equal(new[] { "6002", "6003", "6005" }, Tiles(UI.uiTopicLibrary).Select(t => t.mDataLevelName));
        Back();
        Run(1);
        Assert.True(UI.uiLibrary.IsShow());
        banners.First(b => b.mBgTitle.text == "Selfie").OnClick();
        Run(1);
        Assert.True(UI.uiImport.IsShow());
    }

    [Fact]
    public void J12_MyWorksNewestFirstAndReopen()
    {
        Boot();
        // 6001 is painted first and 6002 second. My works lists 6002 first before and after
        // Relaunch, and reopening 6001 restores its single painted voxel.
        foreach (string pic in new[] { "6001", "6002" })
        {
            Open(pic);
            PaintMode();
            Tap(Visible(Current));
            Back();
            Run(2);
        }
        UI.uiLibrary.ShowMyWorks();
        Run(1);
        Assert.True(UI.uiMyWorks.IsShow());
        Assert.Equal(new[] { "6002", "6001" }, Tiles(UI.uiMyWorks).Select(t => t.mDataLevelName));
        Relaunch();
        UI.uiLibrary.ShowMyWorks();
        Run(1);
        Assert.Equal(new[] { "6002", "6001" }, Tiles(UI.uiMyWorks).Select(t => t.mDataLevelName));
        Tile(UI.uiMyWorks, "6001").OnClick();
        Run(2);
        Assert.True(Game.IsShow());
        Assert.Equal(1, Vox.allVox.Values.Count(Painted));
    }

    [Fact]
    public void J13_CameraMosaicSliderPhotoGalleryAndSave()
    {
        Boot();
        // The camera screen is looked up including inactive objects, since it is hidden until the
        // import screen jumps to it.
        UICamera camera = UI.canvas.GetComponentInChildren<UICamera>(true);
        UI.uiLibrary.ShowImport();
        Run(1);
        UI.uiImport.JumpTo(camera);
        Run(2);
        Assert.True(camera.IsShow());
        Assert.True(camera.mImage.gameObject.activeSelf);
        int size = camera.mImage.texture.width;
        // A slider value of 0 gives a texture narrower than the initial one, meaning fewer, larger
        // mosaic cells.
        camera.mScrollBar.value = 0f;
        Run(0.2f);
        Assert.True(camera.mImage.texture.width < size);
        // Taking the photo shows the confirm panel. Saving stores one camera work whose name
        // starts with camera_image and opens it as a model.
        camera.TakePhoto();
        Frames(2);
        Assert.True(camera.mConfirm.activeSelf);
        camera.Save();
        Run(3);
        string work = Singleton<DataLevel>.Instance.LoadCameraWorkLevels().Single();
        Assert.StartsWith("camera_image", work);
        // The saved mosaic plays as a model: a voxel per pixel, a button per colour with its count.
        Texture2D photo = new Texture2D(2, 2);
        photo.LoadImage(File.ReadAllBytes(Path.Combine(Data, work + ".png")));
        // The pixels are grouped by exact colour. The first group, in pixel order, should match
        // palette index 1's voxel count.
        var colours = photo.GetPixels32().GroupBy(c => c).ToList();
        Assert.True(Game.IsShow());
        Assert.Equal(photo.width * photo.height, Vox.allVox.Count);
        Assert.Equal(colours.Count, Game.GetComponentsInChildren<UIPaintColorButton>().Count(b => b.gameObject.activeSelf));
        Assert.Equal(colours[0].Count(), Left(1));
        Send("UIGuide(Clone)", "ClickContinue");
        PaintMode();
        Tap(Visible(Current));
        Back();
        Run(2);
        Assert.True(File.Exists(PadFile(work)));
        // The 64 x 64 pick is written before Relaunch so that the photo import can find it in the
        // gallery.
        Directory.CreateDirectory(Path.Combine(Data, "Gallery"));
        File.WriteAllBytes(Path.Combine(Data, "Gallery", "pick.png"), new Texture2D(64, 64).EncodeToPNG());
        Relaunch();
        UI.uiLibrary.ShowImport();
        Run(1);
        Tile(UI.uiImport, work).OnClick();
        Run(2);
        Assert.True(Game.IsShow());
        Assert.Equal(1, Vox.allVox.Values.Count(Painted));
        Back();
        Run(2);
        camera = UI.canvas.GetComponentInChildren<UICamera>(true);
        UI.uiImport.JumpTo(camera);
        Run(2);
        // The private square texture is read through reflection before the import. Unity's
        // overloaded == reports a destroyed object as null, so the later null check passes once
        // the pick replaces and releases it.
        Texture2D square = (Texture2D)typeof(UICamera).GetField("mCurrentTexture", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(camera);
        camera.ImprotPhoto();
        Run(1);
        Assert.True(camera.mConfirm.activeSelf);
        Assert.NotNull(camera.mImage.texture);
        Assert.True(square == null, "the camera's 160 x 160 square is released when the 64 x 64 pick replaces it");
    }

    [Fact]
    public void J14_OptionsPersistAndOfferGuideRateContactRestore()
    {
        Boot();
        UI.uiLibrary.ShowOption();
        Run(1);
        Assert.True(UI.uiOption.IsShow());
        // The sound, highlight and magnifier toggles are written here and read back from
        // DataSetting after Relaunch.
        UI.uiOption.ToggleSound.isOn = false;
        UI.uiOption.ToggleHighlight.isOn = false;
        UI.uiOption.ToggleMagnifier.isOn = true;
        UI.uiOption.HowToPlay();
        Run(1);
        Assert.True(Active("UIGuide(Clone)"));
        // Rate, contact and restore report through the log, and the checks wait for those lines.
        UI.uiOption.Rate();
        UI.uiOption.Contact();
        UI.uiOption.RestorePurchases();
        Run(1);
        Assert.Contains(Log, l => l.Contains("showRate"));
        Assert.Contains(Log, l => l.Contains("feedback"));
        Assert.Contains(Log, l => l.Contains("RestorePurchases result"));
        Relaunch();
        DataSetting s = Singleton<DataSetting>.Instance;
        Assert.False(s.GetGameSound());
        Assert.False(s.GetHighlight());
        Assert.True(s.GetMagnifier());
    }

    [Fact]
    public void J15_GuideOnFirstPlayOnlyAndModeTips()
    {
        Boot();
        // Opened with guide: false, the first play still shows the guide. Continue leads to the
        // model confirm button, and paint mode shows only the paint tips. A second picture shows
        // no guide.
        Open("6001", guide: false);
        Assert.True(Active("UIGuide(Clone)"));
        Send("UIGuide(Clone)", "ClickContinue");
        Run(1);
        Assert.False(Active("UIGuide(Clone)"));
        Assert.True(Game.mModelConfirmBtn.activeSelf);
        PaintMode();
        Assert.True(Game.mPaintModeTips.activeSelf);
        Assert.False(Game.mArtistModeTips.activeSelf);
        Back();
        Run(2);
        Open("6002", guide: false);
        Assert.False(Active("UIGuide(Clone)"));
    }

    /// <summary>
    /// Back is pressed on each screen in turn. It closes the guide, then the paint guide, then
    /// leaves the game to the library. On the library it logs moveTaskToBack. On home it opens a
    /// quit dialog, and a second press closes it while home stays shown.
    /// </summary>
    [Fact]
    public void J16_BackKeyOnEachScreenAndQuitDialog()
    {
        Boot();
        Open("6001", guide: false);
        Back();
        Run(1);
        Assert.False(Active("UIGuide(Clone)"));
        Assert.True(Game.IsShow());
        PaintMode();
        Game.ShowModelSelectGuide();
        Run(1);
        Back();
        Run(1);
        Assert.False(Active("UIPaintGuide(Clone)"));
        GameObject voxel = Visible(Current);
        Tap(voxel);
        Assert.True(Painted(voxel));
        Back();
        Run(2);
        Assert.True(UI.uiLibrary.IsShow());
        Back();
        Run(1);
        Assert.Contains(Log, l => l.Contains("moveTaskToBack"));
        UIHome home = UI.canvas.GetComponentInChildren<UIHome>(true);
        UI.uiLibrary.JumpTo(home);
        Run(1);
        Back();
        Run(2);
        Assert.True(Active("UIAdQuit(Clone)") || Active("UIQuitWindow(Clone)"));
        Assert.True(home.IsShow());
        Back();
        Run(2);
        Assert.False(Active("UIAdQuit(Clone)") || Active("UIQuitWindow(Clone)"));
        Assert.True(home.IsShow());
    }

    [Fact]
    public void J17_SelfAdsDownloadCacheMoreListAndPlacements()
    {
        Boot();
        // Self ads must download their gift icon, offer a quit ad, and supply two reward-board
        // entries that become the two rows of the more list.
        WaitForSelfAds();
        Assert.True(Singleton<AssetDownloader>.Instance.IsAssetCached(SelfAd.icon_url + "gift_box.png"));
        Assert.NotNull(Singleton<SelfAd>.Instance.GetAvaiableAd("quit", true));
        Assert.Equal(2, Singleton<AdRewardBoard>.Instance.GetAdRewardList().Count);
        UI.ShowMore();
        // Pausing and resuming with the more list open must not log a NullReferenceException.
        Engine.Pause(true);
        Engine.Pause(false);
        Run(1);
        Assert.DoesNotContain(Log, l => l.Contains("NullReferenceException"));
        Assert.True(UI.uiMore.IsShow());
        Assert.Equal(2, UI.uiMore.GetComponentsInChildren<UIMoreListItem>().Length);
        // Steps the engine up to 600 times until a random ad unit exists. Continuing without a
        // limit could hang the test.
        for (int i = 0; i < 600 && SelfAdPlacement.Instance.GetRandomAdUnit() == null; i++) Engine.Step();
        Relaunch();
        WaitForSelfAds();
        Run(3);
        // After Relaunch, one placement sits in the banner carousel. Scrolling to the bottom adds
        // exactly one more to the first library page.
        Assert.Single(UI.uiLibrary.mBannerScrollController.GetComponentsInChildren<UIAdPlacement>(true));
        UI.uiLibrary.mScroll.verticalNormalizedPosition = 0f;
        Run(1);
        UIAdPlacement item = UI.uiLibrary.GetPicturesWrapperList()[0].GetComponentsInChildren<UIAdPlacement>().Single();
        // Deletes the placement's cached image file, then clicks a fresh placement built from the
        // same ad data, so the click runs without that asset.
        File.Delete(item.adData.GetAdAsset(SelfAdPlacement.Instance.ToString(), SelfAdPlacementSize.SIZE_ITEM).texutre);
        UIAdPlacement.Create(item.transform.parent, SelfAdPlacementSize.SIZE_ITEM, item.adData).OnClick();
        // Without a card index the card is added after the shown banners, past the unusable banner's hidden page.
        WithRemoteConfig(File.ReadAllText(RemoteSettings.ConfigFile).Replace("card_index=1", "card_index=-1"), () =>
        {
            Relaunch();
            WaitForSelfAds();
            Run(3);
            Assert.Equal(-1, SelfAdPlacement.Instance.cardIndex);
            Assert.True(UI.uiLibrary.mBannerScrollController.GetComponentInChildren<UIAdPlacement>(true).gameObject.activeInHierarchy);
        });
    }

    [Fact]
    public void J18_ProvidersStartFromRemoteConfigAndEventsReachGame()
    {
        // The listener is added before Boot so that events from provider startup are recorded.
        // Each provider logs an init line, and the banner failure leaves the banner flag false.
        var events = new List<AdBase.AdEvent>();
        Messenger.AddListener<AdBase, AdBase.AdEvent>(AdSdk.MESSAGE_ADSDK_EVENT, (ad, e) => events.Add(e));
        Boot();
        foreach (string id in new[] { "admob", "fb", "vg5", "ironsrc" })
        {
            Assert.Contains(Log, l => l.StartsWith("AdSdk Init " + id + ","));
        }
        Assert.Contains(AdBase.AdEvent.banner_failed, events);
        Assert.False(UI.mAdBannerLoaded);
    }

    [Fact]
    public void J19_ReminderWhenPausedUnfinishedAndRemoteSchedule()
    {
        Boot();
        List<Models.NotificationRecord> records = Models.NotificationUtil.Records;
        // Startup schedules reminders 0, 1 and 2. Reminder 2 waits 120 hours, which is 432000
        // seconds.
        Assert.Equal(new[] { 0, 1, 2 }, records.Where(r => r.action == "set").Select(r => r.id));
        Assert.Equal(120 * 3600f, records.First(r => r.id == 2).delaySeconds);
        Open("6001");
        records.Clear();
        Engine.Pause(true);
        // Pausing with an unfinished picture open sets reminder 1000 for 3600 seconds. Resuming
        // cleans it.
        Assert.Contains(records, r => r.action == "set" && r.id == 1000 && r.delaySeconds == 3600f);
        Engine.Pause(false);
        Assert.Equal("clean", records.Last(r => r.id == 1000).action);
    }

    [Fact]
    public void J20_WatchdogDecidesSafePicturesAndSelfAdGates()
    {
        Boot();
        // The watchdog finishes its URL check without flagging. Picture 6012 stays on the first
        // page, and self ads stay off until their data arrives.
        Assert.True(Singleton<WatchDog>.Instance.isInit);
        Assert.False(Singleton<WatchDog>.Instance.isDog);
        Assert.Contains(Log, l => l.Contains("WatchDog chekcUrl resp"));
        Assert.Contains("6012", Names(UI.uiLibrary.GetPicturesWrapperList()[0]));
        Assert.False(Singleton<AdSdk>.Instance.IsShowSelfAd());
        WaitForSelfAds();
        Assert.True(Singleton<AdSdk>.Instance.IsShowSelfAd());
    }

    [Fact]
    public void J21_HomeGalleryRowsAndCategoryLevelScreen()
    {
        Boot();
        UIHome home = UI.canvas.GetComponentInChildren<UIHome>(true);
        UI.uiLibrary.JumpTo(home);
        Run(1);
        UIGalleryItem[] rows = home.GetComponentsInChildren<UIGalleryItem>();
        // Home has 9 gallery rows, one for each tab in J2 except "All". The animal row opens a
        // level screen with its 3 pictures.
        Assert.Equal(9, rows.Length);
        UIGalleryItem animal = rows.Single(r => r.mTitle.text == "animal");
        Assert.Equal(new[] { "6005", "6003", "6002" }, animal.GetComponentsInChildren<UIPaintImageItem>(true).Select(t => t.mDataLevelName));
        animal.OnClick();
        Run(1);
        Assert.True(UI.uiLevel.IsShow());
        Assert.Equal(3, UI.uiLevel.GetComponentsInChildren<UIPaintImageItem>().Length);
        Tile(UI.uiLevel, "6002").OnClick();
        Run(2);
        Assert.True(Game.IsShow());
    }

    [Fact]
    public void J22_LibraryPagesFollowTheCatalogueQueries()
    {
        Boot();
        List<RectTransform> pages = UI.uiLibrary.GetPicturesWrapperList();
        // The first page lists 6001 and 6005 ahead of 6018 down to 6009, 12 tiles in all. Page 2
        // is the animal category in descending order.
        Assert.Equal(new[] { "6001", "6005", "6018", "6017", "6016", "6015", "6014", "6013", "6012", "6011", "6010", "6009" }, Names(pages[0]));
        Assert.Equal(new[] { "6005", "6003", "6002" }, Names(pages[2]));
        // The catalogue value carries a leading "#", while the game's BackGround for 6008 does
        // not.
        Assert.Equal("#96EBF6", Singleton<DataManager>.Instance.GetBackground("6001"));
        Open("6008");
        Assert.Equal("E0E0FF", Game.BackGround);
    }

    /// <summary>
    /// Inactive tiles are included so that tiles not yet shown on the page are counted too.
    /// </summary>
    static IEnumerable<string> Names(RectTransform page) { return page.GetComponentsInChildren<UIPaintImageItem>(true).Select(t => t.mDataLevelName); }

    [Fact]
    public void J23_ColourConversionsAndGrayScaleEffect()
    {
        // Pure red converts to H 0, S 255, V 255 on a 0 to 255 scale. A round trip of (30, 144,
        // 255) may drift by up to 2 in R and G, while B stays 255.
        HSVColor.ColorHSV hsv = HSVColor.RgbToHsv(new HSVColor.ColorRGB(255, 0, 0));
        Assert.Equal(new[] { 0, 255, 255 }, new[] { hsv.H, hsv.S, hsv.V });
        HSVColor.ColorRGB rgb = HSVColor.HsvToRgb(HSVColor.RgbToHsv(new HSVColor.ColorRGB(30, 144, 255)));
        Assert.InRange(rgb.R, 28, 32);
        Assert.InRange(rgb.G, 142, 146);
        Assert.Equal(255, rgb.B);

        // The dev-tools scene's capture camera carries the effect.
        SceneManager.LoadScene(Scenes.DevTools);
        // An intensity of 2 is reduced to 1 once the camera renders with the effect enabled.
        GrayScale gray = CaptureStillImage.instance.GetComponent<GrayScale>();
        Assert.Equal("Hidden/GrayScale", gray.GrayShader.name);
        gray.intensity = 2f;
        Frames(2);
        CaptureStillImage.instance.Camera.Render();
        Assert.True(gray.enabled);
        Assert.Equal(1f, gray.intensity);
    }

    [Fact]
    public void J24_DevToolsExportGrayThumbnailsAndFindHiddenVoxels()
    {
        // The shipped models: a gray thumbnail each, and no voxel that no view reaches, so every picture can be finished by taps.
        RunDevTools();
        string shipped = Engine.AssetsPath;
        foreach (string file in Directory.GetFiles(Path.Combine(shipped, "Resources", "Model")))
        {
            string name = Path.GetFileNameWithoutExtension(file);
            Assert.True(File.Exists(Path.Combine(Data, "gray", "G" + name + ".png")));
            Assert.Contains(Log, l => l.StartsWith(name + " | Finish"));
        }
        Assert.DoesNotContain(Log, l => l.Contains("unfail"));
        Log.Clear();
        // The test's own models folder: a solid 3x3x3 cube (centre voxel hidden) and a copy of 6001 (none hidden).
        string models = Path.Combine(Data, "Assets", "Resources", "Model");
        Directory.CreateDirectory(models);
        // The copy of 6001 keeps its 4 voxels (the count J4 also sees) and is reported as
        // finished. The 27-voxel cube reports one voxel no view reaches.
        File.Copy(Path.Combine(shipped, "Resources", "Model", "6001.bytes"), Path.Combine(models, "6001.bytes"));
        File.WriteAllBytes(Path.Combine(models, "cube.bytes"), Cube(3));
        // The assets path is restored in finally so that a failing run cannot point later tests at
        // the test's own folder.
        Engine.AssetsPath = Path.Combine(Data, "Assets");
        try
        {
            RunDevTools();
        }
        finally
        {
            Engine.AssetsPath = shipped;
        }
        Assert.True(File.Exists(Path.Combine(Data, "gray", "G6001.png")));
        Assert.True(File.Exists(Path.Combine(Data, "gray", "Gcube.png")));
        Assert.Contains("[Error] This is vox is unfail : cube, failVoxsCount : 1", Log);
        Assert.Contains("6001 | Finish | VoxCount : 4", Log);
        Assert.DoesNotContain(Log, l => l.Contains("unfail : 6001"));
        // After the run, the enclosed centre voxel (1, 1, 1) is the one left shown, while the
        // corner voxel is hidden.
        Assert.True(Vox.allVox["Voxel (1, 1, 1)"].activeSelf);
        Assert.False(Vox.allVox["Voxel (0, 0, 0)"].activeSelf);
    }

    // Starts the makers' dev-tools scene, as PROGRAM_SCENE=DevTools does, and runs it until both tools have finished.
    static void RunDevTools()
    {
        // Steps the engine up to 3000 times and then asserts, so a tool that never finishes fails
        // the test instead of looping.
        SceneManager.LoadScene(Scenes.DevTools);
        DevToolsDriver tools = UnityEngine.Object.FindObjectOfType<DevToolsDriver>();
        for (int i = 0; i < 3000 && !tools.finished; i++) Engine.Step();
        Assert.True(tools.finished);
    }

    // A .vox file of a solid n x n x n cube of colour 1: "VOX " 150, MAIN with children SIZE and XYZI.
    static byte[] Cube(int n)
    {
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        // BinaryWriter writes these ASCII tags as one byte per character and each int as 4
        // little-endian bytes. Every chunk header is a 4-byte tag, the content size, then the
        // children size.
        w.Write("VOX ".ToCharArray());
        w.Write(150);
        w.Write("MAIN".ToCharArray());
        w.Write(0);
        // Children size = the SIZE chunk (12-byte header + 12 bytes of content = 24) plus the XYZI
        // chunk (12-byte header + 4-byte count + 4 bytes per voxel). For n = 3 that is 24 + 16 +
        // 108 = 148.
        w.Write(24 + 16 + 4 * n * n * n);
        w.Write("SIZE".ToCharArray());
        w.Write(12);
        w.Write(0);
        w.Write(n); w.Write(n); w.Write(n);
        w.Write("XYZI".ToCharArray());
        // XYZI content is the voxel count followed by four bytes per voxel. For n = 3 that is 4 +
        // 108 = 112.
        w.Write(4 + 4 * n * n * n);
        w.Write(0);
        w.Write(n * n * n);
        // Voxels are written x, then y, then z, each with colour index 1. Coordinates are cast to
        // byte, so the format only fits n up to 256.
        for (int x = 0; x < n; x++)
            for (int y = 0; y < n; y++)
                for (int z = 0; z < n; z++) w.Write(new byte[] { (byte)x, (byte)y, (byte)z, 1 });
        return ms.ToArray();
    }

    [Fact]
    public void J25_StoresPersistAcrossLaunches()
    {
        Boot();
        Open("6001");
        // Opening a picture records one play. That count is still 1 after Relaunch, because
        // Relaunch alone adds none.
        Assert.Equal(1, Singleton<DataStatistics>.Instance.playTimes);
        Singleton<DataUser>.Instance.AddCoins(5);
        // The best score keeps the higher value, so 30 does not replace 40.
        Singleton<DataUser>.Instance.SetBestScore(40);
        Singleton<DataUser>.Instance.SetBestScore(30);
        Singleton<DataTheme>.Instance.SetDataTheme(2, 2);
        Singleton<DataGameTarget>.Instance.SetStartGameWith(3);
        Singleton<DataGameStrategy>.Instance.ResetAllData();
        Strategy s = Singleton<DataGameStrategy>.Instance.GetStrategyByScore(0);
        // The strategy at score 0 starts with 5 balls and 3 shoots.
        Assert.Equal(5, s.balls.Count);
        Assert.Equal(3, s.shoots.Count);
        // Online options with a shoot delay and no score step: the delay is read, and ramps once per 10 points (the default step).
        WithRemoteConfig("{\"game_start_opts\": \"shoot_delay=2/1/-0.5\"}", () =>
        {
            DataGameStrategy strategy = Singleton<DataGameStrategy>.Instance;
            strategy.ResetAllData();
            strategy.GetStrategyByScore(0);
            strategy.GetStrategyByScore(5);
            // Scores 0 and 5 keep the delay at 2. At score 10 it changes by −0.5, giving 1.5.
            Assert.Equal(2f, strategy.delay);
            strategy.GetStrategyByScore(10);
            Assert.Equal(1.5f, strategy.delay);
        });
        Relaunch();
        Assert.Equal(5, Singleton<DataUser>.Instance.GetDataUser().coins);
        Assert.Equal(40, Singleton<DataUser>.Instance.GetDataUser().bestScore);
        // Setting theme 2 to 2 yields [1, 0, 2] after Relaunch.
        Assert.Equal(new[] { 1, 0, 2 }, Singleton<DataTheme>.Instance.GetDataThemes());
        Assert.Equal(3, Singleton<DataGameTarget>.Instance.GetStartGameWith());
        Assert.Equal(1, Singleton<DataStatistics>.Instance.playTimes);
    }

    [Fact]
    public void J26_BootSceneShowsProgressThenLoadsGame()
    {
        SceneManager.LoadScene(Scenes.Boot);
        QuickLoad quick = UnityEngine.Object.FindObjectOfType<QuickLoad>();
        var seen = new List<float>();
        // Steps the engine up to 400 times until the game scene is active. Fill amounts are
        // recorded only while the loader object still compares non-null, since Unity reports
        // destroyed objects as null.
        for (int i = 0; i < 400 && SceneManager.GetActiveScene().name != Scenes.Game; i++)
        {
            Engine.Step();
            if (quick != null) seen.Add(quick.loadingImage.fillAmount);
        }
        Assert.Equal(Scenes.Game, SceneManager.GetActiveScene().name);
        // The bar must reach 1, and must pass through more than 10 values strictly between 0 and
        // 1, which shows progress was drawn gradually rather than in one jump.
        Assert.Equal(1f, seen.Max());
        Assert.True(seen.Count(f => f > 0 && f < 1) > 10);
        Run(2);
        Assert.True(UI.uiLibrary.IsShow());
    }
}
