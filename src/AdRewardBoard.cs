/*
 * Keeps a saved list of install-reward entries, one per app id, under the key "AdRewardSave".
 * Awake loads the list, moves entries whose package is now installed to the installed state,
 * saves, and listens for icon downloads. InitAds rebuilds the list from SelfAd's available ads
 * once SelfAd is inited. After that rebuild, GetAdRewardList returns the entries not yet rewarded,
 * and SetRewardGot marks one as rewarded and saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolviVex;

/// <summary>
/// One advertised app's record. Its state goes from 1 (not installed) to 2 (installed) to 3
/// (rewarded), and only the step from 1 to 2 is re-checked against installed packages.
/// </summary>
public class AdRewardSave
{
	public string appId;
	public int state;

	public string version;
	public string title;
	public string desc;
	public string url;
	public string icon;
	public int reward;

	public const int APP_STATE_NOT_INTALL = 1;
	public const int APP_STATE_INSTALLED = 2;
	public const int APP_STATE_REWARED = 3;

	public AdRewardSave()
	{
	}

	public AdRewardSave(SelfAdUnitData ad, SelfAdIconData adIconData)
	{
		appId = ad.id;
		reward = ad.reward;
		state = Utils.IsPackageInstalled (ad.id) ? APP_STATE_INSTALLED : APP_STATE_NOT_INTALL;

		version = "1.0";
		title = ad.title;
		desc = ad.desc;
		// Example: ad.url "U" gives "U&utm_source=<app identifier>&utm_campaign=more", so ad.url
		// is expected to already carry a query string.
		url = string.Format("{0}&utm_source={1}&utm_campaign=more", ad.url, Application.identifier);
		icon = adIconData == null ? string.Empty : adIconData.iconUrl;
	}
}

public class AdRewardBoard:Singleton<AdRewardBoard>
{
	private List<AdRewardSave> adRewardSave;

	public bool inited{ get; private set; }

	void Awake()
	{
		try {
			// A load that throws is logged and treated as no data, so the list stays null until
			// AsyncInitAds creates it.
			adRewardSave = Singleton<GameSaveData> .Instance.Load<List<AdRewardSave>>("AdRewardSave");
		} catch(Exception e) {
			Debug.Log ("AdRewardBoard load data exp: " + e.Message);
			adRewardSave = null;
		}

		if (adRewardSave != null) {
			for (int i = 0; i < adRewardSave.Count; i++) {
				if (adRewardSave [i].state == AdRewardSave.APP_STATE_NOT_INTALL) {
					adRewardSave [i].state = Utils.IsPackageInstalled (adRewardSave [i].appId) ? AdRewardSave.APP_STATE_INSTALLED : AdRewardSave.APP_STATE_NOT_INTALL;
				}
			}
			// Saves straight after the install re-check so the updated states persist.
			Save ();
		}

		Messenger.AddListener<SelfAdIconData> ("AD_ICON_DOWNLOAD_COMPLETED", OnAdIconDownload);
	}

	void Save()
	{
		if (adRewardSave != null) {
			Singleton<GameSaveData> .Instance.Save("AdRewardSave", adRewardSave);
		}
	}

	void OnAdIconDownload(SelfAdIconData adIcon)
	{
		if (adRewardSave == null) {
			return;
		}
		// Matches the icon by app id, so icons for apps not in the list change nothing.
		int index = adRewardSave.FindIndex (obj => obj.appId == adIcon.id);
		if (index != -1) {
			adRewardSave [index].icon = adIcon == null ? string.Empty : adIcon.iconUrl;
			Save ();
		}
	}

	public void InitAds()
	{
		// If SelfAd is not ready, nothing starts, inited stays false, and GetAdRewardList keeps
		// returning an empty list.
		if (Singleton <SelfAd>.Instance.inited == false) {
			return;
		}
		StartCoroutine(AsyncInitAds());
	}

	IEnumerator AsyncInitAds()
	{
		List<SelfAdUnitData> ads = Singleton <SelfAd>.Instance.GetAvailableInstallAds ();
		if (ads == null) {
			yield break;
		}

		if (adRewardSave == null) {
			adRewardSave = new List<AdRewardSave> ();
		} else {
			// Entries that are not installed are dropped and come back only if SelfAd still offers
			// them, while installed and rewarded entries are kept even when no longer offered.
			adRewardSave = adRewardSave.FindAll (obj => obj.state == AdRewardSave.APP_STATE_INSTALLED
			|| obj.state == AdRewardSave.APP_STATE_REWARED);
		}
			
		foreach (var ad in ads) {
			// Waits one frame per ad, which spreads the icon lookups across frames.
			yield return new WaitForEndOfFrame ();
			SelfAdIconData adIcon = Singleton<SelfAd> .Instance.GetRandomIcon (ad.id);
			// A new app gets its state from the current install check, while an existing entry
			// keeps its state and only takes the freshly chosen icon.
			if (adRewardSave.Exists (obj => obj.appId == ad.id) == false) {
				adRewardSave.Add (new AdRewardSave (ad, adIcon));
			} else {
				int index = adRewardSave.FindIndex (obj => obj.appId == ad.id);
				if (index != -1) {
					adRewardSave [index].icon = adIcon == null ? string.Empty : adIcon.iconUrl;
				}
			}
		}
		// Set only after the loop, so the board reads as empty while the rebuild runs.
		inited = true;
	}

	public void RefreshAllState()
	{
		Utils.GetAllPackages ();
		if (adRewardSave != null) {
			for (int i = 0; i < adRewardSave.Count; i++) {
				if (adRewardSave [i].state == AdRewardSave.APP_STATE_NOT_INTALL) {
					adRewardSave [i].state = Utils.IsPackageInstalled (adRewardSave [i].appId) ? AdRewardSave.APP_STATE_INSTALLED : AdRewardSave.APP_STATE_NOT_INTALL;
				}
			}
			Save ();
		}
	}

	public List<AdRewardSave> GetAdRewardList()
	{
		List<AdRewardSave> list = new List<AdRewardSave> ();
		if (inited == false) {
			return list;
		}

		if (inited == true && Singleton<SelfAd>.Instance.inited == true) {
			// Returns only states 1 and 2, so rewarded apps leave the board. The result is a new
			// list, so adding to or removing from it leaves the stored list unchanged.
			List<AdRewardSave> ls = adRewardSave.FindAll (obj => obj.state == AdRewardSave.APP_STATE_NOT_INTALL
				|| obj.state == AdRewardSave.APP_STATE_INSTALLED);
			if (ls != null) {
				list.AddRange (ls);
			}
		}
		return list;
	}

	public void OpenMarket(string appId, string url)
	{
		Application.OpenURL(url);
	}

	/// <summary>
	/// Only the first entry with this id is marked, and the list is saved even when no id matches.
	/// </summary>
	public void SetRewardGot(string appId)
	{
		for (int i = 0; i < adRewardSave.Count; i++) {
			if (adRewardSave [i].appId == appId) {
				adRewardSave [i].state = AdRewardSave.APP_STATE_REWARED;
				break;
			}
		}
		Save ();
	}
}
