/*
 * Float dialog that shows a mask while open and hides it from the after-close callback.
 */
using UnityEngine;
using DG.Tweening;

public class UITimeOut : UIFloatDialog
{
	public GameObject mMask;

	protected override void BeforeShow()
	{
		mMask.gameObject.SetActive(true);
		afterCloseCallback = delegate()
			{
				mMask.gameObject.SetActive(false);
			};
	}

	public void ClickOK()
	{
		DoClose();
	}
}
