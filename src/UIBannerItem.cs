/*
 * Builds one banner whose behaviour depends on substrings of its type. Create returns null for pay
 * banners of VIP users and for video banners without a suitable daily picture. Otherwise it fills
 * in the texts, starts loading the background and button images, and makes paint items for topic
 * or video banners. OnClick logs the click and then, by type, opens the import screen, hands the
 * items to the topic library, plays a rewarded video that unlocks and starts the first item, or
 * opens the payment screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class UIBannerItem : MonoBehaviour
{
    public RawImage mBg;
    public Text mBgTitle;
    public Text mBgDesc;
    public Text mButtonText;
    public Image mButtonBg;
    public Transform mPaintImageParent;

    string mBannerType;
    string mBannerTitle;
    string mTargetPics;

    string mBannerPicName;
    List<UIPaintImageItem> mPaintImageItems = new List<UIPaintImageItem>();
    Sprite[] mButtonBgs;
    Callback<UIDialog> mClickCallback;

    void Awake()
    {
        // Runs when an active prefab is instantiated, so the sprites are loaded before Create
        // calls SetImage and DoSetImage searches them.
        mButtonBgs = Resources.LoadAll<Sprite>("UIButton");
    }

    public static UIBannerItem Create(Transform parent, string bannerType, string bannerPic, string bannerTitle, string bannerdesc, string buttonTag, string buttonPic, string targetPics, Callback<UIDialog> click)
    {
        // Callers must expect null from the three early returns, and no object is instantiated in
        // those cases.
        if (bannerType.Contains("pay") && Singleton<IAPManager>.Instance.IsVIP())
        {
            return null;
        }
        if (bannerType.Contains("video"))
        {
            var data = UIControl.gUIControl.GetTodayVideoNewPic();
            if (data == null) return null;
            var level = Singleton<DataLevel>.Instance.LoadLevel(data.pic_id);
            if (level != null)
            {
                // A video banner is dropped when its level loads as a normal level; a level that
                // fails to load does not drop it.
                if (level.levelType == Define.LevelType.normal)
                {
                    return null;
                }
            }
        }
        
        var go = Instantiate(Resources.Load("Prefabs/UIBannerItem")) as GameObject;
        go.transform.SetParent(parent);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        var item = go.GetComponent<UIBannerItem>();
        item.mBannerType = bannerType;
        item.mBannerTitle = bannerTitle;
        item.mTargetPics = targetPics;

        if (string.IsNullOrEmpty(bannerTitle))
        {
            item.mBgTitle.gameObject.SetActive(false);
        }
		else
		{
			item.mBgTitle.text = bannerTitle;
		}

        if (string.IsNullOrEmpty(bannerdesc))
        {
            item.mBgDesc.gameObject.SetActive(false);
        } else
        {
            item.mBgDesc.text = bannerdesc;
        }


        item.mButtonText.text = buttonTag;
        item.SetImage(bannerPic, buttonPic);

        item.CreatePaintImageItems();
        item.mClickCallback = click;
        return item;
    }

    void SetImage(string banner, string button)
    {
        mBannerPicName = banner;
        StartCoroutine(DoSetImage(banner, button));
    }

    IEnumerator DoSetImage(string banner, string button)
    {
        // A file under persistentDataPath wins over the bundled copy: banner "b1" checks
        // persistentDataPath + "/b1.png" first and otherwise loads Resources "Textures/b1".
        string path = Application.persistentDataPath + "/" + banner + ".png";
        if (File.Exists(path))
        {
            path = "file:///" + path;
            var www = new WWW(path);

            while (!www.isDone)
            {
                yield return null;
            }
            mBg.texture = www.texture;
            www.Dispose();
        }
        else
        {
            mBg.texture = (Texture2D)Resources.Load("Textures/" + banner);
        }

        // Picks the first loaded sprite whose name contains the button string, so a short key can
        // match several names and load order decides; with no match the prefab's sprite stays.
        for (int i = 0; i < mButtonBgs.Length; i++)
        {
			if (mButtonBgs[i].name.Contains(button))
			{
				mButtonBg.sprite = mButtonBgs[i];
				break;
			}
        }
    }

    void CreatePaintImageItems()
    {
        // The type is tested by substring in order, so a type containing both "topic" and "video"
        // takes the topic branch; other types create no items.
        if (mBannerType.Contains("topic"))
        {
            var pics = Singleton<DataManager>.Instance.GetBannerTargetPics(mTargetPics);
            for (int i = 0; i < pics.Count; i++)
            {
                // Only pictures flagged show == 1 get an item, and each is created hidden.
                if (pics[i].show == 1)
				{
					var item = UIPaintImageItem.Create(mPaintImageParent, pics[i].pic_id, pics[i].type, pics[i].timestamp, null);
					mPaintImageItems.Add(item);
					item.gameObject.SetActive(false);
				}

            }
        }
        else if (mBannerType.Contains("video"))
        {
            var data = UIControl.gUIControl.GetTodayVideoNewPic();
            if (data != null)
            {
				var item = UIPaintImageItem.Create(mPaintImageParent, data.pic_id, data.type, data.timestamp, null);
                // The single video item gets StartUpdate(0) and stays visible inside the banner.
                item.StartUpdate(0);
				mPaintImageItems.Add(item);
            }
        }
    }

    public void SetItems(List<UIPaintImageItem> paintImageItems)
    {
        // Keeps the passed list instance itself, not a copy, and moves every item back under this
        // banner, hidden.
        mPaintImageItems = paintImageItems;
        for (int i = 0; i < mPaintImageItems.Count; i++)
        {
            mPaintImageItems[i].transform.SetParent(mPaintImageParent);
            mPaintImageItems[i].gameObject.SetActive(false);
        }
    }

    public void OnClick()
    {
        Singleton<AdSdk>.Instance.UmengOnEvent("banner_click", mBannerPicName);
        if (mBannerType.Contains("selfie"))
        {
            if (mClickCallback != null)
                mClickCallback(UIControl.gUIControl.uiImport);
        }
        else if (mBannerType.Contains("topic"))
        {
            // Set before the callback runs, so the library receives this banner's title and items
            // through it.
            UIControl.gUIControl.uiTopicLibrary.beforeShowCallback = () => 
            {
                UIControl.gUIControl.uiTopicLibrary.SetTitle(mBannerTitle);
                UIControl.gUIControl.uiTopicLibrary.SetItems(this, mPaintImageItems);
            };
                
            if (mClickCallback != null)
                mClickCallback(UIControl.gUIControl.uiTopicLibrary);
                
        }
        else if (mBannerType.Contains("video"))
        {
            if (!Singleton<AdSdk>.Instance.IsVideoReady())
            {
                
            }
            Singleton<AdSdk>.Instance.ShowRewardedVideo(() =>
            {
                // With no items the reward ends with nothing more. Otherwise the unlock tip plays
                // the first item and removes this banner's parent page from the library's banner
                // scroller. Only when a callback exists does it go through loading and game start,
                // hand the callback ui3DGame and close the loading screen.
                if (mPaintImageItems.Count != 0)
                {
                    UIControl.gUIControl.ShowTipUnlock(() =>
                    {
                        mPaintImageItems[0].GoToPlay();
                        UIControl.gUIControl.uiLibrary.mBannerScrollController.RemovePage(transform.parent.GetComponent<RectTransform>());
                        if (mClickCallback != null)
                        {
                            UIControl.gUIControl.Loading(() =>
                            {
                                UIControl.gUIControl.PreStartGame(() =>
                                {
                                    mClickCallback(UIControl.gUIControl.ui3DGame);
                                    UIControl.gUIControl.uiLoading.Close(true);
                                });
                            });
                        }
                    });
                }
            });
            
            
        }
        else if (mBannerType.Contains("pay"))
        {
            // When the store is not ready, the click is logged, a timeout notice is shown and
            // nothing else happens; VIP users never get the payment screen.
            if (!Singleton<IAPManager>.Instance.ready)
            {
                Debug.Log("IAPManager.Instance.ready = " + Singleton<IAPManager>.Instance.ready);
                Singleton<AdSdk>.Instance.UmengOnEvent("iap_not_ready");
                UIControl.gUIControl.ShowTimeOut();
                return;
            }

            if (!Singleton<IAPManager>.Instance.IsVIP())
            {
                UIControl.gUIControl.ShowPay();
                Singleton<AdSdk>.Instance.UmengOnEvent("payment_show", mBannerPicName);
            }
        }
    }
}
