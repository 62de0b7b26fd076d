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
			int num = 1;
			StarMark(num);
		}
	}

	public void StarTow(bool ison)
	{
		if (ison)
		{
			int num = 2;
			StarMark(num);
		}
	}

	public void StarThree(bool ison)
	{
		if (ison)
		{
			int num = 3;
			StarMark(num);
		}
	}

	public void StarFour(bool ison)
	{
		if (ison)
		{
			int num = 4;
			StarMark(num);
		}
	}

	public void StarFive(bool ison)
	{
		if (ison)
		{
			int num = 5;
			StarMark(num);
		}
	}

	public void StarMark(int num)
	{
		Debug.Log("Starnum: " + num);
		Singleton<RateController>.Instance.Rate(num);
		Singleton<DataUser>.Instance.AddCoins(5);
		Close(true);
	}
}
