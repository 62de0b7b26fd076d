/*
 * Runs Audience Network interstitial and rewarded video ads on top of AdBase. Banners are not
 * supported, so the banner methods do nothing and IsBannerLoaded is false. Each Request method
 * builds its ad, registers it with the parent object from Init, assigns its callbacks and starts a
 * load. Readiness is tracked in local flags rather than asked of the SDK: interstitialLoaded is
 * cleared when the ad is shown and videoLoaded when an impression is logged. The interstitial
 * reloads the same object after it closes, and the video reloads after its impression.
 */
using System;
using UnityEngine;
using AudienceNetwork;

public class AdFacebook : AdBase
{
    private AdView bannerAd;
    private InterstitialAd interstitialAd;
    private RewardedVideoAd rewardedVideoAd;

    private bool videoLoaded;
    private bool getReward;

    public override string ToString()
    {
        return "fb";
    }

    protected override void RequestBanner()
    {
    }

    protected override void RequestInterstitial()
    {
        if (string.IsNullOrEmpty(idInterstitail))
        {
            DebugLog("Facebook RequestBanner interstitail id = null");
            return;
        }

        interstitialAd = new InterstitialAd(idInterstitail);
        DateTime requestTime = DateTime.Now;
        // Ties the ad to goParent, the object passed to Init.
        interstitialAd.Register(goParent);

        interstitialAd.InterstitialAdDidLoad = delegate ()
        {
            DebugLog("Facebook Interstitial ad loaded.");
            interstitialFailedTimes = 0;
            interstitialLoaded = true;

            TimeSpan elapsed = DateTime.Now - requestTime;
            DebugLog("request interstitial sec: " + elapsed.TotalSeconds);
            SafeCallback(AdBase.AdEvent.interstitial_loaded);

        };
        interstitialAd.InterstitialAdDidFailWithError = delegate (string error)
        {
            DebugLog("Facebook Interstitial ad failed to load with error: " + error);
            interstitialLoaded = false;
            // Uses the same retry rule as the other providers: it reloads while the counter is
            // below maxRetryTimes and raises interstitial_failed on every failure.
            if (interstitialFailedTimes < maxRetryTimes)
            {
                interstitialAd.LoadAd();
            }
            interstitialFailedTimes++;
            SafeCallback(AdBase.AdEvent.interstitial_failed);
        };
        interstitialAd.InterstitialAdDidClick = delegate ()
        {
            DebugLog("Facebook Interstitial ad clicked.");
        };
        interstitialAd.InterstitialAdDidClose = delegate ()
        {
            DebugLog("Facebook Interstitial ad close.");
            // Reloads the same InterstitialAd object. interstitialLoaded was already cleared by
            // ShowInterstitial, and the DidLoad callback sets it again.
            interstitialAd.LoadAd();
        };

        interstitialAd.LoadAd();
    }

    protected override void RequestVideo()
    {
        // With no video id no rewarded video object is created, and videoLoaded stays false.
        if (string.IsNullOrEmpty(idVideo))
        {
            return;
        }

        rewardedVideoAd = new RewardedVideoAd(idVideo);
        rewardedVideoAd.Register(goParent);

        rewardedVideoAd.RewardedVideoAdDidLoad = delegate ()
        {
            rewardVideoFailedTimes = 0;
            videoLoaded = true;

            DebugLog("Facebook RewardedVideo loaded. Click show to present!");

            SafeCallback(AdBase.AdEvent.rewardvideo_loaded);
        };

        rewardedVideoAd.RewardedVideoAdDidFailWithError = delegate (string error)
        {
            DebugLog("Facebook RewardedVideo failed. error: " + error);
            if (rewardVideoFailedTimes < maxRetryTimes)
            {
                rewardedVideoAd.LoadAd();
            }
            rewardVideoFailedTimes++;

            SafeCallback(AdBase.AdEvent.rewardvideo_failed);
        };

        rewardedVideoAd.RewardedVideoAdWillLogImpression = delegate ()
        {
            DebugLog("Facebook RewardedVideo ad logged impression.");
            // The video is marked not ready as soon as its impression is logged, and the next one
            // starts loading right away.
            videoLoaded = false;
            rewardedVideoAd.LoadAd();
        };

        rewardedVideoAd.RewardedVideoAdDidClick = delegate ()
        {
            DebugLog("Facebook RewardedVideo ad clicked.");
        };

        // Completion alone raises rewardvideo_finished; unlike the AdMob class, no separate reward
        // flag is checked.
        rewardedVideoAd.RewardedVideoAdComplete = delegate ()
        {
            DebugLog("Facebook RewardedVideo ad completed.");
            SafeCallback(AdBase.AdEvent.rewardvideo_finished);
        };

        rewardedVideoAd.RewardedVideoAdDidClose = delegate ()
        {
            DebugLog("Facebook RewardedVideo ad closed.");
        };



        rewardedVideoAd.LoadAd();
    }

    public override void AddTestDevice(string deviceId)
    {
        AudienceNetwork.AdSettings.AddTestDevice(deviceId);
    }

    public override void ShowBanner()
    {
    }

    public override void HideBanner()
    {
    }

    public override bool IsBannerLoaded()
    {
        return false;
    }

    public override void ShowInterstitial()
    {
        if (IsInterstitalLoaded())
        {
            interstitialAd.Show();
            // The flag is cleared right after Show, so a second call does nothing until the reload
            // after close succeeds.
            interstitialLoaded = false;
        }
    }

    public override bool IsInterstitalLoaded()
    {
        return interstitialLoaded;
    }

    public override void ShowRewardedVideo()
    {
        if (IsVideoLoaded())
        {
            rewardedVideoAd.Show();
        }
    }

    public override bool IsVideoLoaded()
    {
        return videoLoaded;
    }
}
