/*
 * Starts ad setup as a coroutine that first runs the WatchDog check and waits for it to report
 * init. AdSdk is then initialized only when WatchDog's isDog is false, and FBSdk is initialized
 * either way. The GDPR dialog is shown only when isDog or isTeu is set and the first-show flag is
 * true.
 */
using System.Collections;
using UnityEngine;

public class AdLogicManager:Singleton<AdLogicManager> {
	public void InitAds (Transform canvas) {
		StartCoroutine (DoInitAds(canvas));
	}

	IEnumerator DoInitAds(Transform canvas) {
		Singleton<WatchDog> .Instance.CheckDog (string.Empty);
		// The wait is capped at 50 fixed steps, about one second at Unity's default 0.02 s step,
		// and setup then continues with whatever isDog holds.
		int checkCount = 50;
		while (checkCount > 0 && !Singleton<WatchDog>.Instance.isInit) {
			checkCount--;
			yield return new WaitForFixedUpdate ();
		}

		if (Singleton<WatchDog>.Instance.isDog == false) {
			Singleton<AdSdk> .Instance.Init (canvas.gameObject);
			Singleton<AdSdk> .Instance.OnResume ();
		}
		Singleton<FBSdk> .Instance.Init ();
	}

	public void ShowGDPRDialog(Transform canvas)
	{
		if (Singleton<WatchDog> .Instance.isDog == true
		    || Singleton<WatchDog>.Instance.isTeu == true) 
		{
			if (Singleton<DataGDPRConfirm>.Instance.GetGDPRFirstShow () == true) {
				UIGDPRConfirmDialog gdpr = UIDialog.Create<UIGDPRConfirmDialog> (canvas, "UIGDPRConfirmDialog");
				gdpr.Show (true);
			}
		}
	}
}
