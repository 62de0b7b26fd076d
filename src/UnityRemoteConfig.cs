/*
 * Reads string values from Unity RemoteSettings; ready is set in Init without waiting for the
 * Updated event, which only logs.
 */
using UnityEngine;

public class UnityRemoteConfig : RemoteConfigProvider {

  public override void Init() {
    RemoteSettings.Updated += () => {
      Debug.Log("UnityRemoteConfig UpdatedEventHandler");
    };
    this.ready = true;
  }

  public override string GetValue(string key) {
    string content = string.Empty;
    if (ready) {
      content = RemoteSettings.GetString(key);
    }

    Debug.Log("UnityRemoteConfig GetValue key: " + key + ", value: " + content + ", ready: " + ready);
    return content;
  }
}
