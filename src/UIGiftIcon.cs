/*
 * Drives a gift button that appears once the ad SDK allows the reward board. LateUpdate polls each
 * frame until the button has been filled. Then it either opens the "more" list, or shows a random
 * self-ad icon whose click shows that ad. The hasShow flag stops the polling once the button is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIGiftIcon : MonoBehaviour
{
    public GameObject uiGiftGo;
    public RawImage uiGift;
    public Button uiGiftBtn;
    public bool showMoreDialog;
    private bool hasShow = false;

    void Awake()
    {
        uiGiftGo.SetActive(false);
    }

    void LateUpdate()
    {
        if (hasShow)
        {
            return;
        }

        // While the board is not allowed, the button stays hidden from Awake.
        if (!Singleton<AdSdk>.Instance.IsShowRewardBoard())
        {
            return;
        }

        UpdateGiftIcon();
    }

    void UpdateGiftIcon()
    {
        // Hidden first, so the button stays off when no icon is available; hasShow then remains
        // false and the next frame tries again.
        uiGiftGo.SetActive(false);
        if (showMoreDialog)
        {
            uiGiftBtn.onClick.RemoveAllListeners();
            uiGiftBtn.onClick.AddListener(() =>
            {
                Singleton<AdSdk>.Instance.ShowMore();
            });
            uiGiftGo.SetActive(true);
            hasShow = true;
        }
        else
        {
            SelfAdIconData iconData = Singleton<SelfAd>.Instance.GetRandomIcon();
            if (iconData != null)
            {
                // The icon texture loads in a coroutine, so the button may show briefly before its
                // picture arrives.
                StartCoroutine(SolviVex.Utils.SetTexture(uiGift, iconData.iconUrl));
                uiGiftBtn.onClick.RemoveAllListeners();
                uiGiftBtn.onClick.AddListener(() =>
                {
                    Singleton<AdSdk>.Instance.ShowSelfAd(iconData);
                    // After a click, the button is refilled straight away, so it can show another
                    // promotion; with no icon at hand, polling resumes.
                    hasShow = false;
                    UpdateGiftIcon();
                });
                uiGiftGo.SetActive(true);
                hasShow = true;
            }
        }
    }
}
