// Stand-in for the Vungle Unity SDK: init reports onInitializeEvent on a later frame; nothing loads, so no ad becomes playable.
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
