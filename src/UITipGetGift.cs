/*
 * Float dialog announcing a gift of tips; the OK button runs an optional callback and then closes
 * the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UITipGetGift : UIFloatDialog
{
	public GameObject mGiftBulb;
	public Text mTipsNum;
	public Text mTipsDesc;

	int tipsNum = 0;
	Callback onClickCallback;

	public void SetGiftText(int giftnum){
		// A zero gift hides the bulb and shows the come-back message, and tipsNum keeps its
		// previous value.
		if(giftnum==0)
		{
			mGiftBulb.SetActive (false);
			mTipsDesc.text = "You have already solved it.\nCome back tomorrow!";
		}else{
			mGiftBulb.SetActive (true);
			tipsNum = giftnum;
			mTipsNum.text = "+"+giftnum.ToString();
			mTipsDesc.text = "Congratulations!\nGet Gift!";
		}
	}
	public void SetClickCallback(Callback cb){
		onClickCallback = cb;
	}
	public void OKBtn(){
		if(onClickCallback!=null){
			onClickCallback();
		}
		Close (true);
	}

	void LateUpdate(){

	}
}
