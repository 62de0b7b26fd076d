/*
 * Rating dialog with five star toggles. Switching any star on logs the rating, records it, adds 5
 * coins and closes the dialog. Closing by any route marks the player as rated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UITipRate : UIFloatDialog
{
	public List<Toggle> mStars;

	bool init = false;
	void Star()
	{
		init = false;
		Init();
	}
	public void Init()
	{
		// Listeners are wired only when exactly five toggles exist; otherwise init stays false and
		// BeforeShow tries again on each show.
		if(mStars != null && mStars.Count == 5)
		{
			mStars[0].onValueChanged.AddListener(StarOne);
			mStars[1].onValueChanged.AddListener(StarTow);
			mStars[2].onValueChanged.AddListener(StarThree);
			mStars[3].onValueChanged.AddListener(StarFour);
			mStars[4].onValueChanged.AddListener(StarFive);
			init = true;
		}
	}
	protected override void BeforeShow()
	{
		if (!init)
		{
			Init();
		}
		// Setting isOn to false can fire onValueChanged with false, and each handler ignores that
		// value, so resetting does not submit a rating.
		if(mStars != null && mStars.Count > 0)
		{
			foreach(Toggle star in mStars)
			{
				star.isOn = false;
			}
		}
	}

	protected override void BeforeClose()
	{
		Singleton<RateController>.Instance.SetIsRated(true);
	}

	public void StarOne(bool ison)
	{
		if (ison)
		{
			StarMark(1);
		}
	}

	public void StarTow(bool ison)
	{
		if (ison)
		{
			StarMark(2);
		}
	}

	public void StarThree(bool ison)
	{
		if (ison)
		{
			StarMark(3);
		}
	}

	public void StarFour(bool ison)
	{
		if (ison)
		{
			StarMark(4);
		}
	}

	public void StarFive(bool ison)
	{
		if (ison)
		{
			StarMark(5);
		}
	}

	public void StarMark(int star)
	{
		Debug.Log("Starnum: " + star);
		Singleton<RateController>.Instance.Rate(star);
		Singleton<DataUser>.Instance.AddCoins(5);
		Close(true);
	}
}
