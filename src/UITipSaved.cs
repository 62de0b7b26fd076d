/*
 * Plays a success or failure animation once the dialog is shown, then closes the dialog.
 */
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
		AnimationClip clip;
		if (isShowSuccess)
		{
			// Clip 0 is used on success and clip 1 on failure.
			clip = mSaveAnimationClip[0];
		}
		else
		{
			clip = mSaveAnimationClip[1];
		}
		mSaveAnimation.Play(clip.name);
		// The dialog stays open for half a second after the clip ends.
		yield return new WaitForSeconds(clip.length + 0.5f);
		Close(true);
	}
}
