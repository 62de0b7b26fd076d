/*
 * Holds one placement app from the config and its pictures. The constructor turns every picture of
 * every size into a SelfAdPlacementUnitAsset and starts its download. GetAdAsset later picks a
 * loaded asset of the requested size and wraps it, with a tracked click URL, in a SelfAdUnit.
 */
using System.Collections.Generic;

public class SelfAdPlacementUnitData
{
    public List<SelfAdPlacementUnitAsset> assets = new List<SelfAdPlacementUnitAsset>();
    public string url;
    public int priority;
    public string id;
    public string title;
    public string desc;
    public int reward;
	public bool packageInstalled;
    public Dictionary<string,List<string>> pics;

    public SelfAdPlacementUnitData(SelfAdPlacement.JsonSelfAdJsonApp appConf)
	{
        this.url = appConf.url;
        this.priority = appConf.priority;
        this.id = appConf.id;
        this.title = appConf.title;
        this.desc = appConf.desc;
        this.pics = appConf.pics;

        foreach (KeyValuePair<string, List<string>> sizePic in pics)
        {
            foreach (var pic in sizePic.Value)
            {
                SelfAdPlacementUnitAsset asset = new SelfAdPlacementUnitAsset();
                asset.assetName = pic;
                // Pictures live under base_url, then the app id, then the picture name. The size
                // key is not part of the path.
                asset.assetUrl = SelfAdPlacement.base_url + "/" + appConf.id + "/" + pic;
                asset.size = sizePic.Key;
                asset.FetchPicture();

                assets.Add(asset);
            }
        }
	}

    public SelfAdUnit GetAdAsset(string fromAd, SelfAdPlacementSize size)
    {
        SelfAdUnit result = null;
        SelfAdPlacementUnitAsset remoteAsset = null;
        List<KeyValuePair<int, SelfAdPlacementUnitAsset>> randomUnitList = new List<KeyValuePair<int, SelfAdPlacementUnitAsset>>();
        int total = 0;
        foreach (SelfAdPlacementUnitAsset data in assets)
        {
            // Only loaded assets whose size equals the key for the requested size compete. With
            // default priorities each is equally likely.
            if (data.isLoaded && data.size == Singleton<SelfAdPlacement>.Instance.GetKeyBySize(size))
            {
                total += data.priority;
                randomUnitList.Add(new KeyValuePair<int, SelfAdPlacementUnitAsset>(total, data));
            }
        }
        randomUnitList.Reverse();

        if (randomUnitList.Count > 0)
        {
            int rand = UnityEngine.Random.Range(0, total);

            foreach (KeyValuePair<int, SelfAdPlacementUnitAsset> pair in randomUnitList)
            {
                if (pair.Key > rand)
                {
                    remoteAsset = pair.Value;
                }
                else
                {
                    break;
                }
            }
        }

		if(remoteAsset != null)
		{
			result = new SelfAdUnit();
			result.assetName = remoteAsset.assetName;
			string referrer = string.Empty;
			// For fromAd "quit" the referrer is utm_source=<app
			// identifier>&utm_campaign=native,quit. EscapeDataString turns its &, = and , into
			// %26, %3D and %2C, so it stays a single referrer value appended to url with &.
			referrer = "utm_source=" + UnityEngine.Application.identifier + "&utm_campaign=native," + fromAd;
			string escaped = System.Uri.EscapeDataString(referrer);
			result.url = this.url + "&referrer=" + escaped;
			result.texutre = remoteAsset.assetUrl;
		}
        return result;
    }

    public bool IsLoaded()
    {
        bool isLoaded = false;
		// An installed package makes the unit unavailable. Otherwise one loaded asset of any size
		// is enough, even if the size later requested has none.
		if(!packageInstalled)
		{
	        foreach (SelfAdPlacementUnitAsset asset in assets)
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
