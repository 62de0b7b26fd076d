/*
 * Base provider that never sets ready and returns an empty string for every key.
 */
using UnityEngine;

public class RemoteConfigProvider {
  public bool ready { get; protected set; }

  public virtual void Init(){}
  public virtual string GetValue (string key) {
    return string.Empty;
  }
}
