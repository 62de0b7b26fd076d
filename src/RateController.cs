/*
 * Decides when to show the rate prompt and persists the ask count and rated flag through
 * GameSaveData under one key. Each IsShowRate call counts as an ask, and the prompt appears on
 * every Nth ask, with N taken from AdSdk.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RateController : Singleton<RateController>
{
  [Serializable]
  public class RateCtrlSaveDate {
    public int askedRateTime;
    public bool isRated;
  }
  
  private RateCtrlSaveDate saveData;

  public bool rated
  {
    get { return saveData.isRated; }
  }

  void Awake()
  {
    // Null means nothing was saved yet, so the defaults start at zero asks and unrated.
    saveData = Singleton<GameSaveData>.Instance.Load<RateCtrlSaveDate>("RateCtrlSaveDate");
    if (saveData == null)
    {
      saveData = new RateCtrlSaveDate();
      saveData.askedRateTime = 0;
      saveData.isRated = false;
    }
  }

  void Save()
  {
    Singleton<GameSaveData>.Instance.Save("RateCtrlSaveDate", saveData);
  }

  public bool IsShowRate()
  {
    bool show = false;
    Debug.Log("showSelfAd = " + Singleton<AdSdk>.Instance.IsShowSelfAd() + "; saveData.isRated = " + !saveData.isRated);
    if (Singleton<AdSdk>.Instance.IsShowSelfAd() && !saveData.isRated)
    {
      saveData.askedRateTime++;
      Save();

      int rate_pop = Singleton<AdSdk>.Instance.GetRatePopTimes();
      if (rate_pop > 0)
      {
        // For example, with rate_pop 3, asks 3, 6 and 9 return true; a rate_pop of zero or less
        // never shows the prompt.
        show = (saveData.askedRateTime % rate_pop) == 0;
      }
      Debug.Log("RateController IsShowRate show = " + show + ", saveData.askedRateTime = " + saveData.askedRateTime + ", rate_pop: " + rate_pop);
    }
    else
    {
      Debug.Log("RateController not allow to rate or already rated!");
    }

    return show;
  }

  bool IsRatePass(int star)
  {
    // Only ratings above three call ShowRate, but Rate marks the user as rated for any star count,
    // which ends further prompts.
    return star > 3;
  }
  
  public void Rate(int star) {
    if (IsRatePass(star)) {
      ShowRate ();
    }
    
    Debug.Log("RateController Rate star = " + star);
    saveData.isRated = true;
    Save();
  }

  public void ShowRate () {
    using (AndroidJavaClass cls = new AndroidJavaClass ("com.dallerix.draw.PixelColor3D.util.CommunicateWithRemote")) {
      cls.CallStatic ("showRate");
    }
  }

  public void SetIsRated(bool rated)
  {
    saveData.isRated = rated;
    Save();
  }
}
