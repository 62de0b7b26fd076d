// Stand-in for the Vungle Unity SDK: init reports onInitializeEvent on a later frame; nothing loads, so no ad becomes playable,
// but its rewarded video is watched to the end when the device shows one (Stubs.RewardedVideo).
using System;
using System.Collections.Generic;
using Stubs;
using UnityEngine;

public class AdFinishedEventArgs : EventArgs
{
    public bool WasCallToActionClicked { get; set; }
    public bool IsCompletedView { get; set; }
    public double TimeWatched { get; set; }
}

public static class Vungle
{
    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;
    public static event Action<string, bool> adPlayableEvent;
    public static event Action onInitializeEvent;

    static bool soundEnabled = true;
    static bool logEnabled;

    public static void setLogEnable(bool enable)
    {
        logEnabled = enable;
    }

    public static void init(string appId, string[] placements)
    {
        Debug.Log("Vungle: init " + appId + " placements " + string.Join(",", placements ?? new string[0]));
        // The game lists its rewarded video placement last; when the device shows a video, it is watched to the end.
        if (placements != null && placements.Length > 0)
        {
            string video = placements[placements.Length - 1];
            RewardedVideo.Offer(() =>
            {
                if (logEnabled) Debug.Log("Vungle: " + video + " watched to the end");
                if (onAdFinishedEvent != null) onAdFinishedEvent(video, new AdFinishedEventArgs { IsCompletedView = true });
            });
        }
        SdkPump.Post(() =>
        {
            if (onInitializeEvent != null) onInitializeEvent();
        });
    }

    public static void loadAd(string placementId)
    {
        if (logEnabled) Debug.Log("Vungle: loadAd " + placementId + " (nothing loads)");
    }

    public static bool isAdvertAvailable(string placementId)
    {
        return false;
    }

    public static void playAd(string placementId)
    {
        if (logEnabled) Debug.Log("Vungle: playAd " + placementId + " (no ad)");
    }

    public static void setSoundEnabled(bool enabled)
    {
        soundEnabled = enabled;
    }
}
