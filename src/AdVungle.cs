/*
 * Adapts the Vungle SDK to AdBase. OnInit registers both placement IDs, then subscribes to SDK
 * events that turn load and completion notices into AdEvent callbacks. Once the SDK signals
 * initialization, both placements are requested. Show calls play a placement only if the SDK
 * reports it available.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdVungle : AdBase {

  public override string ToString() {
    return "vg5";
  }
  
  protected override void OnInit() {
    List<string> placements = new List<string>();
		placements.Add(idInterstitail);
    placements.Add(idVideo);

    // Start time for the load-latency figures logged by adPlayableEvent; it is captured once, so
    // every later playable event measures from init, not from its own request.
    DateTime datetime = DateTime.Now;

    Vungle.setLogEnable (true);
    Vungle.init(appKey, placements.ToArray());
    
    Vungle.onAdFinishedEvent += (placementID, args) => {
      // Only a completed view of the video placement grants the reward; interstitial finishes and
      // partial views are ignored.
      if (args.IsCompletedView && idVideo == placementID) {
        DebugLog("vungle video finish = true, placementID: " + placementID);
        SafeCallback(AdEvent.rewardvideo_finished);
      }
    };
    // Any placement other than the interstitial is reported as a video load. Only a change to
    // playable fires the loaded event.
    Vungle.adPlayableEvent += (placementID, adPlayable) => {
      var subDatetime = System.DateTime.Now - datetime;
      if (adPlayable && placementID == idInterstitail) {
        DebugLog ("request interstitial sec: " + subDatetime.TotalSeconds);
        SafeCallback(AdEvent.interstitial_loaded);
      } else if (adPlayable) {
        DebugLog ("request video sec: " + subDatetime.TotalSeconds);
	
        SafeCallback(AdEvent.rewardvideo_loaded);
      }
      DebugLog("vungle ad state changed! placementID " + placementID + ". Now: " + adPlayable );
    };
    // Both placements are first requested here, after the SDK reports it is initialized.
    Vungle.onInitializeEvent += () => {
      DebugLog("vungle onInitializeEvent");
      RequestInterstitial();
      RequestVideo();
    };

    base.OnInit();
  }

  protected override void RequestInterstitial() {
      Vungle.loadAd(idInterstitail);
  }

  protected override void RequestVideo() {
      Vungle.loadAd(idVideo);
  }

  public override void ShowRewardedVideo() {
    if (IsVideoLoaded()) {
      Vungle.playAd(idVideo);
    }
  }
  
  public override void ShowInterstitial() {
    if (IsInterstitalLoaded()) {
      Vungle.playAd(idInterstitail);
    }
  }
  
  public override void SetMute() {
    Vungle.setSoundEnabled(false);
  }
  
  public override bool IsInterstitalLoaded () {
    return Vungle.isAdvertAvailable(idInterstitail);
  }
  
  public override bool IsVideoLoaded () {
    return Vungle.isAdvertAvailable(idVideo);
  }
}
