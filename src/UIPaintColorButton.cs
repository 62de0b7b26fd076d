/*
 * Palette button for one paint color: it shows the color, its 1-based number, a selected state,
 * and a one-time finished state with an animation. Create instantiates the prefab from Resources,
 * parents it, and sets selection and the click callback. SetState then assigns color and id and
 * resets the finished flag, and OnClick reports the id back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPaintColorButton : MonoBehaviour
{
	private int mId;

	public Text mNumber;

	public Image mColorImage;

	public GameObject mSelected;

	public GameObject mFinish;

	public GameObject mFinishedEffect;

	public Animation mAnimation;

	public List<Image> mAnimationImages;

	private Callback<int> mOnClickCallback;

	private bool mFinishedState;

	public static UIPaintColorButton Create(Transform parent, bool selected, Callback<int> cb = null)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UIPaintColorButton")) as GameObject;
		gameObject.transform.SetParent(parent);
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		UIPaintColorButton button = gameObject.GetComponent<UIPaintColorButton>();
		button.SetSelected(selected);
		button.mOnClickCallback = cb;
		return button;
	}

	public void SetState(int number, Color color)
	{
		this.mId = number;
		// Ids are zero-based, so id 0 is labeled 1.
		this.mNumber.text = (number + 1).ToString();
		this.mColorImage.color = color;
		if (this.isColorDark(color))
		{
			this.mNumber.color = Color.white;
		}
		else
		{
			this.mNumber.color = Color.black;
		}
		for (int i = 0; i < this.mAnimationImages.Count; i++)
		{
			this.mAnimationImages[i].color = color;
		}
		this.mFinishedEffect.SetActive(false);
		// Clearing the flag lets SetFinish act again when the button is reused for another color.
		this.mFinishedState = false;
	}

	public void SetSelected(bool selected)
	{
		if (selected)
		{
			this.mSelected.gameObject.SetActive(true);
			// Selected buttons are drawn 10% larger.
			base.transform.localScale = Vector3.one * 1.1f;
		}
		else
		{
			this.mSelected.gameObject.SetActive(false);
			base.transform.localScale = Vector3.one;
		}
	}

	public void SetFinish(bool finished, bool playAnim = true)
	{
		// Once finished, later calls are ignored until SetState resets the state, so passing false
		// cannot undo it.
		if (this.mFinishedState)
		{
			return;
		}
		this.mNumber.gameObject.SetActive(!finished);
		this.mFinish.gameObject.SetActive(finished);
		if (finished)
		{
			this.mFinishedState = true;
			if (playAnim)
			{
				this.PlayAnimation();
			}
		}
	}

	public void OnClick()
	{
		if (this.mOnClickCallback != null)
		{
			this.mOnClickCallback.Invoke(this.mId);
		}
	}

	public void ClearSelf()
	{
		base.gameObject.SetActive(false);
	}

	private bool isColorDark(Color color)
	{
		// Weighted luminance: pure red gives 0.299, so darkness is 0.701 and the number is drawn
		// in white.
		float darkness = 1f - (0.299f * color.r + 0.587f * color.g + 0.114f * color.b);
		return darkness >= 0.5f;
	}

	private void PlayAnimation()
	{
		// Rewinds the default clip so a replay starts from the beginning.
		this.mAnimation[this.mAnimation.clip.name].time = 0f;
		this.mAnimation[this.mAnimation.clip.name].speed = 1f;
		this.mAnimation.Play(this.mAnimation.clip.name);
	}
}
