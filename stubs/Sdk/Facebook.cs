// Stand-in for the Facebook SDK for Unity (Facebook.Unity): Init completes on a later frame; every share comes back cancelled.
using System;
using System.Collections.Generic;
using Stubs;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    class ShareResult : IShareResult
    {
        public string Error { get { return null; } }
        public bool Cancelled { get { return true; } }
        public string RawResult { get { return "{\"cancelled\":true}"; } }
        public IDictionary<string, object> ResultDictionary { get { return new Dictionary<string, object> { { "cancelled", true } }; } }
        public string PostId { get { return null; } }
    }

    public static class FB
    {
        static int initGeneration = -1;

        public static bool IsInitialized { get { return initGeneration >= 0 && initGeneration == SdkPump.Generation; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Debug.Log("FB: Init");
            SdkPump.Post(() =>
            {
                initGeneration = SdkPump.Generation;
                if (onInitComplete != null) onInitComplete();
            });
        }

        /// <summary>
        /// Empty here, where the real FB.ActivateApp logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }

        /// <summary>
        /// Shows no dialog: a cancelled result comes back on a later frame, where the real
        /// ShareLink opens the share dialog.
        /// </summary>
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Debug.Log("FB: ShareLink " + contentURL + " (cancelled)");
            SdkPump.Post(() =>
            {
                if (callback != null) callback(new ShareResult());
            });
        }
    }
}
