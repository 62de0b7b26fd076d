/*
 * Shows one self-served ad image. Create instantiates the prefab and stores the data, size and
 * click callback. It then runs SetSize, which builds a blank texture of the slot size, and
 * SetAssetTexture later destroys that texture and replaces it with a local image file. A missing
 * asset or missing file broadcasts AD_PLACEMENT_FILE_NOT_FOUND with this placement. A click opens
 * the stored URL, swaps item-sized placements to a random ad unit and then runs the callback.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class UIAdPlacement : MonoBehaviour
{
	private RectTransform mRectTransform;
	public SelfAdPlacementUnitData adData { get; private set; }
	public SelfAdPlacementSize itemSize { get; private set; }
	private SelfAdUnit mCurrentAsset;
	private Callback mClickCallback;
	public UnityEngine.UI.RawImage mImage;

	public static UIAdPlacement Create(Transform parent, SelfAdPlacementSize size, SelfAdPlacementUnitData data, Callback clickCallback = null)
	{
		var go = Instantiate(Resources.Load("Prefabs/UIAdPlacement")) as GameObject;
		go.transform.SetParent(parent);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

		var item = go.GetComponent<UIAdPlacement>();
		item.adData = data;
		item.mRectTransform = go.GetComponent<RectTransform>();
		item.itemSize = size;
		item.mClickCallback = clickCallback;
		item.SetSize();
		item.SetAsset();
		return item;
	}

	public void SetAsset()
	{
		Debug.Log("SelfAdPlacement: get asset");
		var asset = adData.GetAdAsset(Singleton<SelfAdPlacement>.Instance.ToString(), itemSize);
		if (asset != null)
		{
			Debug.Log("SelfAdPlacement: assetName: " + asset.assetName);
			// Stored before the image loads, so a click during loading already opens this asset's
			// URL.
			marketUrl = asset.url;
			StartCoroutine(SetAssetTexture(asset));
		} else
		{
			Debug.Log("SelfAdPlacement: asset is null");
			Messenger.Broadcast("AD_PLACEMENT_FILE_NOT_FOUND", this);
		}
	}

	public IEnumerator SetAssetTexture(SelfAdUnit asset)
	{
		// An asset with no file path stops here without a broadcast and leaves the previous image
		// in place.
		if (asset != null && !string.IsNullOrEmpty(asset.texutre))
		{
			var path = asset.texutre;
			Debug.Log("SelfAdPlacement: asset file path" + path);
			if (File.Exists(path))
			{
				path = "file:///" + path;
				var www = new WWW(path);

				while (!www.isDone)
				{
					yield return null;
				}
				// Frees the texture being replaced, whether it is the blank one from SetSize or an
				// earlier ad, before assigning the loaded one.
				Destroy(mImage.texture);
				mImage.texture = www.texture;
				www.Dispose();

				(mImage.texture as Texture2D).filterMode = FilterMode.Point;

				(mImage.texture as Texture2D).Apply();

				// Set only after a successful load; until then the null-conditional in OnClick
				// makes the name part of the event string empty.
				mCurrentAsset = asset;
				Singleton<AdSdk>.Instance.UmengOnEvent("ad_native_show", asset.assetName + "_" + adData.id);
			} else
			{
				Debug.Log("SelfAdPlacement: asset file not found");
				Messenger.Broadcast("AD_PLACEMENT_FILE_NOT_FOUND", this);
			}
		}
	}

	public void SetSize()
	{
		Vector2 size = Vector2.zero;
		// Card slots get 550 by 300 and item slots 310 by 310; any other size keeps Vector2.zero.
		switch (itemSize)
		{
			case SelfAdPlacementSize.SIZE_CARD:
				size = new Vector2(550, 300);
				break;
			case SelfAdPlacementSize.SIZE_ITEM:
				size = new Vector2(310, 310);
				break;
		}
		mRectTransform.sizeDelta = size;
		mImage.texture = new Texture2D((int)size.x, (int)size.y, TextureFormat.ARGB32, false);
	}

	public void ReplaceData()
	{
		var data = Singleton<SelfAdPlacement>.Instance.GetRandomAdUnit();
		// A null random unit keeps the current data and image.
		if (data != null)
		{
			adData = data;
			SetAsset();
		}
	}

	private string marketUrl;

	public void OnClick()
	{
		Debug.Log("SelfAdPlacement: open url: " + marketUrl);
		Application.OpenURL(marketUrl);
		Singleton<AdSdk>.Instance.UmengOnEvent("ad_native_click", mCurrentAsset?.assetName + "_" + adData.id);
		if (itemSize == SelfAdPlacementSize.SIZE_ITEM)
		{
			ReplaceData();
		}
		mClickCallback?.Invoke();
	}
}
