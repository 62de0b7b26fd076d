// Stand-in for the Google Mobile Ads Unity plugin (legacy API): nothing loads; each load answers OnAdFailedToLoad on a later frame,
// but the rewarded video plays to its end when the device shows one (Stubs.RewardedVideo).
using System;
using Stubs;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);
        public static readonly AdSize SmartBanner = new AdSize(0, 0);

        public int Width { get; private set; }
        public int Height { get; private set; }

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    static class NoFill
    {
        public const string Message = "No fill (ad stand-in: nothing loads)";

        public static void Fail(object sender, Func<EventHandler<AdFailedToLoadEventArgs>> handler)
        {
            SdkPump.Post(() =>
            {
                var h = handler();
                if (h != null) h(sender, new AdFailedToLoadEventArgs { Message = Message });
            });
        }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        readonly string adUnitId;
        bool destroyed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("GoogleMobileAds: BannerView.LoadAd " + adUnitId);
            // Requests nothing: OnAdFailedToLoad with a no-fill message follows on a later frame
            // unless Destroy was called first, where the real LoadAd fetches an ad.
            NoFill.Fail(this, () => destroyed ? null : OnAdFailedToLoad);
        }

        public void Show() { }
        public void Hide() { }
        public void Destroy() { destroyed = true; }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        readonly string adUnitId;
        bool destroyed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("GoogleMobileAds: InterstitialAd.LoadAd " + adUnitId);
            NoFill.Fail(this, () => destroyed ? null : OnAdFailedToLoad);
        }

        public bool IsLoaded() { return false; }
        public void Show() { }
        public void Destroy() { destroyed = true; }
    }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;
        static int instanceGeneration;

        public static RewardBasedVideoAd Instance
        {
            get
            {
                // A new instance, with no handlers, in each SdkPump generation, unlike the real
                // singleton.
                if (instance == null || instanceGeneration != SdkPump.Generation)
                {
                    instance = new RewardBasedVideoAd();
                    instanceGeneration = SdkPump.Generation;
                }
                return instance;
            }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        bool offered;

        RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Debug.Log("GoogleMobileAds: RewardBasedVideoAd.LoadAd " + adUnitId);
            // Fails like the other ad types, yet the first load on an instance offers PlayToEnd to
            // RewardedVideo.
            NoFill.Fail(this, () => OnAdFailedToLoad);
            if (!offered)
            {
                offered = true;
                RewardedVideo.Offer(PlayToEnd);
            }
        }

        // When the device shows a rewarded video: it loads, opens, rewards and closes.
        void PlayToEnd()
        {
            Debug.Log("GoogleMobileAds: rewarded video played to the end");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Always false, and Show does nothing, even after OnAdLoaded; the rewarded video only
        /// plays when RewardedVideo.Show runs PlayToEnd.
        /// </summary>
        public bool IsLoaded() { return false; }
        public void Show() { }
    }
}
