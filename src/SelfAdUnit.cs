/*
 * Plain data holder with three string fields and no behavior.
 */
using UnityEngine;

public class SelfAdUnit {
  public string assetName;
  public string url;
  public string texutre;
}
