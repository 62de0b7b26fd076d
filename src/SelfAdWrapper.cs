/*
 * Adapts the shared SelfAd singleton to the AdBase interface. Init reads the "conf", "icon_url"
 * and "pic_url" own options and passes them to SelfAd. It also looks up the interstitial dialog
 * under the given canvas, and ChangeParent repeats that lookup. Only interstitials are served. The
 * banner calls only log, and IsBannerLoaded always reports false.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelfAdWrapper : AdBase
{
    private SelfAd selfAd;
    private GameObject canvasGo;
    private SelfAdInterstitial uiInterstitial;

    public override string ToString()
    {
        return "own2";
    }

    /// <summary>
    /// Without a config, base.Init is skipped and SelfAd is initialised with empty strings, but go
    /// is still used. A key that repeats keeps its last value.
    /// </summary>
    public override void Init(GameObject go, AdConfig conf, bool gdprState, Callback<AdBase, AdEvent> callback)
    {
        string selfConf = string.Empty;
        string selfIconUrl = string.Empty;
        string selfPictureUrl = string.Empty;
        if (conf != null)
        {
            base.Init(go, conf, gdprState, callback);
            List<KeyValuePair<string, string>> ownOpts = conf.GetOwnOpts();
            foreach (KeyValuePair<string, string> kvp in ownOpts)
            {
                if (kvp.Key == "conf")
                {
                    selfConf = kvp.Value;
                }
                else if (kvp.Key == "icon_url")
                {
                    selfIconUrl = kvp.Value;
                }
                else if (kvp.Key == "pic_url")
                {
                    selfPictureUrl = kvp.Value;
                }
            }
        }
        this.canvasGo = go;
        // Passing true includes inactive children, so a hidden dialog is still found and reused.
        this.uiInterstitial = canvasGo.GetComponentInChildren<SelfAdInterstitial>(true);
        Debug.Log("AdSdk selfad wrapper Init confUrl: " + selfConf);
        Debug.Log("AdSdk selfad wrapper Init iconUrl: " + selfIconUrl);
        Debug.Log("AdSdk selfad wrapper Init picUrl: " + selfPictureUrl);
        selfAd = Singleton<SelfAd>.Instance;
        selfAd.Init(selfConf, selfIconUrl, selfPictureUrl);
    }

    public override void ChangeParent(GameObject go)
    {
        base.ChangeParent(go);
        this.canvasGo = go;
        this.uiInterstitial = canvasGo.GetComponentInChildren<SelfAdInterstitial>(true);
    }

    public override void ShowBanner()
    {
        Debug.Log("SelfAdWrapper ShowBanner");
    }

    public override void HideBanner()
    {
        Debug.Log("SelfAdWrapper HideBanner");
    }

    public override void ShowInterstitial()
    {
        Debug.Log("SelfAdWrapper ShowInterstitial");
        // Asks SelfAd for an ad for the "interstitial" placement. Readiness can be checked first
        // with IsInterstitalLoaded.
        SelfAdUnit adUnit = selfAd.GetAvaiableAd("interstitial", true);
        ShowInterstitial(adUnit);
    }

    /// <summary>
    /// Creates the dialog from the "UIAdsWindow" resource under the canvas when none was found. A
    /// null ad only logs, and no event fires.
    /// </summary>
    public void ShowInterstitial(SelfAdUnit adUnit)
    {
        if (uiInterstitial == null)
        {
            Debug.Log("uiInterstitial == null create one!");
            uiInterstitial = UIDialog.Create<SelfAdInterstitial>(canvasGo.transform, "UIAdsWindow");
        }

        if (adUnit != null)
        {
            uiInterstitial.SetAd(adUnit);
            // The closed event is raised from the dialog's close callback. The opened event below
            // is raised right after the show call returns.
            uiInterstitial.ShowAdInterstitial(() =>
            {
                if (eventCallback != null)
                {
                    eventCallback(this, AdEvent.interstitial_closed);
                }
            });
            if (eventCallback != null)
            {
                eventCallback(this, AdEvent.interstitial_opened);
            }
        }
        else
        {
            Debug.Log("adUnit == null!!!!");
        }
    }

    public override bool IsBannerLoaded()
    {
        return false;
    }

    public override bool IsInterstitalLoaded()
    {
        return selfAd.IsShowAd();
    }
}
