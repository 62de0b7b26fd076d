/*
 * Drives Google Mobile Ads banner, interstitial and rewarded video loading and display for the
 * AdBase flow. AdBase.OnInit calls the three Request methods. Each one builds an ad object, hooks
 * its events and starts a load. The event handlers update the failure counters and loaded flags
 * shared in AdBase and report progress through SafeCallback. A failed load is retried from its
 * failure handler until the counter reaches maxRetryTimes, and a closed interstitial or rewarded
 * video is reloaded at once so the next Show call has an ad.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdAdmob : AdBase
{
    /// <summary>
    /// Recreated on each RequestBanner, and the old view is destroyed first, so this class keeps
    /// only one banner view at a time.
    /// </summary>
    private BannerView bannerView;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;

    /// <summary>
    /// The first successful banner load hides the banner, so it stays off screen until ShowBanner
    /// is called.
    /// </summary>
    bool firstTime = true;
    /// <summary>
    /// Set when the user earns the reward during the current rewarded video, then checked and
    /// cleared when that video closes.
    /// </summary>
    bool getReward = false;

    public override string ToString()
    {
        return "admob";
    }

    protected override void RequestBanner()
    {
        if (bannerView != null)
        {
            bannerView.Destroy();
            bannerView = null;
        }

        //创造一个横幅寻呼机, 指定横向位置和位置在顶部
        bannerView = new BannerView(idBanner, AdSize.Banner, AdPosition.Top);

        // Captured by the handlers below so they can log how long the load took.
        DateTime requestTime = DateTime.Now;

        bannerView.OnAdLoaded += (sender, e) =>
        {
            bannerFailedTimes = 0;
            bannerLoaded = true;

            TimeSpan elapsed = DateTime.Now - requestTime;
            DebugLog("request banner sec: " + elapsed.TotalSeconds);

            SafeCallback(AdEvent.banner_loaded);

            if (firstTime)
            {
                firstTime = false;
                bannerView.Hide();
            }

        };
        bannerView.OnAdFailedToLoad += (sender, e) =>
        {
            Debug.Log("AdSdk RequestBanner OnAdFailedToLoad error: " + e.Message
                + ", bannerFailedTimes: " + bannerFailedTimes + ", maxRetryTimes: " + maxRetryTimes);
            bannerLoaded = false;
            // Retries happen while the count is 0, 1 or 2, so with maxRetryTimes 3 a banner gets
            // at most four load attempts. banner_failed is still reported on every failure,
            // including the last one.
            if (bannerFailedTimes < maxRetryTimes)
            {
                bannerView.LoadAd(CreateAdRequest());
            }
            bannerFailedTimes++;

            SafeCallback(AdBase.AdEvent.banner_failed);
        };

        bannerView.LoadAd(CreateAdRequest());
    }



    protected override void RequestInterstitial()
    {
        if (interstitial != null)
        {
            interstitial.Destroy();
            interstitial = null;
        }

        interstitial = new InterstitialAd(idInterstitail);
        DateTime requestTime = DateTime.Now;

        interstitial.OnAdLoaded += (sender, e) =>
        {
            Debug.Log("AdSdk Admob interstitial OnAdLoaded");
            interstitialFailedTimes = 0;
            interstitialLoaded = true;

            TimeSpan elapsed = DateTime.Now - requestTime;
            DebugLog("request interstitial sec: " + elapsed.TotalSeconds);

            SafeCallback(AdBase.AdEvent.interstitial_loaded);
        };
        interstitial.OnAdFailedToLoad += (sender, e) =>
        {
            Debug.Log("AdSdk Admob interstitial OnAdFailedToLoad error: " + e.Message
                + ", interstitialFailedTimes: " + interstitialFailedTimes + ", maxRetryTimes: " + maxRetryTimes);
            interstitialLoaded = false;
            if (interstitialFailedTimes < maxRetryTimes)
            {
                interstitial.LoadAd(CreateAdRequest());
            }
            interstitialFailedTimes++;

            SafeCallback(AdBase.AdEvent.interstitial_failed);
        };
        interstitial.OnAdOpening += (sender, e) =>
        {
            Debug.Log("AdSdk Admob interstitial OnAdOpening");
        };
        interstitial.OnAdClosed += (sender, e) =>
        {
            Debug.Log("AdSdk Admob interstitial OnAdClosed");
            interstitialLoaded = false;
            // Builds a fresh InterstitialAd and starts loading it so the next ShowInterstitial
            // finds a ready ad. interstitial_closed is raised after that request has started.
            RequestInterstitial();
            SafeCallback(AdBase.AdEvent.interstitial_closed);
        };

        interstitial.LoadAd(CreateAdRequest());
    }

    /// <summary>
    /// Create Request
    /// </summary>
    AdRequest CreateAdRequest()
    {
        // A plain request with no extra targeting; every load in this class uses one of these.
        var requestBilder = new AdRequest.Builder();

        return requestBilder.Build();
    }

    protected override void RequestVideo()
    {
        // With no configured video id no rewarded video is requested, and IsVideoLoaded stays
        // false because rewardBasedVideo remains null.
        if (string.IsNullOrEmpty(idVideo))
        {
            return;
        }

        // Unlike the banner and interstitial, the rewarded video is the SDK's shared instance, and
        // its unit id is passed on each LoadAd call.
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        DateTime requestTime = DateTime.Now;

        rewardBasedVideo.OnAdLoaded += (sender, e) =>
        {
            Debug.Log("AdSdk Admob rewardvideo OnAdLoaded");
            rewardVideoFailedTimes = 0;

            TimeSpan elapsed = DateTime.Now - requestTime;
            DebugLog("request video sec: " + elapsed.TotalSeconds);

            SafeCallback(AdBase.AdEvent.rewardvideo_loaded);
        };
        rewardBasedVideo.OnAdFailedToLoad += (sender, e) =>
        {
            Debug.Log("AdSdk Admob rewardvideo OnAdFailedToLoad error: " + e.Message
                + ", rewardVideoFailedTimes: " + rewardVideoFailedTimes + ", maxRetryTimes: " + maxRetryTimes);
            if (rewardVideoFailedTimes < maxRetryTimes)
            {
                rewardBasedVideo.LoadAd(CreateAdRequest(), idVideo);
            }
            rewardVideoFailedTimes++;

            SafeCallback(AdBase.AdEvent.rewardvideo_failed);
        };
        rewardBasedVideo.OnAdOpening += (sender, e) =>
        {
            // Clears any earlier reward flag so that only a reward earned in this showing counts.
            getReward = false;
            Debug.Log("AdSdk Admob rewardvideo OnAdOpening");
        };
        rewardBasedVideo.OnAdRewarded += (sender, e) =>
        {
            Debug.Log("AdSdk Admob rewardvideo OnAdRewarded");
            getReward = true;
        };
        rewardBasedVideo.OnAdClosed += (sender, e) =>
        {
            Debug.Log("AdSdk Admob rewardvideo OnAdClosed");
            // rewardvideo_finished is raised only when OnAdRewarded fired before the close. A
            // video closed early just reloads.
            if (getReward)
            {
                SafeCallback(AdBase.AdEvent.rewardvideo_finished);
                getReward = false;
            }
            rewardBasedVideo.LoadAd(CreateAdRequest(), idVideo);
        };
        rewardBasedVideo.LoadAd(CreateAdRequest(), idVideo);
    }

    public override void ShowBanner()
    {
        Debug.Log("===================ShowBanner====================");
        // bannerLoaded is true only after a successful load and is cleared on failure. It is read
        // as a flag rather than asked of the SDK.
        if (IsBannerLoaded())
        {
            bannerView.Show();
        }
    }

    public override void HideBanner()
    {
        if (bannerView != null)
        {
            bannerView.Hide();
        }
    }

    public override void ShowInterstitial()
    {
        if (IsInterstitalLoaded())
        {
            interstitial.Show();
        }
    }

    public override bool IsBannerLoaded()
    {
        return this.bannerLoaded;
    }

    public override bool IsInterstitalLoaded()
    {
        // Interstitial and video readiness are asked of the SDK objects directly, with a null
        // check for formats that were never requested.
        return interstitial != null && interstitial.IsLoaded();
    }

    public override bool IsVideoLoaded()
    {
        return rewardBasedVideo != null && rewardBasedVideo.IsLoaded();
    }

    public override void ShowRewardedVideo()
    {
        if (IsVideoLoaded())
        {
            rewardBasedVideo.Show();
        }
    }
}
