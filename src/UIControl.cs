/*
 * Central scene controller for a coloring game. It keeps a static reference to itself, starts the
 * ad, Facebook, audio, pooling and purchase services in Awake, then closes every panel and opens
 * the library in Start. It holds the level being painted, and its methods let other code set pixel
 * colors, mark the level finished, save it and stamp its edit time. Popup dialogs are created on
 * demand under the canvas and kept in fields, which stops most of them from opening twice. Pausing
 * and resuming the app pauses or resumes the ad SDK and schedules or clears a reminder about an
 * unfinished level.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class UIControl : MonoBehaviour
{
    #region Public Variables

    /// <summary>
    /// Static handle to the instance, assigned in Awake; if several UIControl objects exist, the
    /// one whose Awake runs last is kept.
    /// </summary>
    public static UIControl gUIControl;
    public Transform mZoomCameraTransform;
    public Canvas canvas;

	#endregion


	#region Private Variables

	float mMaxZoomCameraDistance;
	float mMoreMaxZoomCameraDistance;

	float mBeginShowNumberDistance;
	float mEndShowNumberDistance;
	#endregion


	#region Property
	/// <summary>
	/// Level being painted; SetLevelFinishedState, SetLevelPixelColor and SaveDataLevel use it
	/// without a null check, so it must be set first, for example through SetCurrentLevelState.
	/// </summary>
	public DataLevelSave mCurrentDataLevel{ get; set;}
	public Texture2D mCurrentLevelTexture{ get; set;}
	public List<Color> mCurrentLevelColors{ get; set;}
	public List<Color> mCurrentLevelBlackAndWhite{ get; set;}
	public int mCurrentColorIndex{ get; set;}


	//当前作品保存时间，无论是否保存都会及时更新
	//(用于区分作品图片保存的时间并排序)
	public Dictionary<string,int> mLevelsTimeStamp{ get; set;}

	/// <summary>
	/// Set only by OnAdSdkEventFire from banner loaded and failed events, so it reflects the latest
	/// banner result and starts false.
	/// </summary>
	public bool mAdBannerLoaded{ get; private set; }



    public UIDialog mCurrentTopDialog { get; set; }
    #endregion


    #region UI

    public UILibrary uiLibrary;
	public UIOption uiOption;
	public UITopicLibrary uiTopicLibrary;
	public UILevel uiLevel;
	public UIMyWorks uiMyWorks;
	public UIImport uiImport;
	public UI3DGame ui3DGame;
    public UILoading uiLoading;
    public UIMore uiMore;

	public UIPopup uiTimeOut;
	public UIPopup uiRateBack;
	public UIPopup uiUnlock;
	public UIPopup UIReward;

    public UIHintGuide UIAIColorGuide;
    public UIHintGuide uiPaintGuide;
    public UIGuide uiGuide;

    UIPay uiPay;
	UITipSaved uiTipSave;
	UITipSaved uiTipDone;
	UITipGetGift uiGetGiftAds;
	UITipGetGift uiGetGiftDownloads;
    UITipRate uiRate;

    UITipVideoUnavailable uiVideoUnavailable;
    #endregion

    /// <summary>
    /// Handle of the running pixel-painting coroutine so StopPaintPixelAnim can stop it; null when
    /// none is tracked.
    /// </summary>
    Coroutine mPaintCoroutine;

    void Awake()
    {
        Application.targetFrameRate = 60;
        gUIControl = this;

        //初始化广告sdk（友盟,admob等等）
        Singleton<AdSdk>.Instance.Init(canvas.gameObject);

        mCurrentColorIndex = 0;
        // Created in Awake because AddLevelTimeStamp writes to it without a null check.
        mLevelsTimeStamp = new Dictionary<string, int>();


        //初始化FaceBook
        Singleton<FBSdk>.Instance.Init();

        //cached path
        Singleton<AudioSourcePool>.Instance.defaultPath = "Sound/";
        Singleton<WidgetPool>.Instance.Init();

        // Ad SDK events arrive through the Messenger under this key and go to OnAdSdkEventFire,
        // which tracks banner state.
        Messenger.AddListener<AdBase, AdBase.AdEvent>("MESSAGE_ADSDK_EVENT", OnAdSdkEventFire);

        //GDPR同意相关，新的广告法规
        Singleton<AdLogicManager>.Instance.ShowGDPRDialog(canvas.transform);
        // The GDPR consent dialog is requested before ads are initialized, both parented to the
        // canvas.
        Singleton<AdLogicManager>.Instance.InitAds(canvas.transform);


        Singleton<IAPManager>.Instance.InitializePurchasing(null);
    }

    void Start()
    {
        // Start runs after every Awake, so every panel is closed first, then the loading screen,
        // and only the library is shown; the ad SDK is then resumed and any pending reminder
        // cleared, as on a resume.
        uiLibrary.Close(false);
        uiOption.Close(false);
        uiTopicLibrary.Close(false);
        uiLevel.Close(false);
        uiMyWorks.Close(false);
        uiImport.Close(false);
        ui3DGame.Close(false);

        uiLoading.Close(true);

        uiLibrary.Show(true);

        Singleton<AdSdk>.Instance.OnResume();
        RemoveNotification();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Resuming (pauseStatus false) resumes the ad SDK and clears the reminder; pausing pauses
        // the SDK and may schedule one.
        if (!pauseStatus)
        {
            Singleton<AdSdk>.Instance.OnResume();
            RemoveNotification();
            return;
        }
        Singleton<AdSdk>.Instance.OnPause();
        AddNotification();
    }

    /// <summary>
    /// Scans the new pictures from DataManager in order and returns the first whose type equals the
    /// video level type, or null when none matches; e.g. if only the third and fifth entries are
    /// video, the third is returned.
    /// </summary>
    public DataPics GetTodayVideoNewPic()
    {
        DataPics p =null;
        List<DataPics> pics = Singleton<DataManager>.Instance.GetNewPics();
        for (int i = 0; i < pics.Count; i++)
        {
            if (pics[i].type == (int)Define.LevelType.video)
            {
                p = pics[i];
                break;
            }
        }
        return p;
    }
    public void SetCurrentLevelState(DataLevelSave datalevel)
    {
        mCurrentDataLevel = datalevel;
    }
    public void PreStartGame(Callback finished)
    {
        // The game object is activated before its PreStartGame coroutine starts; the coroutine
        // runs on this component and receives finished.
        ui3DGame.gameObject.SetActive(true);

        StartCoroutine(ui3DGame.PreStartGame(finished));
    }
    public void AfterFinishGame()
    {
        StopPaintPixelAnim();
	}

    public void StopPaintPixelAnim()
    {
        if (mPaintCoroutine != null)
        {
            StopCoroutine(mPaintCoroutine);
            mPaintCoroutine = null;
        }
    }
    public void PaintPixelsImage(Callback finish )
    {

        // Runs ui3DGame.SetAllPixelsCorrectColor as a coroutine on this component and keeps its
        // handle so StopPaintPixelAnim can end it early; finish is handed to that coroutine.
        mPaintCoroutine = StartCoroutine(ui3DGame.SetAllPixelsCorrectColor(finish));


    }



    public void SetLevelFinishedState(bool finished)
    {
        mCurrentDataLevel.levelFinished = finished;
    }
    public void SetLevelPixelColor(int index, int value)
    {
        // index must lie within levelCurrentColorIds; the change stays in memory until
        // SaveDataLevel writes the level.
        mCurrentDataLevel.levelCurrentColorIds[index] = value;
    }


    public void SaveDataLevel(bool saveUserPaintedImage=false)
    {
		
        // Saves the whole current level object through DataLevel, keyed by its fileName.
        Singleton<DataLevel>.Instance.SaveLevel(mCurrentDataLevel.fileName,mCurrentDataLevel);
	}

    public void AddLevelTimeStamp()
    {
        // Without a current level there is no file name to key on, so nothing is recorded.
        if (mCurrentDataLevel == null)
            return;

        // Inserts or overwrites the timestamp for this level's fileName, so each level keeps only
        // its latest stamp; calling twice leaves the second timestamp.
        if(!mLevelsTimeStamp.ContainsKey(mCurrentDataLevel.fileName))
        {
            mLevelsTimeStamp.Add(mCurrentDataLevel.fileName, SolviVex.Utils.GetTimeStamp());
		}
        else
        {
            mLevelsTimeStamp[mCurrentDataLevel.fileName] = SolviVex.Utils.GetTimeStamp();
        }

    }

    public void AddNotification()
    {
        // A reminder is scheduled only while a level is loaded and not finished; it uses
        // notification id 1000, the same id RemoveNotification clears.
        if (mCurrentDataLevel != null && !mCurrentDataLevel.levelFinished)
        {
            Singleton<AlarmReceiver>.Instance.SetNotification(1000, "您有未完成的填色，点击继续？", 1);
        }
    }

    public void RemoveNotification()
    {
        Singleton<AlarmReceiver>.Instance.CleanNotification(1000);
    }

    #region UI Show

    public void Loading(Callback loading)
    {
        // The callback is attached before Show is called, so the loading panel already holds it
        // when showing starts.
        uiLoading.afterShowCallback = loading;
        uiLoading.Show(true);
    }
    public void ShowMore()
    {
        uiMore.Show(true);
    }
    public void ShowPay()
    {
        // Dialogs here are created by name under the canvas and kept in their field; while that
        // field is non-null a repeat call does nothing.
        if (uiPay == null)
        {
            uiPay = UIDialog.Create<UIPay>(canvas.transform, "UIPay");
            uiPay.Show(true);
        }
    }
    public void ShowTimeOut()
        //过期层
    {
        if (uiTimeOut == null)
        {
            uiTimeOut = UIDialog.Create<UIPopup> (canvas.transform, "UITimeOut");
            uiTimeOut.Show(true);
        }
    }
    public void ShowRateBack()
        //评价反馈
    {
        if (uiRateBack == null)
        {
            uiRateBack = UIDialog.Create<UIPopup> (canvas.transform, "uiRateBack");
            uiRateBack.Show(true);
        }
    }
    public void ShowTipUnlock(Callback closeCallback = null)
    {
        if (uiUnlock == null)
        {
                uiUnlock = UIDialog.Create<UIPopup> (canvas.transform, "UIUnlock");
            if (closeCallback != null)
            {
                uiUnlock.beforeCloseCallback = closeCallback;
            }
            uiUnlock.Show(true);
        }
    }

	public void ShowHintGuide(Callback closeCallback = null, Callback showCallback = null)
	{
        // Unlike most dialogs here, an existing hint guide is shown again, but callbacks passed on
        // later calls are ignored.
        if (UIAIColorGuide == null)
        {
            Debug.Log("UIAIColorGuide");
            UIAIColorGuide = UIDialog.Create<UIHintGuide>(canvas.transform, "UIAIColorGuide");
            if (closeCallback != null)
            {
                UIAIColorGuide.beforeCloseCallback = closeCallback;
            }
            if (showCallback != null)
            {
                UIAIColorGuide.watchAd = showCallback;
            }
            UIAIColorGuide.Show(true);
        }
        else
        {
            UIAIColorGuide.Show(true);
        }
	}
    public void ShowPaintGuide(Callback closeCallback = null, Callback showCallback = null)
    {
        if (uiPaintGuide == null)
        {
            Debug.Log("hintGuide");

            uiPaintGuide = UIDialog.Create<UIHintGuide>(canvas.transform, "UIPaintGuide");
            if (closeCallback != null)
            {
                Debug.Log("closeCallback");
                // This guide takes the close callback as afterCloseCallback, whereas ShowHintGuide
                // uses beforeCloseCallback.
                uiPaintGuide.afterCloseCallback = closeCallback;
            }
            if (showCallback != null)
            {
                Debug.Log("showCallback");
                uiPaintGuide.watchAd = showCallback;
            }
            uiPaintGuide.Show(true);
        }
        else {
            uiPaintGuide.Show(true);
        }
    }

    public void ShowAIReward(Callback closeCallback = null)
    {
        if (UIReward == null)
        {
                UIReward = UIDialog.Create<UIPopup> (canvas.transform, "UIReward");
            if (closeCallback != null)
            {
                UIReward.beforeCloseCallback = closeCallback;
            }
            UIReward.Show(true);
        }
    }
    public void ShowTipSave(bool isShowSuccess, Callback closeCallback = null)
    {
        if (uiTipSave == null)
        {
                uiTipSave = UIDialog.Create<UITipSaved> (canvas.transform, "UITipSaved");
            uiTipSave.isShowSuccess = isShowSuccess;
            if (closeCallback != null)
            {
                uiTipSave.afterCloseCallback = closeCallback;
            }
            uiTipSave.Show(true);
        }
    }

    public void ShowTipDone(Callback closeCallback = null)
    {
        if (uiTipDone == null)
        {
                uiTipDone = UIDialog.Create<UITipSaved> (canvas.transform, "UITipDone");
            if (closeCallback != null)
            {
                uiTipDone.afterCloseCallback = closeCallback;
            }
            uiTipDone.Show(true);
        }
    }
    public void ShowRate(Callback closeCallback = null)
    {
        if (uiRate == null)
        {
                uiRate = UIDialog.Create<UITipRate> (canvas.transform, "UITipRate");
            if (closeCallback != null)
            {
                uiRate.afterCloseCallback = closeCallback;
            }
            uiRate.Show(true);
        }
    }

    public void ShowGuide(Callback closeCallback = null)
    {
        if (uiGuide == null)
        {
                uiGuide = UIDialog.Create<UIGuide> (canvas.transform, "UIGuide");
            if (closeCallback != null)
            {
                uiGuide.afterCloseCallback = closeCallback;
            }
            uiGuide.Show(true);
        }
        else
        {
            // On reuse the close callback is replaced only when a new one is given; passing null
            // keeps the previous one.
            if (closeCallback != null)
            {
                uiGuide.afterCloseCallback = closeCallback;
            }
            uiGuide.Show(true);
        }
    }

    public void ShowVideoUnavailable()
    {
        if (uiVideoUnavailable == null)
        {
                uiVideoUnavailable = UIDialog.Create<UITipVideoUnavailable> (canvas.transform, "UITipVideoUnavailable");
            uiVideoUnavailable.Show(true);
            // The analytics event is sent only when a new dialog is created, not while one already
            // exists.
            Singleton<AdSdk>.Instance.UmengOnEvent("ex_no_video");
        }
    }
    #endregion

    #region AdSdk sges

	void OnAdSdkEventFire(AdBase ad, AdBase.AdEvent e)
    {
        // Only banner loaded and failed events change state; every other ad event is ignored.
        switch (e)
        {
            case AdBase.AdEvent.banner_loaded:
                
                mAdBannerLoaded = true;
                
                break;
            case AdBase.AdEvent.banner_failed:
                
                mAdBannerLoaded = false;

                break;
        }
        
    }
	#endregion

	#region Utils


    public void ShowEffect(float scale,Vector3 position,Color color)
    {
        var effect = Singleton<WidgetPool>.Instance.PopEffect();
        effect.transform.position = position;
        var particleSys = effect.GetComponentInChildren<ParticleSystem>();

        var p = mZoomCameraTransform.position;
        // A larger scale gives slower, smaller particles: scale 1 gives speed 4 and size 0.3,
        // while scale 0.5 gives speed 6 and size 0.4.
        particleSys.startSpeed = 4 * (2 - scale);
        particleSys.startSize = 0.1f * (5 - scale * 2);
        // Only the RGB of color is used; alpha stays the particle system's current start alpha.
        particleSys.startColor = new Color(color.r,color.g,color.b,  particleSys.startColor.a);
        particleSys.Play();
    }
    public void ResetCameraPosition()
    {
		// Puts the zoom camera back at x and y zero with a fixed z.
		mZoomCameraTransform.position = new Vector3(0,0,-643);
	}
    #endregion






    /// <summary>
    /// Waits time seconds, then invokes cb if it is not null; it must be run with StartCoroutine.
    /// </summary>
    IEnumerator DoWaitFor(float time,Callback cb)
    {
        yield return new WaitForSeconds(time);
        if(cb!=null)
            cb.Invoke();
    }
}
