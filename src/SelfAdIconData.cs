/// <summary>
/// Holds one icon's name, priority, id and location. iconUrl starts as the remote address and is
/// replaced by a local file path once FetchPicture finds the file in the cache or finishes
/// downloading it, and only then is isLoaded true.
/// </summary>
public class SelfAdIconData
{
    public const string AD_ICON_DOWNLOAD_COMPLETED = "AD_ICON_DOWNLOAD_COMPLETED";

    public string icon;

    public string iconUrl;

    public int priority;
	public string id;

    public SelfAdIconData(string url, string icon, int priority, string id)
    {
        this.icon = icon;
        this.priority = priority;
        // The icon name is appended to the base URL without a separator, so the base has to end
        // with a slash.
        this.iconUrl = url + this.icon;
		this.id = id;
        this.isLoaded = false;
    }

    public bool isLoaded { get; private set; }

    public string ToString()
    {
        return "SelfAdIconData id: " + id + ", iconUrl: " + iconUrl + ", isLoaded: " + isLoaded + ", priority: " + priority;
    }

    public void FetchPicture()
    {
        string localPath = Singleton<AssetDownloader>.Instance.GetCachedAssetFilePath(this.iconUrl);
        if (string.IsNullOrEmpty(localPath))
        {
            // Only the download path broadcasts AD_ICON_DOWNLOAD_COMPLETED. A cache hit sets
            // isLoaded without broadcasting.
            Singleton<AssetDownloader>.Instance.DownloadFile (this.iconUrl, 0.2f, 1, (localSavePath) => {
                UnityEngine.Debug.Log("FetchPicture _picture = " + this.iconUrl + ", localSavePath = " + localSavePath);
                this.iconUrl = localSavePath;
                this.isLoaded = true;
                Messenger.Broadcast<SelfAdIconData>(AD_ICON_DOWNLOAD_COMPLETED, this);
            });
        }
        else
        {
            this.iconUrl = localPath;
            this.isLoaded = true;
        }
    }

    public bool IsLoaded()
    {
        return isLoaded;
    }
}
