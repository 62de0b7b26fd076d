using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UITipSaved : UIFloatDialog
{
	public Animation mSaveAnimation;
	public AnimationClip[] mSaveAnimationClip;
	public bool isShowSuccess = true;
	protected override void AfterShow()
	{
		StartCoroutine(ShowSaveResult());
	}
	IEnumerator ShowSaveResult()
	{
		AnimationClip mClip;
		if (isShowSuccess)
		{
			mClip = mSaveAnimationClip[0];
		}
		else
		{
			mClip = mSaveAnimationClip[1];
		}
		mSaveAnimation.Play(mClip.name);
		yield return new WaitForSeconds(mClip.length + 0.5f);
		Close(true);
	}
}
