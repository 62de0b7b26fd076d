/*
 * Closes the quit dialog and then asks AdSdk to send the app to the background.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuitWindow : UIFloatDialog
{
	public void Exit()
	{
		Close();
        Singleton<AdSdk>.Instance.SentToBack();
	}
}
