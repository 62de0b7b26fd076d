/*
 * Gates hints and the paint guide behind a stored AI credit count or a rewarded video. ShowHint
 * uses a credit at once when AICount is positive and otherwise opens the hint guide.
 * ShowHintByWatch adds reward credits after a finished video.
 */
using UnityEngine;

public class Common : Singleton<Common>
{
    public void ShowMasterModel(Callback onCancel, Callback onWatch, string picName)
    {
        UIControl.gUIControl.ShowPaintGuide(onCancel, onWatch);
    }

    public void ShowHint(Callback onUse, Callback onCancel, Callback onWatch, string picName)
    {
        // With a positive AICount, onUse runs and no dialog is shown.
        if (PlayerPrefs.GetInt("AICount", 0) > 0)
        {
            if (onUse != null)
            {
                onUse();
            }
            return;
        }
        UIControl.gUIControl.ShowHintGuide(onCancel, onWatch);
    }

    public void ShowHintByWatch(int reward, Callback onRewarded)
    {
        ShowRewardedVideo(() =>
        {
            // Credits are saved right away, before the callback runs and the reward popup shows.
            PlayerPrefs.SetInt("AICount", PlayerPrefs.GetInt("AICount", 0) + reward);
            PlayerPrefs.Save();
            if (onRewarded != null)
            {
                onRewarded();
            }
            UIControl.gUIControl.ShowAIReward();
        });
    }

    public void UnlockMasterModelByWatch(Callback onUnlocked)
    {
        ShowRewardedVideo(onUnlocked);
    }

    void ShowRewardedVideo(Callback onFinished)
    {
        // Without a ready video the unavailable notice is shown and onFinished does not run.
        if (Singleton<AdSdk>.Instance.IsVideoReady())
        {
            Singleton<AdSdk>.Instance.ShowRewardedVideo(onFinished);
        }
        else
        {
            UIControl.gUIControl.ShowVideoUnavailable();
        }
    }
}
