/*
 * Keeps its object across scene loads and clears Messenger when disabled.
 */
using UnityEngine;

public sealed class MessengerHelper : MonoBehaviour {
  void Awake() {
    DontDestroyOnLoad(this.gameObject);
  }

  public void OnDisable() {
    Messenger.Cleanup();
  }
}
