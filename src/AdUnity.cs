/*
 * Wraps the Unity Ads API behind the AdBase contract: initialization runs only on supported
 * platforms that are not yet initialized. Show calls go through only when the placement reports
 * ready. Rewarded-video results are turned into AdEvent callbacks.
 */
using UnityEngine.Advertisements;

public class AdUnity : AdBase {
  bool mute;
  public override string ToString() {
    return "u3d2";
  }
  
  protected override void OnInit() {
    if (!Advertisement.isSupported) {
      DebugLog("Unable to initialize Unity Ads. Platform not supported.");
    } else if (Advertisement.isInitialized) {
      DebugLog("Unity Ads is already initialized.");
    } else {
      Advertisement.Initialize(appKey, false);
    }
    
    // base.OnInit runs in all three branches, including the unsupported and already-initialized
    // cases.
    base.OnInit();
  }
  
  public override void ShowInterstitial() {
    if (IsInterstitalLoaded()) {
      Advertisement.Show(idInterstitail);
    }   
  }
  
  public override void ShowRewardedVideo() {
    if (IsVideoLoaded()) {
      // The current volume is captured before muting so the result callback can restore it
      // whatever the outcome; mute is set only by SetMute and is never cleared here.
      var vol = UnityEngine.AudioListener.volume;
      if (mute) {
        UnityEngine.AudioListener.volume = 0f;
      }
      var options = new ShowOptions ();
      options.resultCallback = result => {
        UnityEngine.AudioListener.volume = vol;
        HandleShowResult (result);
      };
      Advertisement.Show(idVideo, options);
    }
  }
  
  public override bool IsInterstitalLoaded() {
    return Advertisement.IsReady(idInterstitail);
  }
  
  public override bool IsVideoLoaded() {
    return Advertisement.IsReady(idVideo);
  }
  
  void HandleShowResult (ShowResult result) {
    switch (result) {
    case ShowResult.Finished:
      DebugLog ("Unity Video completed. User can get rewarded.");
      SafeCallback (AdEvent.rewardvideo_finished);
      break;
    // Skipped raises no AdEvent, so callers get neither a reward nor a failure notice.
    case ShowResult.Skipped:
      DebugLog ("Unity Video Skipped.");
      break;
    case ShowResult.Failed:
      DebugLog ("Unity Video Failed.");
      SafeCallback (AdEvent.rewardvideo_failed);
      break;
    }
  }
  
  public override void SetMute() {
    mute = true;
  }
}
