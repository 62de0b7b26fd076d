/*
 * Holds the part of an ad network that does not depend on the provider: configuration lookup,
 * shared load state, event reporting and the order in which ad formats are requested. Init stores
 * the caller's callback and parent object and resets the failure counters and loaded flags. It
 * then reads per-format priorities with GetPriority and unit ids from the provider's "_ids" entry,
 * and calls OnInit. OnInit requests each format only when the remote config enables it and its
 * priority is above zero, raising the matching *_request event first. Subclasses override ToString
 * to give the key prefix and replace the empty Request, Show and IsLoaded methods.
 */
using System.Collections.Generic;
using UnityEngine;
using SolviVex;

public class AdBase
{
    /// <summary>
    /// Receives this instance and each AdEvent. It may be null, in which case SafeCallback drops
    /// the event.
    /// </summary>
    public Callback<AdBase, AdBase.AdEvent> eventCallback;

    public enum AdEvent
    {
        banner_loaded,
        banner_failed,
        interstitial_loaded,
        interstitial_failed,
        interstitial_opened,
        interstitial_closed,
        rewardvideo_loaded,
        rewardvideo_failed,
        rewardvideo_opened,
        rewardvideo_finished,
        rewardvideo_closed,
        interstitial_request,
        rewardvideo_request,
        banner_request
    }

    /// <summary>
    /// Read from the banner_opts, full_opts and video_opts config entries. A value of zero or less
    /// stops OnInit from requesting that format.
    /// </summary>
    public int priorityBanner;
    public int priorityInterstitial;
    public int priorityVideo;

    protected GameObject goParent; //Canvas

    protected AdConfig adConf;

    /// <summary>
    /// Filled from the provider's config in Init. An empty config value leaves the previous id in
    /// place.
    /// </summary>
    protected string appKey = string.Empty;
    protected string idBanner = string.Empty;
    protected string idInterstitail = string.Empty;
    protected string idVideo = string.Empty;

    protected bool bannerLoaded = false;
    protected bool interstitialLoaded = false;
    protected int bannerFailedTimes = 0;
    protected int interstitialFailedTimes = 0;
    protected int rewardVideoFailedTimes = 0;
    /// <summary>
    /// Subclass failure handlers retry only while their counter is below this value. Counters
    /// return to zero on a successful load or in Init.
    /// </summary>
    protected const int maxRetryTimes = 3;
    protected bool gdprAgreeState = true;

    /// <summary>
    /// Returns the provider key prefix used in Init and GetPriority. For example, "admob" makes
    /// Init read the "admob_ids" entry and its keys "admob_b", "admob_f" and "admob_v".
    /// </summary>
    public virtual string ToString()
    {
        return "adbase";
    }

    public virtual void ChangeParent(GameObject go)
    {
        goParent = go;
    }

    protected void SafeCallback(AdEvent adEvent)
    {
        if(eventCallback != null)
        {
            eventCallback(this, adEvent);
        }
    }

    protected void DebugLog(string text)
    {
        Debug.Log(string.Format("[AdBase {0}] {1}", ToString(), text));
    }

    /// <summary>
    /// Must run before any Request or Show call, because ids, priorities and adConf are set here
    /// and OnInit starts the loads.
    /// </summary>
    public virtual void Init(GameObject go, AdConfig conf, bool gdprState, Callback<AdBase, AdBase.AdEvent> callback)
    {
        gdprAgreeState = gdprState;
        eventCallback = callback;

        bannerFailedTimes = 0;
        interstitialFailedTimes = 0;
        rewardVideoFailedTimes = 0;

        bannerLoaded = false;
        interstitialLoaded = false;
        goParent = go;
        adConf = conf;

        GetPriority(conf);

        // The entry is in "key=value;key=value" form, as split by AdConfig.ParserParams. Unknown
        // keys are ignored, and a repeated key leaves its last non-empty value.
        List<KeyValuePair<string, string>> config = conf.GetAdConfiguration(ToString() + "_ids");

        foreach(KeyValuePair<string, string> pair in config)
        {
            // For Banner
            if (pair.Key == ToString() + "_b")
            {
                if (!string.IsNullOrEmpty(pair.Value))
                {
                    idBanner = pair.Value;
                }
            }
            // For Interstitail
            else if (pair.Key == ToString() + "_f")
            {
                if (!string.IsNullOrEmpty(pair.Value))
                {
                    idInterstitail = pair.Value;
                }
            }
            // For RewardedVideo
            else if (pair.Key == ToString() + "_v")
            {
                if (!string.IsNullOrEmpty(pair.Value))
                {
                    idVideo = pair.Value;
                }
            }
            // For Vungle
            else if (pair.Key == "app_key")
            {
                if (!string.IsNullOrEmpty(pair.Value))
                {
                    appKey = pair.Value;
                }
            }
        }

        Debug.Log(string.Format("AdSdk Init {0}, conf.showBanner: {1}, conf.showInterstitial: {2}, conf.showRewardedVideo: {3}",
                                                        ToString(), conf.showBanner, conf.showInterstitial, conf.showRewardedVideo));
        OnInit();
    }

    protected virtual void OnInit()
    {
        Debug.Log(string.Format("AdSdk Init {0}, appKey: {1}, idInterstitail: {2}, priorityInterstitial = {3}, idVideo: {4}, priorityVideo = {5}",
                                                        ToString(), appKey, idInterstitail, priorityInterstitial, idVideo, priorityVideo));

        // Each format is requested only if both the remote switch and this provider's priority
        // allow it; for example, showBanner true with priorityBanner 0 requests no banner.
        if (adConf.showBanner && priorityBanner > 0)
        {
            SafeCallback(AdEvent.banner_request);
            RequestBanner();
        }

        if (adConf.showInterstitial && priorityInterstitial > 0)
        {
            SafeCallback(AdEvent.interstitial_request);
            RequestInterstitial();
        }

        if (adConf.showRewardedVideo && priorityVideo > 0)
        {
            SafeCallback(AdEvent.rewardvideo_request);
            RequestVideo();
        }
    }


    protected virtual void RequestBanner()
    {
    }

    protected virtual void RequestInterstitial()
    {
    }

    protected virtual void RequestVideo()
    {
    }

    /// <summary>
    /// Each field keeps its earlier value when no matching key exists, and a later duplicate key
    /// overwrites an earlier one. The fallback 0 is passed to Utils.ParserInt for each value.
    /// </summary>
    protected void GetPriority(AdConfig conf)
    {
        List<KeyValuePair<string, string>> bannerOpts = conf.GetBannerOpts();
        foreach (KeyValuePair<string, string> pair in bannerOpts)
        {
            if (pair.Key == ToString() + "_b")
            {
                priorityBanner = Utils.ParserInt(pair.Value, 0);
            }
        }

        List<KeyValuePair<string, string>> interstitialOpts = conf.GetInterstitialOpts();
        foreach (KeyValuePair<string, string> pair in interstitialOpts)
        {
            if (pair.Key == ToString() + "_f")
            {
                priorityInterstitial = Utils.ParserInt(pair.Value, 0);
            }
        }

        List<KeyValuePair<string, string>> videoOpts = conf.GetVideoOpts();
        foreach (KeyValuePair<string, string> pair in videoOpts)
        {
            if (pair.Key == ToString() + "_v")
            {
                priorityVideo = Utils.ParserInt(pair.Value, 0);
            }
        }

        Debug.Log(string.Format("AdSdk GetPriority {0} priorityBanner = {1}, priorityInterstitial = {2}, priorityVideo = {3}", ToString(), priorityBanner, priorityInterstitial, priorityVideo));
    }

    public virtual void AddTestDevice(string deviceId)
    {
    }

    public virtual void SplashScreen()
    {
    }

    public virtual void ShowBanner()
    {
    }

    public virtual void HideBanner()
    {
    }

    public virtual void ShowInterstitial()
    {
    }

    public virtual void ShowRewardedVideo()
    {
    }

    public virtual bool IsBannerLoaded()
    {
        return false;
    }

    public virtual bool IsInterstitalLoaded()
    {
        return false;
    }

    public virtual bool IsVideoLoaded()
    {
        return false;
    }

    public virtual void OnPause(bool isPaused)
    {
    }

    public virtual void SetMute()
    {
    }
}
