// Stand-in for the Facebook Audience Network Unity SDK: nothing loads; each LoadAd answers its DidFailWithError delegate on a later frame.
using System.Collections.Generic;
using Stubs;
using UnityEngine;

namespace AudienceNetwork
{
    public delegate void FBInterstitialAdBridgeCallback();
    public delegate void FBInterstitialAdBridgeErrorCallback(string error);
    public delegate void FBRewardedVideoAdBridgeCallback();
    public delegate void FBRewardedVideoAdBridgeErrorCallback(string error);

    public static class AdSettings
    {
        public static readonly List<string> TestDevices = new List<string>();

        public static void AddTestDevice(string deviceID)
        {
            // Only recorded in this list; no native ad library is told about the device.
            TestDevices.Add(deviceID);
        }
    }

    public class AdView
    {
    }

    public class InterstitialAd
    {
        public const string NoFill = "No fill (ad stand-in: nothing loads)";

        public string PlacementId { get; private set; }
        public FBInterstitialAdBridgeCallback InterstitialAdDidLoad;
        public FBInterstitialAdBridgeCallback InterstitialAdWillLogImpression;
        public FBInterstitialAdBridgeErrorCallback InterstitialAdDidFailWithError;
        public FBInterstitialAdBridgeCallback InterstitialAdDidClick;
        public FBInterstitialAdBridgeCallback InterstitialAdWillClose;
        public FBInterstitialAdBridgeCallback InterstitialAdDidClose;

        public InterstitialAd(string placementId)
        {
            PlacementId = placementId;
        }

        public void Register(GameObject gameObject) { }

        public void LoadAd()
        {
            Debug.Log("AudienceNetwork: InterstitialAd.LoadAd " + PlacementId);
            SdkPump.Post(() =>
            {
                if (InterstitialAdDidFailWithError != null) InterstitialAdDidFailWithError(NoFill);
            });
        }

        /// <summary>
        /// Always false, whereas the real SDK gives true once an ad has loaded.
        /// </summary>
        public bool IsValid() { return false; }
        public bool Show() { return false; }
        public void Dispose() { }
    }

    public class RewardedVideoAd
    {
        public string PlacementId { get; private set; }
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidLoad;
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdWillLogImpression;
        public FBRewardedVideoAdBridgeErrorCallback RewardedVideoAdDidFailWithError;
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidClick;
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdWillClose;
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidClose;
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdComplete;

        public RewardedVideoAd(string placementId)
        {
            PlacementId = placementId;
        }

        public void Register(GameObject gameObject) { }

        public void LoadAd()
        {
            Debug.Log("AudienceNetwork: RewardedVideoAd.LoadAd " + PlacementId);
            SdkPump.Post(() =>
            {
                if (RewardedVideoAdDidFailWithError != null) RewardedVideoAdDidFailWithError(InterstitialAd.NoFill);
            });
        }

        /// <summary>
        /// Always false; RewardedVideoAdDidLoad, RewardedVideoAdComplete and the other success
        /// delegates are never invoked here.
        /// </summary>
        public bool IsValid() { return false; }
        public bool Show() { return false; }
        public void Dispose() { }
    }
}
