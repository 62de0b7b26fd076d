/*
 * Wraps one promoted app from a self-ad configuration: the constructor copies the app's fields and
 * builds a portrait asset list, starting each picture's fetch at once. GetAdAsset then picks one
 * loaded picture by weighted chance and turns it into a SelfAdUnit whose store link carries a
 * tracking referrer. IsLoaded tells callers whether such a pick can succeed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SelfAdUnitData
{
    public string url;
    public int priority;
    public string id;
    public string title;
    public string desc;
    public int reward;
    public List<SelfAdUnitAsset> assetsPortrait = new List<SelfAdUnitAsset>();
    public List<SelfAdUnitAsset> assetsLandscape = new List<SelfAdUnitAsset>();
    public bool packageInstalled;

    /// <summary>
    /// The url parameter is only the base for picture URLs; the unit's own link comes from
    /// appConf.url.
    /// </summary>
    public SelfAdUnitData(string url, SelfAd.JsonSelfAdJsonApp appConf)
    {
        this.url = appConf.url;
        this.priority = appConf.priority;
        this.id = appConf.id;
        this.title = appConf.title;
        this.desc = appConf.desc;
        this.reward = appConf.reward;

        foreach (string portraitPic in appConf.portrait_pic)
        {
            // Each entry is "name" or "name,weight"; with no weight the picture gets weight 1. A
            // non-numeric weight makes int.Parse throw.
            string[] picInfo = portraitPic.Split(',');
            string picName = picInfo[0];
            int picPriority = picInfo.Length > 1 ? int.Parse(picInfo[1]) : 1;
            SelfAdUnitAsset asset = new SelfAdUnitAsset();
            asset.assetName = picName;
            asset.assetUrl = url + picName;
            asset.priority = picPriority;
            asset.FetchPicture();
            this.assetsPortrait.Add(asset);
        }
    }

    /// <summary>
    /// Only pictures that have finished loading take part. The result is null when none has loaded
    /// or when every loaded weight is zero.
    /// </summary>
    public SelfAdUnit GetAdAsset(string fromAd)
    {
        SelfAdUnit ret = null;
        SelfAdUnitAsset selectedAsset = null;

        List<KeyValuePair<int,SelfAdUnitAsset>> accumList = new List<KeyValuePair<int,SelfAdUnitAsset>>();
        int accumPriority = 0;
        foreach (SelfAdUnitAsset asset in assetsPortrait)
        {
            if (asset.isLoaded)
            {
                // Running totals turn weights into ranges. With weights A=1 and B=3 the list holds
                // (1,A) and (4,B).
                accumPriority += asset.priority;
                accumList.Add(new KeyValuePair<int, SelfAdUnitAsset>(accumPriority, asset));
            }
        }
        // The list now runs from the largest total down, so the loop below can stop at the first
        // total that is not above the selector.
        accumList.Reverse();

        // Random
        if (accumList.Count > 0)
        {
            int selector = UnityEngine.Random.Range(0, accumPriority);
            foreach (KeyValuePair<int, SelfAdUnitAsset> kvp in accumList)
            {
                // The last total still above the selector wins, which is the smallest total
                // greater than it. With (4,B),(1,A), a selector of 0 picks A and a selector of 1
                // to 3 picks B, so B wins three times in four.
                if (kvp.Key > selector)
                {
                    selectedAsset = kvp.Value;
                }
                else
                {
                    break;
                }
            }
        }

        if (selectedAsset != null)
        {
            ret = new SelfAdUnit();
            ret.assetName = selectedAsset.assetName;

            string referrer = string.Empty;
            // The whole referrer string is escaped as one value, so its "&" and "=" do not split
            // the outer query string.
            referrer = "utm_source=" + Application.identifier + "&utm_campaign=" + selectedAsset.assetName + "," + fromAd;
            string escaped = Uri.EscapeDataString(referrer);
            ret.url = url + "&referrer=" + escaped;
            // The picture's URL is stored here, not a loaded texture.
            ret.texutre = selectedAsset.assetUrl;
        }

        return ret;
    }

    public bool IsLoaded()
    {
        // An app whose package is already installed never counts as loaded, whatever its pictures'
        // state.
        bool isLoaded = false;
        if (!this.packageInstalled)
        {
            foreach (SelfAdUnitAsset asset in assetsPortrait)
            {
                if (asset.isLoaded)
                {
                    isLoaded = true;
                    break;
                }
            }
        }
        return isLoaded;
    }
}
