/// <summary>
/// One landscape picture of a SelfAd unit. FetchPicture swaps assetUrl for a local path, taken from
/// the cache at once or after download, and sets isLoaded.
/// </summary>
public class SelfAdUnitAsset
{
    public string assetUrl;
    public string assetName;
    public int priority;

    public SelfAdUnitAsset()
    {
        isLoaded = false;
    }

    public bool isLoaded { get; private set; }

    public void FetchPicture()
    {
        string localPath = Singleton<AssetDownloader>.Instance.GetCachedAssetFilePath(this.assetUrl);
		if (string.IsNullOrEmpty(localPath))
		{
			Singleton<AssetDownloader>.Instance.DownloadFile (this.assetUrl, 2.5f, 1, (localSavePath) => {
				this.assetUrl = localSavePath;
				this.isLoaded = true;
			});
		}
		else
		{
			this.assetUrl = localPath;
			this.isLoaded = true;
		}
    }
}
