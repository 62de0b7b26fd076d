// Stand-in for Unity Ads (UnityEngine.Advertisements, legacy 2.x/3.x API): initialises, no placement is ever ready, Show reports Failed.
using System;
using Stubs;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>
        /// Always true; Unity Ads says false on platforms it does not support.
        /// </summary>
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("Advertisement: Initialize " + gameId + " testMode " + testMode);
            // Set at once; Unity Ads sets it only after asynchronous initialization finishes.
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return false;
        }

        public static void Show(string placementId)
        {
            Show(placementId, null);
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("Advertisement: Show " + placementId + " (not ready)");
            if (showOptions != null && showOptions.resultCallback != null)
            {
                SdkPump.Post(() => showOptions.resultCallback(ShowResult.Failed));
            }
        }
    }
}
