/*
 * A Unity UI button that plays a click sound through the shared audio pool, using btn_click.mp3
 * when none is set, then runs normal click handling.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UIButton : Button
{
	[SerializeField] public string mAudioName;
	void Awake()
	{
		if (string.IsNullOrEmpty (mAudioName))
		{
            mAudioName = "btn_click.mp3";
        }
	}

	public override void OnPointerClick (PointerEventData eventData)
	{
        Singleton<AudioSourcePool>.Instance.PlaySound(mAudioName);
		base.OnPointerClick (eventData);
	}
}
