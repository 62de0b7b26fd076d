/*
 * Loads a remote ad configuration, starts downloading each app's landscape pictures and each icon,
 * and hands out loaded ones by weighted random choice. Init resolves the base URLs and downloads
 * the config, and its callback runs FetchConfig, which fills selfAdUnitList and selfAdIconList and
 * sets inited. Downloads finish later, so the query methods look only at entries whose files have
 * loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using System;

public class SelfAd : Singleton<SelfAd> {
	/// <summary>
	/// Fallback base URLs for Init. The icon and picture ones are prefixes joined with an icon
	/// name, or with an app id and picture name.
	/// </summary>
	public const string conf_url = "http://assets.adserver.example/remote_config/conf/normal.conf";
	public const string icon_url = "http://assets.adserver.example/remote_config/icon/";
	public const string pic_url = "http://assets.adserver.example/remote_config/pic/";
	public bool inited { get; private set; }
	public string mConfUrl { get; private set; }
	public string mIconUrl { get; private set; }
	public string mPicUrl { get; private set; }
	List<SelfAdIconData> selfAdIconList = new List<SelfAdIconData>();
	List<SelfAdUnitData> selfAdUnitList = new List<SelfAdUnitData>();

	void Awake () {
        inited = false;
    }
    
    public void Init(string confUrl, string iconUrl, string picUrl)
    {
        // Null or empty arguments fall back to the constants, so Init(null, null, null) uses all
        // three defaults.
        mConfUrl = !String.IsNullOrEmpty(confUrl) ? confUrl : conf_url;
        mIconUrl = !String.IsNullOrEmpty(iconUrl) ? iconUrl : icon_url;
        mPicUrl = !String.IsNullOrEmpty(picUrl) ? picUrl : pic_url;
        Debug.Log("SelfAd Init, this.mConfUrl: " + mConfUrl);
		Debug.Log("SelfAd Init, this.mIconUrl: " + mIconUrl);
		Debug.Log("SelfAd Init, this.mPicUrl: " + mPicUrl);
        Singleton<AssetDownloader>.Instance.DownloadContent (mConfUrl, 0f, 3, (content) => {
            Debug.Log("AdSdk selfad DownloadContent content: " + content);
            this.StartCoroutine(FetchConfig(content));
        });
    }

    /// <summary>
    /// Runs to completion in its first step, so the lists, inited and AdRewardBoard.InitAds are all
    /// done before it yields. Note that inited is set before any picture has loaded.
    /// </summary>
    private IEnumerator FetchConfig(string content)
	{
		JsonSelfAd json = JsonConvert.DeserializeObject<JsonSelfAd>(content);

		//fetch all app picture and download
		foreach(JsonSelfAdJsonApp appConf in json.app ?? new List<JsonSelfAdJsonApp>())
		{
			// Apps without landscape pictures, or whose package PackageService reports as
			// installed, are skipped.
			if(appConf.lanscape_pic == null || Singleton<PackageService>.Instance.IsPackageInstalled(appConf.id))
				continue;
			foreach(var pic in appConf.lanscape_pic)
			{
                // Each picture gets its own SelfAdUnitData holding just that asset, so an app with
                // two pictures adds two units. FetchPicture only starts the download.
                SelfAdUnitData adUnit = new SelfAdUnitData(mPicUrl, appConf);
				SelfAdUnitAsset asset = new SelfAdUnitAsset();
				asset.assetName = pic;
                asset.assetUrl = mPicUrl + appConf.id + "/" + pic;
				asset.priority = adUnit.priority;
				asset.FetchPicture();

				adUnit.assetsLandscape.Add(asset);

				this.selfAdUnitList.Add(adUnit);
			}
		}

        //fetch all app icon and download
        if (json.icon != null)
        {
            foreach (var value in json.icon)
            {
                // Icons get priority 100 and an empty id, so GetRandomIcon weighs them equally and
                // treats them as not tied to an app.
                SelfAdIconData icon = new SelfAdIconData(mIconUrl, value, 100, string.Empty);
                icon.FetchPicture();
                selfAdIconList.Add(icon);
            }
        }

		inited = true;
		Singleton<AdRewardBoard>.Instance.InitAds();
		yield return 0;
	}

    /// <summary>
    /// Returns a new list with the same unit objects, so changing it leaves selfAdUnitList alone.
    /// Load state is not checked.
    /// </summary>
    public List<SelfAdUnitData> GetAvailableInstallAds()
    {
        List<SelfAdUnitData> list = new List<SelfAdUnitData>();
        foreach (SelfAdUnitData data in selfAdUnitList)
        {
            list.Add(data);
        }
        return list;
    }

    /// <summary>
    /// False until FetchConfig has run. After that it is true only if at least one icon and at
    /// least one unit have loaded, so empty lists give false.
    /// </summary>
    public bool IsShowAd()
    {
        if (inited)
        {
            bool isIconLoaded = false;
            foreach (SelfAdIconData data in selfAdIconList)
            {
                if (data.isLoaded)
                {
                    isIconLoaded = true;
                    break;
                }
            }

            bool isAdLoaded = false;
            foreach (SelfAdUnitData adUnitData in selfAdUnitList)
            {
                if (adUnitData.IsLoaded())
                {
                    isAdLoaded = true;
                    break;
                }
            }
            return isIconLoaded && isAdLoaded;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Makes a weighted pick among loaded icons, optionally filtered to appId. An icon with an id
    /// qualifies only if needAdUnit is false or a loaded unit with that id exists. Returns null
    /// when none qualify.
    /// </summary>
    public SelfAdIconData GetRandomIcon(string appId = "", bool needAdUnit = true)
    {
        SelfAdIconData result = null;
        List<KeyValuePair<int, SelfAdIconData>> randomIconList = new List<KeyValuePair<int, SelfAdIconData>>();
        int total = 0;
        foreach (SelfAdIconData data in selfAdIconList)
        {
            if (!string.IsNullOrEmpty(appId) && data.id != appId)
                continue;

            if (!data.IsLoaded())
                continue;

            if (string.IsNullOrEmpty(data.id))
            {
                total += data.priority;
                randomIconList.Add(new KeyValuePair<int, SelfAdIconData>(total, data));
            }
            else
            {
                if (!needAdUnit)
                {
                    total += data.priority;
                    randomIconList.Add(new KeyValuePair<int, SelfAdIconData>(total, data));
                }
                else
                {
                    SelfAdUnitData adUnitData = GetAdUnitByBundleId(data.id, selfAdUnitList);
                    if (adUnitData != null)
                    {
                        total += data.priority;
                        randomIconList.Add(new KeyValuePair<int, SelfAdIconData>(total, data));
                    }
                }
            }
        }
        // Keys are running totals: priorities 50, 30 and 20 give keys 50, 80 and 100. After
        // reversing, the loop keeps replacing result while the key exceeds rand. So rand 60 stops
        // on the key-80 entry, which owns 50 to 79.
        randomIconList.Reverse();

        if (randomIconList.Count > 0)
        {
            // The int overload excludes total, so rand runs from 0 to total minus one. A total of
            // zero gives 0, no key exceeds it, and null is returned.
            int rand = UnityEngine.Random.Range(0, total);

            foreach (KeyValuePair<int, SelfAdIconData> pair in randomIconList)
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
    /// Returns the first loaded unit whose id equals bundleId, or null. The parameter hides the
    /// field of the same name.
    /// </summary>
    SelfAdUnitData GetAdUnitByBundleId(string bundleId, List<SelfAdUnitData> selfAdUnitList)
    {
        SelfAdUnitData result = null;
        foreach (SelfAdUnitData data in selfAdUnitList)
        {
            if (data.IsLoaded() && data.id == bundleId)
            {
                result = data;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Makes a weighted pick of a loaded unit, then returns its asset for adType. Returns null when
    /// no unit has loaded.
    /// </summary>
    public SelfAdUnit GetAvaiableAd(string adType, bool portrait)
    {
        SelfAdUnitData remoteAppData = null;
        remoteAppData = GetRandomAdUnit(selfAdUnitList);
        return remoteAppData == null ? null : remoteAppData.GetAdAsset(adType);
    }

    /// <summary>
    /// An icon without an id takes any weighted loaded unit, while one with an id needs the loaded
    /// unit of that id. The icon name is passed to GetAdAsset.
    /// </summary>
    public SelfAdUnit GetAvaiableAd(SelfAdIconData iconData, bool portrait)
    {
        SelfAdUnitData remoteAppData = null;
        if (string.IsNullOrEmpty(iconData.id))
        {
            remoteAppData = GetRandomAdUnit(selfAdUnitList);
        }
        else
        {
            remoteAppData = GetAdUnitByBundleId(iconData.id, selfAdUnitList);
        }
        return remoteAppData == null ? null : remoteAppData.GetAdAsset(iconData.icon);
    }

    /// <summary>
    /// Same cumulative-weight pick as GetRandomIcon, over loaded units only.
    /// </summary>
    SelfAdUnitData GetRandomAdUnit(List<SelfAdUnitData> selfAdUnitList)
    {
        SelfAdUnitData result = null;
        List<KeyValuePair<int, SelfAdUnitData>> randomUnitList = new List<KeyValuePair<int, SelfAdUnitData>>();
        int total = 0;
        foreach (SelfAdUnitData data in selfAdUnitList)
        {
            if (data.IsLoaded())
            {
                total += data.priority;
                randomUnitList.Add(new KeyValuePair<int, SelfAdUnitData>(total, data));
            }
            Debug.Log("SelfAd GetRandomAdUnit SelfAdUnitData.IsLoaded() = " + data.IsLoaded() + ", total = " + total);
        }
        randomUnitList.Reverse();

        if (randomUnitList.Count > 0)
        {
            int rand = UnityEngine.Random.Range(0, total);

            foreach (KeyValuePair<int, SelfAdUnitData> pair in randomUnitList)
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
    /// Shape of one app entry in the config JSON. Field names must match the JSON keys as spelled
    /// for JsonConvert to fill them.
    /// </summary>
    public class JsonSelfAdJsonApp
    {
        public List<string> portrait_pic;
        public List<string> lanscape_pic;
        public string url;
        public int priority;
        public string id;
        public string title;
        public string desc;
        public int reward;
    }

    public class JsonSelfAd
    {
        public string show;
        public List<string> icon;
        public List<JsonSelfAdJsonApp> app;
    }
}
