/*
 * Reads remote values on Android through the Umeng online config agent, passing the current Unity
 * activity.
 */
using UnityEngine;

public class UmengRemoteConfig : RemoteConfigProvider {
  AndroidJavaObject onlineConf;
  AndroidJavaObject activity;
  
  public override void Init () {
    AndroidJavaClass playerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
    activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
    
    AndroidJavaClass newConfigClass = new AndroidJavaClass ("com.umeng.onlineconfig.OnlineConfigAgent");
	  onlineConf = newConfigClass.CallStatic<AndroidJavaObject>("getInstance");
    
    onlineConf.Call ("updateOnlineConfig", activity);
    onlineConf.Call ("setDebugMode", true);
    
    // Set only after both Java objects exist, since GetValue uses them whenever ready is true.
    ready = true;
  }

  public override string GetValue (string key) {
    string ret = string.Empty;
    if (ready) {
      ret = onlineConf.Call<string>("getConfigParams", activity, key);
    }
    return ret;
  }
}
