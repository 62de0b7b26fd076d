/*
 * Handles Facebook link sharing. Init starts the SDK once, and Share posts the link supplied by
 * AdSdk, routing the result to the success, cancel or error handler. A success flag is kept in
 * memory until FinishTodayShareTask clears it.
 */
using System;
using Facebook.Unity;
using UnityEngine;

public class FBSdk : Singleton<FBSdk>
{
  private AndroidJavaObject sdk;
  private const string UNKNOWN_ERROR_MESSAGE = "unknown error message";

  private bool shareSuccess;
  bool enableSdk = true;

  public void Init()
  {
    if (!FB.IsInitialized)
    {
      FB.Init();
    }
  }

  public bool IsInitialized () {
    return FB.IsInitialized;
  }

  public void Share()
  {
    var shareContent = Singleton<AdSdk>.Instance.GetFbShareUrl();
    FB.ShareLink(
    new Uri(shareContent),
    callback: (IShareResult result) => {
      
      // Error is checked before Cancelled, so a result carrying both counts as an error.
      if (!System.String.IsNullOrEmpty(result.Error))
      {
        Debug.Log("FB.ShareLink result.Error: " + result.Error);
        ShareOnError("ShareLink error!");
      }
      else if (result.Cancelled)
      {
        Debug.Log("FB.ShareLink result.Cancelled: " + result.Cancelled);
        ShareOnCancel("ShareLink cancelled!");
      }
      else
      {
        Debug.Log("FB.ShareLink success!");
        ShareOnSuccess("ShareLink success!");
      }
    });
    
    // Logged on every call, independent of the share outcome.
    Singleton<AdSdk>.Instance.UmengOnEvent("FaceBookShare", "Enter");
  }

  public void ShareOnSuccess(string msg)
  {
    shareSuccess = true;
    Singleton<AdSdk>.Instance.UmengOnEvent("FaceBookShare", "Success");
    // Success raises the same message as a finished rewarded video, so listeners treat a share
    // like a watched reward.
    Messenger.Broadcast("MESSAGE_REWARDED_VIDEO_COMPLETE");
  }

  public void ShareOnCancel(string msg)
  {
    Singleton<AdSdk>.Instance.UmengOnEvent("FaceBookShare", "Cancel");
  }

  public void ShareOnError(string msg)
  {
    Debug.Log("ShareOnError msg = " + msg);
  }

  public bool TodayShareSuccess()
  {
    return shareSuccess;
  }

  public void FinishTodayShareTask()
  {
    this.shareSuccess = false;
  }
}
