/*
 * Shows one row of the "more" list. Create instantiates the prefab under a parent, and ShowState
 * binds the row to a reward save. A click opens the store while the app is not installed.
 * Otherwise the click claims the reward, tells UIMore to drop the row and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMoreListItem : MonoBehaviour
{
	public Button mBtn;
	public RawImage mImg;
	public Text mTitle;
	public Text mDesc;
	public Text mRewardDownload;
	public Text mRewardColect;
	public GameObject mBtnDownload;
	public GameObject mBtnCollect;

	private int mRate;
	private AdRewardSave mRewardsave;

	public const int APP_STATE_NOT_INTALL = 1;
	public const int APP_STATE_INSTALLED = 2;
	public const int APP_STATE_REWARED = 3;

	public static UIMoreListItem Create(Transform parent)
	{
		GameObject view = Instantiate(Resources.Load("Prefabs/UIMoreListItem")) as GameObject;
		view.transform.SetParent(parent);
		view.transform.localPosition = Vector3.zero;
		view.transform.localScale = Vector3.one;
		// Local position and scale are reset because SetParent without worldPositionStays=false
		// keeps the world transform.
		return view.GetComponent<UIMoreListItem>();
	}

	/// <summary>
	/// Shows the state.
	/// </summary>
	/// <param name="rewardsave">Reward save.</param>
	public void ShowState(AdRewardSave rewardsave)
	{
		mRewardsave = rewardsave;
		// IsNullOrEmpty already covers null, so an empty icon keeps the current image.
		if (mRewardsave.icon != null && !string.IsNullOrEmpty(mRewardsave.icon))
		{
			StartCoroutine(SolviVex.Utils.SetTexture(mImg, mRewardsave.icon));
		}
		mBtn.onClick.RemoveAllListeners();
		mBtn.onClick.AddListener(() =>
			{
				// The listener reads mRewardsave when clicked, so a later ShowState changes what
				// it acts on. Any state other than 1 takes the claim path.
				if (mRewardsave.state == APP_STATE_NOT_INTALL)
				{
					Singleton<AdRewardBoard>.Instance.OpenMarket(mRewardsave.appId, mRewardsave.url);
					Singleton<AdSdk>.Instance.UmengOnEvent("UmengMorePlayNowEvent", mRewardsave.appId);
				}
				else
				{
					Messenger.Broadcast("MESSAGE_REWARDED_DOWNLOAD_COMPLETE");
					Singleton<AdRewardBoard>.Instance.SetRewardGot(mRewardsave.appId);

					// Removal happens before Destroy so UIMore stops refreshing a row that is
					// about to go away.
					UIControl.gUIControl.uiMore.RemoveItem(this);
					Destroy(gameObject);
					Singleton<AdSdk>.Instance.UmengOnEvent("UmengMoreGetGiftEvent", mRewardsave.appId);
				}
			});
		mTitle.text = mRewardsave.title;
		mDesc.text = mRewardsave.desc;
		if (mRewardsave.state == APP_STATE_NOT_INTALL)
		{
			mBtnDownload.SetActive(true);
			mBtnCollect.SetActive(false);
		}
		else
		{
			mBtnDownload.SetActive(false);
			mBtnCollect.SetActive(true);
		}
	}

	/// <summary>
	/// A row that ShowState has not reached yet has no reward save and is left as it is.
	/// </summary>
	public void RefreshState()
	{
		if (mRewardsave != null)
		{
			ShowState(this.mRewardsave);
		}
	}

	/// <summary>
	/// Needs ShowState first, because mRewardsave is null until then.
	/// </summary>
	public int GetPriority()
	{
		return mRewardsave.reward;
	}

	public void SetRate(int rate)
	{
		mRate = rate;
	}
}
