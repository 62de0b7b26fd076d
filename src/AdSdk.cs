/*
 * Brings the game's ad providers, remote ad configuration and Umeng analytics together behind one
 * singleton, and shows ads through an Android bridge class. Init must run first: on Android it
 * resolves the activity handles, starts the analytics agent, then polls until AdConfig loads. It
 * then creates one wrapper per configured provider and reads app options into fields. Provider
 * events come back through OnAdEvent and are re-broadcast a frame later via Messenger. The option
 * getters read adConfg on every call and fall back to fixed defaults while it is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleSQL;

public class AdSdk : Singleton<AdSdk>
{
    public const string MESSAGE_REWARDED_VIDEO_COMPLETE = "MESSAGE_REWARDED_VIDEO_COMPLETE";
    public const string MESSAGE_REWARDED_DOWNLOAD_COMPLETE = "MESSAGE_REWARDED_DOWNLOAD_COMPLETE";
    public const string MESSAGE_ADSDK_EVENT = "MESSAGE_ADSDK_EVENT";
    /// <summary>
    /// Java handles filled in only by Init on Android. They stay null on other platforms, which is
    /// why the analytics calls check umengClass first.
    /// </summary>
    AndroidJavaClass unityPlayer;
    AndroidJavaObject activity;
    AndroidJavaObject context;
    AndroidJavaObject resources;
    AndroidJavaObject umengClass;
    AndroidJavaObject umConfigClass;

    /// <summary>
    /// One wrapper per provider name listed in the config, in config order. The list is filled by
    /// InitAds, one entry per frame.
    /// </summary>
    private List<AdBase> adList = new List<AdBase>();
    
    AdBase currentBanner = null;

    private bool showBanner = true; // banner 是否显示；配置显示的情况下也不显示
    /// <summary>
    /// Counts rewarded-video requests sent with the ready flag; ShowRewardedVideo compares it
    /// against adConfg.showVideoTimes.
    /// </summary>
    int PopVideoTimes = 0;
    private GameObject canvasGo;
    public AdConfig adConfg = null;

    private bool showSelfAd = false;

    private bool isInited = false;

    // 普通模式菜单按钮切换, 1: 广告视频, 0: 无广告, 默认 1
    int switchMenu = 1;
    // 设置界面上的游戏建议邮箱
    string email = "feedback@mail.example";

    // 广告/赏金 后退出
    private int adAfterRate = 0;

    /// <summary>
    /// Time of the last OnPause (set to Init time at first); OnResume measures the time away from
    /// it.
    /// </summary>
    private DateTime pauseDT;
    /// <summary>
    /// Time a video was last shown on resume; OnResume also saves it to GameSaveData as text.
    /// </summary>
    private DateTime lastDT;

    private SelfAdQuitDialog uiQuitDialog = null;
    private UIQuitWindow uiQuit = null;
    private bool uiMoreDialogShow = false;
    private bool mute = false;
    public void DebugFunction()
    {
        foreach (var ad in adList)
        {
            Debug.Log("AdSdk ad = " + ad + ", IsInterstitalLoaded = " + ad.IsInterstitalLoaded() + ", IsVideoLoaded = " + ad.IsVideoLoaded() + ", IsBannerLoaded = " + ad.IsBannerLoaded());
        }
    }

    /// <summary>
    /// Always records the new canvas. On a repeat call it only moves existing ad views under that
    /// canvas, so providers are never created twice. On a non-Android platform adConfg stays null,
    /// and every config-based getter then returns its default.
    /// </summary>
    public void Init(GameObject go)
    {
        canvasGo = go;
        if (isInited)
        {
            Debug.Log("AdSdk Already init adsdk!");
            foreach (var ad in adList)
            {
                ad.ChangeParent(go);
            }
            return;
        }
        isInited = true;
        pauseDT = DateTime.Now;
        lastDT = DateTime.Now;
        SolviVex.Utils.GetAllPackages();
        if (Application.platform == RuntimePlatform.Android)
        {
            unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            activity= unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
            context = activity.Call<AndroidJavaObject>("getApplicationContext");
            resources = context.Call<AndroidJavaObject>("getResources");

            AndroidJavaClass scenarioTypeClass = new AndroidJavaClass("com.umeng.analytics.MobclickAgent$EScenarioType");
            AndroidJavaObject E_UM_GAME = scenarioTypeClass.GetStatic<AndroidJavaObject>("E_UM_GAME");

            umengClass = new AndroidJavaClass("com.umeng.analytics.game.UMGameAgent");
            // The scenario type is set before the agent's init call, and the common config init
            // follows it.
            umengClass.CallStatic("setScenarioType", activity, E_UM_GAME);
            umengClass.CallStatic("init", activity);
            umConfigClass = new AndroidJavaClass("com.umeng.commonsdk.UMConfigure");
            umConfigClass.CallStatic("init", activity, 1,  string.Empty);
            adConfg = new AdConfig();

            // Config loading may not finish at once, so the rest of the setup waits in a coroutine
            // rather than running here.
            StartCoroutine(DelayInitAdConf());
        }
    }

    /// <summary>
    /// Polls every 0.1 s and retries adConfg.Init until isInit turns true; the first Init attempt
    /// comes after the first wait. Provider setup starts only after that, because InitAds reads
    /// adConfg.providers.
    /// </summary>
    IEnumerator DelayInitAdConf()
    {
        while (!adConfg.isInit)
        {
            yield return new WaitForSeconds(0.1f);
            adConfg.Init();
        }
        Singleton<AlarmReceiver>.Instance.Init();
        // InitAds runs as its own coroutine, so the option loop below finishes before most
        // providers exist.
        StartCoroutine(InitAds());
        foreach (var item in adConfg.GetAppOpts())
        {
            if (item.Key == "switch_menu")
            {
                // A missing or unparsable value keeps the current value; for example, "abc" leaves
                // switchMenu at 1.
                switchMenu = SolviVex.Utils.ParserInt(item.Value, switchMenu);
            }
            else if (item.Key == "ad_after_rate")
            {
                adAfterRate = SolviVex.Utils.ParserInt(item.Value, adAfterRate);
            }
            else if (item.Key == "contact_email")
            {
                email = item.Value;
            }
        }
    }

    /// <summary>
    /// Yields one frame after each provider so their initialisations are spread over frames.
    /// Unknown names are skipped, and each repeat of a name creates another wrapper.
    /// </summary>
    IEnumerator InitAds()
    {
        bool adGDPR = Singleton<DataGDPRConfirm>.Instance.GetGDPRAgreeState();
        foreach (var ad in adConfg.providers)
        {
            Debug.Log($"AdSdk InitAds ad = {ad}");
            switch (ad)
            {
                case "own":
                    // Only the "own" provider enables the self-ad quit dialog in ShowQuit and sets
                    // up SelfAdPlacement.
                    showSelfAd = true;
                    SelfAdWrapper selfAd = new SelfAdWrapper();
                    selfAd.Init(canvasGo, adConfg, adGDPR, OnAdEvent);
                    adList.Add(selfAd);
                    Singleton<SelfAdPlacement>.Instance.Init();
                    break;
                case "admob":
                    AdAdmob admob = new AdAdmob();
                    admob.Init(canvasGo, adConfg, adGDPR, OnAdEvent);
                    adList.Add(admob);
                    break;
                case "fb":
                    {
                        AdFacebook fb = new AdFacebook();
                        fb.Init(canvasGo, adConfg, adGDPR, OnAdEvent);
                        adList.Add(fb);
                    }
                    break;
                case "vg":
                    AdVungle vg = new AdVungle();
                    vg.Init(canvasGo, adConfg, adGDPR, OnAdEvent);
                    adList.Add(vg);
                    break;
                case "u3d":
                    AdUnity unity = new AdUnity();
                    unity.Init(canvasGo, adConfg, adGDPR, OnAdEvent);
                    adList.Add(unity);
                    break;
                case "ironsrc":
                    AdIronSrc ironsrc = new AdIronSrc();
                    ironsrc.Init(canvasGo, adConfg, adGDPR, OnAdEvent);
                    adList.Add(ironsrc);
                    break;
                default:
                    break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Callback handed to every provider; events are handed to a coroutine instead of being handled
    /// on the spot.
    /// </summary>
    private void OnAdEvent(AdBase ad, AdBase.AdEvent adEvent)
    {
        StartCoroutine(FireEvent(ad, adEvent));
    }

    /// <summary>
    /// Waits one frame before broadcasting. For a finished rewarded video, a callback stored by
    /// ShowRewardedVideo is run and cleared so it fires only once; without one, the generic
    /// completion message is broadcast instead.
    /// </summary>
    IEnumerator FireEvent(AdBase ad, AdBase.AdEvent adEvent)
    {
        yield return null;
        Messenger.Broadcast(MESSAGE_ADSDK_EVENT, ad, adEvent);
        switch (adEvent)
        {
            case AdBase.AdEvent.rewardvideo_finished:
                if (rewardedVideoFinishCallback != null)
                {
                    rewardedVideoFinishCallback();
                    rewardedVideoFinishCallback = null;
                }
                else
                {
                    Messenger.Broadcast(MESSAGE_REWARDED_VIDEO_COMPLETE);
                }
                break;
            default:
                break;
        }
    }

    public bool IsAdConfInited()
    {
        return adConfg != null && adConfg.isInit;
    }

    /// <summary>
    /// Returns false until the config has loaded, even for a provider that will later be listed.
    /// </summary>
    public bool IsShowProvider(string provider)
    {
        bool ret = false;
        if (IsAdConfInited())
        {
            ret = adConfg.providers.Contains(provider);
        }
        return ret;
    }

    public string GetOnlineParam(string key)
    {
        string val = string.Empty;
        if (IsAdConfInited())
        {
            val = adConfg.GetValue(key);
        }
        return val;
    }

    /// <summary>
    /// Shows a video once the app has been away at least menuVideoInterval minutes since the last
    /// pause. For example, pausing at 10:00 and resuming at 10:07 with an interval of 5 gives 7 ≥
    /// 5, so a video plays.
    /// </summary>
    public void OnResume()
    {
        if (umengClass != null)
        {
            umengClass.CallStatic("onResume", activity);
        }
        if (adConfg != null)
        {
            var ts = DateTime.Now - pauseDT;
            // 间隔 xx 分钟后显示一次视频
            if (ts.TotalMinutes >= adConfg.menuVideoInterval)
            {
                Debug.Log($"AdSdk OnResume ts.TotalMinutes: {ts.TotalMinutes}, ready to play video!");
                if (IsVideoReady())
                {
                    lastDT = DateTime.Now;
                    // Saved before the video call, so the time is stored even if the video does
                    // not play.
                    Singleton<GameSaveData>.Instance.Save("lastDT", lastDT.ToString());
                    ShowRewardedVideo();
                }
                else
                {
                    ShowInterstitial();
                }
            }
        }
    }

    public void OnPause()
    {
        if (umengClass != null)
        {
            umengClass.CallStatic("onPause", activity);
        }

        pauseDT = DateTime.Now;
    }

    /// <summary>
    /// The times argument is not read; every call shows an interstitial.
    /// </summary>
    public void ShowSmartInterstitial(int times)
    {
        ShowInterstitial();
    }

    public void ShowInterstitial()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.dallerix.draw.PixelColor3D.util.CommunicateWithRemote"))
        {
            ajc.CallStatic("showInterstitial");
        }
    }

    IEnumerator DelayShowInterstitial(AdBase ad)
    {
        ShowInterstitial();
        yield break;
    }

    public void ShowSelfAd(SelfAdIconData iconData)
    {
        ShowInterstitial();
    }

    protected bool IsShowingQuitDialog()
    {
        return uiQuitDialog != null && uiQuitDialog.GetDialogActiveSelf();
    }

    protected bool IsShowingMoreDialog()
    {
        return uiMoreDialogShow;
    }

    public void SetUIMoreState(bool isshow)
    {
        uiMoreDialogShow = isshow;
    }

    /// <summary>
    /// The self-ad quit dialog needs WatchDog.isDog false, the "own" provider, and an available
    /// "quit" ad. The banner is hidden while it is open and shown again from its close callback.
    /// Otherwise the generic quit window is used, and if it cannot be created the app moves to the
    /// background.
    /// </summary>
    public void ShowQuit()
    {
        UIQuitWindow win;
        if (!Singleton<WatchDog>.Instance.isDog && showSelfAd)
        {
            var quitAd = Singleton<SelfAd>.Instance.GetAvaiableAd("quit", true);
            if (quitAd != null)
            {
                uiQuitDialog = UIDialog.Create<SelfAdQuitDialog>(canvasGo.transform, "UIAdQuit");
                uiQuitDialog.SetAd(quitAd);
                HideBanner();
                uiQuitDialog.ShowQuitDialog(() => { 
                    ShowBanner(); 
                });
                return;
            }
        }
        win = UIDialog.Create<UIQuitWindow>(canvasGo.transform, "UIQuitWindow");
        if (win != null)
        {
            win.Show(true);
        }
        else
        {
            SentToBack();
        }
    }

    public void ShowMore()
    {
        UIControl.gUIControl.ShowMore();
    }
    public void ShowBanner()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.dallerix.draw.PixelColor3D.util.CommunicateWithRemote"))
        {
            ajc.CallStatic("showBanner", true);
        }
    }

    public void HideBanner()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.dallerix.draw.PixelColor3D.util.CommunicateWithRemote"))
        {
            ajc.CallStatic("showBanner", false);
        }
    }

    public void ShowRate()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.dallerix.draw.PixelColor3D.util.CommunicateWithRemote"))
        {
            ajc.CallStatic("showRate");
        }
    }

    public void ShowSwitchMenuVideo()
    {
        ShowRewardedVideo();
    }

    /// <summary>
    /// Set only when a video request passes the cap; a later request replaces it before it fires.
    /// </summary>
    Callback rewardedVideoFinishCallback = null;
    /// <summary>
    /// The cap check uses &lt;=, so with showVideoTimes 2 the first three calls (counts 0, 1, 2)
    /// send true and later calls send false. A null adConfg always sends false without storing the
    /// callback.
    /// </summary>
    public void ShowRewardedVideo(Callback videoFinishCallback = null)
    {
        if(adConfg != null && PopVideoTimes <= adConfg.showVideoTimes)
        {
            this.rewardedVideoFinishCallback = videoFinishCallback;
            PopVideoTimes++;
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.dallerix.draw.PixelColor3D.util.CommunicateWithRemote"))
            {
                ajc.CallStatic("showRewardedVideo", true);
            }
        }
        else
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.dallerix.draw.PixelColor3D.util.CommunicateWithRemote"))
            {
                ajc.CallStatic("showRewardedVideo", false);
            }
        }
    }

    public void SentToBack()
    {
        if (activity != null)
        {
            activity.Call<bool>("moveTaskToBack", true);
        }
    }

    public bool IsVideoReady()
    {
        return true;
    }

    public bool canWatchVideo()
    {
        return true;
    }

    /// <summary>
    /// Calls reach the analytics agent only on Android after Init has created it; elsewhere they do
    /// nothing.
    /// </summary>
    public void UmengStartLevel(string umengid)
    {
        if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform == RuntimePlatform.Android)
        {
            if (umengClass != null)
            {
                Debug.Log("UmengStartLevel umengid: " + umengid);
                umengClass.CallStatic("startLevel", umengid);
            }
        }
    }

    public void UmengFinishLevel(string umengid)
    {
        if (Application.platform != RuntimePlatform.WindowsPlayer && umengClass != null && Application.platform == RuntimePlatform.Android)
        {
            umengClass.CallStatic("finishLevel", umengid);
        }
    }

    public void UmengFailLevel(string umengid)
    {
        if (Application.platform != RuntimePlatform.WindowsPlayer && umengClass != null && Application.platform == RuntimePlatform.Android)
        {
            umengClass.CallStatic("failLevel", umengid);
        }
    }

    /// <summary>
    /// The key and value are logged on every platform; only the agent call is Android-only.
    /// </summary>
    public void UmengOnEvent(string key, string value)
    {
        Debug.Log(string.Format("============umeng onevent: {0}:{1}=============", key, value));
        if (Application.platform != RuntimePlatform.WindowsPlayer && umengClass != null && Application.platform == RuntimePlatform.Android)
        {
            umengClass.CallStatic("onEvent", activity, key, value);
        }
    }

    public void UmengOnEvent(string key)
    {
        Debug.Log(string.Format("============umeng onevent: {0}=============", key));
        if (Application.platform != RuntimePlatform.WindowsPlayer && umengClass != null && Application.platform == RuntimePlatform.Android)
        {
            umengClass.CallStatic("onEvent", activity, key);
        }
    }

    /// <summary>
    /// Before the config loads, ParserParams gets the empty string from GetOnlineParam; with no
    /// config at all, an empty list is returned.
    /// </summary>
    public List<KeyValuePair<string, string>> GetRemoteConfig(string key)
    {
        var ret = new List<KeyValuePair<string, string>>();
        if (adConfg != null)
        {
            string val = GetOnlineParam(key);
            ret = adConfg.ParserParams(val);
        }
        return ret;
    }

    /// <summary>
    /// Has no break, so when several "url" rows exist the last one wins; with no config, the fixed
    /// default is returned.
    /// </summary>
    public string GetFbShareUrl()
    {
        string url = "http://www.baidu.com/";
        if (adConfg != null)
        {
            var opts = adConfg.GetFBShareOpts();
            foreach (var row in opts)
            {
                if (row.Key == "url")
                {
                    url = row.Value;
                }
            }
        }
        return url;
    }

    /// <summary>
    /// Defaults to 24, 72 and 120. A "timespan" row counts only if an "exe" row equal to "1" came
    /// before it in order; for example, "12,48" then gives [12, 48]. A non-numeric entry makes
    /// int.Parse throw.
    /// </summary>
    public List<int> GetNotificationContent()
    {
        List<int> timespan = new List<int>();
        timespan.Add(24);
        timespan.Add(72);
        timespan.Add(120);
        bool exe = false;
        if (adConfg != null)
        {
            var opts = adConfg.GetNotification();
            foreach (var row in opts)
            {
                if (row.Key == "exe")
                {
                    exe = row.Value == "1";
                }
                else if (row.Key == "timespan" && exe)
                {
                    timespan.Clear();
                    var vals = row.Value.Split(',');
                    for (int i = 0; i < vals.Length; i++)
                    {
                        timespan.Add(int.Parse(vals[i]));
                    }

                }
            }
        }


        return timespan;
    }

    // 需要展示 fb 落地页的 rate_pop 的次数
    public int GetRatePopTimes()
    {
        // The first "rate_pop" row decides; if none is found or it doesn't parse, the result is 0.
        int ret = 0;
        if (adConfg != null)
        {
            var opts = adConfg.GetAppOpts();
            foreach (var row in opts)
            {
                if (row.Key == "rate_pop")
                {
                    ret = SolviVex.Utils.ParserInt(row.Value, 0);
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// True only when the first "force_redirect" row parses to exactly 1.
    /// </summary>
    public bool IsForceRedirect()
    {
        bool ret = false;
        if (adConfg != null)
        {
            var opts = adConfg.GetAppOpts();
            foreach (var row in opts)
            {
                if (row.Key == "force_redirect")
                {
                    ret = SolviVex.Utils.ParserInt(row.Value, 0) == 1;
                    break;
                }
            }
        }
        return ret;
    }

    public string GetRedirectUrl()
    {
        string ret = string.Empty;
        if (adConfg != null)
        {
            var opts = adConfg.GetAppOpts();
            foreach (var row in opts)
            {
                if (row.Key == "redirect_url")
                {
                    ret = row.Value;
                    break;
                }
            }
        }
        return ret;
    }

    public bool GetVideoSwitch()
    {
        return switchMenu == 1;
    }

    public bool GetAdAfterRated()
    {
        return adAfterRate == 1;
    }

    public string GetContactEmail()
    {
        return email;
    }

    /// <summary>
    /// Defaults to true when there is no config or no "exe" row; otherwise the first "exe" row must
    /// be "1".
    /// </summary>
    public bool IsFilterIp()
    {
        bool ret = true;
        if (adConfg != null)
        {
            var opts = adConfg.GetIpFilterOpts();
            foreach (var row in opts)
            {
                if (row.Key == "exe")
                {
                    ret = row.Value == "1";
                    break;
                }
            }
        }
        return ret;
    }

    public string GetCheckUrl()
    {
        string ret = string.Empty;
        if (adConfg != null)
        {
            var opts = adConfg.GetIpFilterOpts();
            foreach (var row in opts)
            {
                if (row.Key == "check")
                {
                    ret = row.Value;
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Requires WatchDog.isDog to be false, a loaded config, SelfAd agreeing, and "own" being
    /// listed.
    /// </summary>
    public bool IsShowSelfAd()
    {
        bool ret = false;
        if (!Singleton<WatchDog>.Instance.isDog && IsAdConfInited())
        {
            ret = Singleton<SelfAd>.Instance.IsShowAd() && Singleton<AdSdk>.Instance.IsShowProvider("own");
        }
        return ret;
    }

    /// <summary>
    /// Unlike IsShowSelfAd, this checks the SelfAd and AdRewardBoard inited flags rather than the
    /// config state.
    /// </summary>
    public bool IsShowRewardBoard()
    {
        return !Singleton<WatchDog>.Instance.isDog &&
            Singleton<SelfAd>.Instance.inited &&
            Singleton<AdSdk>.Instance.IsShowProvider("own") &&
            Singleton<AdRewardBoard>.Instance.inited;
    }

    public void SetMute()
    {
        mute = true;
    }
}
