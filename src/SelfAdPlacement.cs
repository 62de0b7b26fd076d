/*
 * Reads placement options from AdSdk's config and, when enabled, downloads a second ad
 * configuration whose units carry pictures grouped by size. FetchConfig builds one
 * SelfAdPlacementUnitData per app not already installed, which starts the picture downloads, then
 * marks inited and broadcasts AD_PLACEMENT_READY. GetAvaiableAd then picks a loaded unit by
 * priority weight and asks it for an asset of the requested size key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class SelfAdPlacement : Singleton<SelfAdPlacement>
{
    public bool isEnabled = false;
    public const string AD_PLACEMENT_READY = "AD_PLACEMENT_READY";
    public const string AD_PLACEMENT_FILE_NOT_FOUND = "AD_PLACEMENT_FILE_NOT_FOUND";
	public const string conf_url = "http://assets.adserver.example/placement/conf/colorpixel.conf";
	public const string base_url = "http://assets.adserver.example/placement";
    /// <summary>
    /// These stay -1 unless the placement options carry card_index or item_step.
    /// </summary>
    public int cardIndex = -1;
    public int itemStep = -1;

    public string ToString()
    {
        return "placement";
    }
    public bool inited { get; private set; }
    public string mConfUrl { get; private set; }
    List<SelfAdPlacementUnitData> selfAdPlacementUnitList = new List<SelfAdPlacementUnitData>();

    void Awake()
    {
        inited = false;
    }

    public void Init()
    {
        string confUrl = string.Empty;
        // Without AdSdk's config nothing is read and the placement stays disabled.
        if (Singleton<AdSdk>.Instance.adConfg == null)
            return;
        List<KeyValuePair<string, string>> opts = Singleton<AdSdk>.Instance.adConfg.GetPlacementOpts();
        // Options are read in order, so a repeated conf, card_index or item_step key keeps its
        // last value. The exe key only enables: any value other than 1 leaves isEnabled unchanged.
        foreach (KeyValuePair<string, string> pair in opts)
        {
            if (pair.Key == "exe" && pair.Value == "1")
            {
                isEnabled = true;
            }
            else if (pair.Key == "conf")
            {
                confUrl = pair.Value;
            }
            else if (pair.Key == "card_index" && !string.IsNullOrEmpty(pair.Value))
            {
                // int.Parse throws on non-numeric text, which stops the rest of Init.
                cardIndex = int.Parse(pair.Value);
            }
            else if (pair.Key == "item_step" && !string.IsNullOrEmpty(pair.Value))
            {
                itemStep = int.Parse(pair.Value);
            }
        }

        if (isEnabled)
        {
            // An empty or missing conf option falls back to conf_url.
            mConfUrl = !String.IsNullOrEmpty(confUrl) ? confUrl : conf_url;
            Debug.Log("SelfAdPlacement Init, this.mConfUrl: " + mConfUrl);
            Singleton<AssetDownloader>.Instance.DownloadContent(mConfUrl, 0f, 3, (content) =>
            {
                Debug.Log("AdSdk SelfAdPlacement DownloadContent content: " + content);
                this.StartCoroutine(FetchConfig(content));
            });
        }
    }

    private IEnumerator FetchConfig(string content)
    {
        JsonSelfAd json = JsonConvert.DeserializeObject<JsonSelfAd>(content);
        //fetch all app picture and download
        foreach (JsonSelfAdJsonApp appConf in json.adunits)
        {
            // Apps whose package is installed get no unit at all.
            if (Singleton<PackageService>.Instance.IsPackageInstalled(appConf.id))
                continue;
            var remoteApp = new SelfAdPlacementUnitData(appConf);

            this.selfAdPlacementUnitList.Add(remoteApp);
        }
        
        inited = true;
        // Sent right after the units are built, before their pictures finish. Listeners still see
        // only loaded units through GetRandomAdUnit.
        Messenger.Broadcast(AD_PLACEMENT_READY);
        yield return 0;
    }

    /// <summary>
    /// Maps a size to the width-by-height key used in the config's pics dictionary, which each
    /// asset stores as its size. An unlisted value gives an empty string, which matches no asset.
    /// </summary>
    public string GetKeyBySize(SelfAdPlacementSize size)
    {
        string sizeKey = string.Empty;
        switch(size)
        {
            case SelfAdPlacementSize.SIZE_CARD:
                sizeKey = "550x300";
                break;
            case SelfAdPlacementSize.SIZE_ITEM:
                sizeKey = "400x400";
                break;
            case SelfAdPlacementSize.SIZE_LANSCAPE:
                sizeKey = "1280x720";
                break;
            case SelfAdPlacementSize.SIZE_PORTRAIT:
                sizeKey = "720x1280";
                break;
        }
        return sizeKey;
    }
    public SelfAdUnit GetAvaiableAd(string adType, SelfAdPlacementSize size)
    {
        SelfAdPlacementUnitData remoteAppData = null;
        remoteAppData = GetRandomAdUnit();
        return remoteAppData == null ? null : remoteAppData.GetAdAsset(adType, size);
    }

    /// <summary>
    /// Same cumulative-weight pick as in SelfAd. Priorities 10 and 30 give keys 10 and 40, so rand
    /// 0 to 9 picks the first unit and rand 10 to 39 the second. Returns null when none are loaded.
    /// </summary>
    public SelfAdPlacementUnitData GetRandomAdUnit()
    {
        SelfAdPlacementUnitData result = null;
        List<KeyValuePair<int, SelfAdPlacementUnitData>> randomUnitList = new List<KeyValuePair<int, SelfAdPlacementUnitData>>();
        int total = 0;
        foreach (SelfAdPlacementUnitData data in selfAdPlacementUnitList)
        {
            if (data.IsLoaded())
            {
                total += data.priority;
                randomUnitList.Add(new KeyValuePair<int, SelfAdPlacementUnitData>(total, data));
            }
            Debug.Log("SelfAdPlacement GetRandomAdUnit SelfAdPlacementUnitData.IsLoaded() = " + data.IsLoaded() + ", total = " + total);
        }
        randomUnitList.Reverse();

        if (randomUnitList.Count > 0)
        {
            int rand = UnityEngine.Random.Range(0, total);

            foreach (KeyValuePair<int, SelfAdPlacementUnitData> pair in randomUnitList)
            {
                if (pair.Key > rand)
                {
                    result = pair.Value;
                }
                else
                {
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Config JSON shape. pics maps a size key such as 550x300 to picture names.
    /// </summary>
    public class JsonSelfAdJsonApp
    {
        public Dictionary<string, List<string>> pics;
        public string url;
        public int priority;
        public string id;
        public string title;
        public string desc;
    }

    public class JsonSelfAd
    {
        public string show;
        public List<JsonSelfAdJsonApp> adunits;
    }
}
