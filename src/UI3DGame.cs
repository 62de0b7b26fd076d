/*
 * Runs the 3D voxel colouring screen: it loads a model, lets the player paint voxels with the
 * selected palette colour, tracks how many voxels of each colour remain, saves progress and plays
 * the finish sequence. PreStartGame runs LoadVoxRoutine to build the model. The importer
 * singleton's shared state (colorCountArray, usedPallate, allVox, allMat, allColorMat) is then
 * filled, and LoadLastPaintedData restores earlier work into currentPaintedVoxelList. StartGame
 * reads voxModel, so the load has to finish before the dialog's BeforeShow runs. Tap, long-press
 * and drag gestures raycast into the scene and all end in PaintCube. PaintCube decrements the
 * counts, refreshes the colour buttons and starts ShowFinishedGame once every count is zero. Mode
 * selection and closing are chains of ShowAnimation callbacks, and flags such as isPlayInitAnim,
 * isHinting and isBucketPainting block input until a chain ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;
using DG.Tweening;

public class UI3DGame : UIDialog
{
    /// <summary>
    /// Play mode. It stays NONE until a mode-selection animation chain completes and DoClose resets
    /// it. PAINT only lets taps paint the selected colour; ARTIST also allows double-tap bucket
    /// fill and a restore tap.
    /// </summary>
    public enum Model
    {
        NONE,
        ARTIST,
        PAINT
    }
    /// <summary>
    /// Touch phase for the current finger; mFingerState starts as idle.
    /// </summary>
    private enum FingerState
    {
        idle,
        down,
        press
    }
	#region 动画

    /// <summary>
    /// Each clip array is paired with one GameObject in ShowAnimation. Showing goes through
    /// PlayFristAnimation and closing through PlayLastAnimation. An empty array only activates the
    /// object.
    /// </summary>
    [Header("顶端进出的动画")]
    public AnimationClip[] TopAnim;
    [Header("中心进出的动画")]
    public AnimationClip[] CenterAnim;
    [Header("底端进出的动画")]
    public AnimationClip[] BottomAnim;
    [Header("模式选择按钮的动画")]
    public AnimationClip[] ArtistModeConfirmAnim;
    [Header("选择模式后的切换动画")]
    public AnimationClip[] ModelSelectAnim;
    [Header("左边工具的动画")]
    public AnimationClip[] ToolBarLeftAnim;
    [Header("右边工具的动画")]
    public AnimationClip[] ToolBarRightAnim;
    [Header("剩余方块显示的进出动画")]
    public AnimationClip[] CubeNumberAnim;
    [Header("当前模式按钮的进出动画")]
    public AnimationClip[] CurrentModelAnim;
    [Header("模式提示的显示动画")]
    public AnimationClip[] TipModeAnim;
    [Header("右边功能区域的显示动画")]
    public AnimationClip[] ToolsGroupAnim;
    [Header("色块区域的进出动画")]
    public AnimationClip[] BarAnim;
    [Header("提示动画")]
    public AnimationClip[] HintAnim;
    #endregion

    /// <summary>
    /// Voxels painted with their correct colour, including those restored from the .dat save.
    /// PaintCube and IsUnPaintVoxelExists use IndexOf on this list so a voxel is never counted
    /// twice. SaveLastPaintedData writes it out.
    /// </summary>
    private List<MVVoxel> currentPaintedVoxelList = new List<MVVoxel>();
    public GameObject voxelPrefab;
    public GameObject planeObject;
    public GameObject bottomContent;
    public GameObject switchColorContent;
    public GameObject switchColorPanel;
    public GameObject switchColorButton;
    public GameObject colorTogglePrefab;
    private Dictionary<int, int> switchColorInfo = new Dictionary<int, int>();

    GameObject mainGameObject;
    public BackgroundColor backgroundColor;
    public FingerGestures fingerGesture;
    public Camera mainCamera;
    public Material initMat;
    public Material correctMat;
    public Image mResetLeft;
    public Image mResetRight;
    public Image mResetTop;
    public Image mHintHalo_Top;
    public Image mHintHalo_Left;
    public Image mHintHalo_Right;
    public Text restLabel;
    public Text FPSLabel;

    public Text hintRestLabel;
    public Image hintRestImage;
    public GameObject hintNumber;
    public GameObject hintAdd;
    public GameObject hintBadgeView;

    public GameObject testButton;

    public TBOrbit cameraOrbit;
    MVVoxModel voxModel;
    TBPinchZoom cameraPinchZoom;
    public GameObject finishParticalEffect;
    public GameObject cubeHintEffect;
    public GameObject fireWorkEffect;
    public Reporter mReporter;
    /// <summary>
    /// Android vibrator system service, fetched in Awake. On other platforms it stays null and
    /// Vibrate does nothing.
    /// </summary>
    AndroidJavaObject Vibrator;
    bool isVibrate = false;
    /// <summary>
    /// Sum of all per-colour counts, added up after the model loads.
    /// </summary>
    private int totalVoxelCount;
    /// <summary>
    /// Palette index (into vox.palatte and colorCountArray), not the button position. The button
    /// position is kept separately in UIControl.mCurrentColorIndex, and UpdateBtnState maps one to
    /// the other through usedPallate.
    /// </summary>
    public int currentColorIndex;
    private bool enableTapping = true;

    bool canvasZoomed = false;
    bool voxfileLoaded = false;
    bool hasBeenPainted = false;
    private string currentFilename = string.Empty;

    private bool switchColorPanelDisplayed = false;

    bool autoSetTextureValue = true;
    float pressBase = 0.8f;
    /// <summary>
    /// Used both as the pinch-zoom minimum and as the zoom level ResetCamera returns to. OnTap
    /// compares against it to decide whether to zoom in for painting.
    /// </summary>
    float minZoomValue;
    float defaultFov = 20f;
    float maxZoomValue = 40f;
    float maxDistance = 0f;
    /// <summary>
    /// Double-tap window in seconds. An artist-mode tap sets it to 0.35, FixedUpdate counts it down
    /// while isStartCount is set, and a tap that arrives while it is still above zero starts a
    /// bucket fill.
    /// </summary>
    float doubleClickTimes;

    /// <summary>
    /// The gesture handlers refuse to paint while a hint is running, a bucket fill is in progress,
    /// or the intro or finish animation is playing (isPlayInitAnim, isPlayingAnim).
    /// </summary>
    bool isHinting = false;
    bool isStartCount = false;
    bool isBucketPainting = false;
    private bool isPlayFireWork = false;
    /// <summary>
    /// Set only after a long press paints successfully. While it is true, OnDragPaint paints along
    /// the drag and camera dragging stays disabled.
    /// </summary>
    bool isDragPainting = false;
    bool isPlayInitAnim = false;
    private FingerState mFingerState = FingerState.idle;
    Ray mRay;
    /// <summary>
    /// Camera position captured in StartGame before ResetCamera moves it; OnBackHome puts the
    /// camera back there.
    /// </summary>
    public Vector3 cameraDefaultPos;

    public string VoxName;
    public string BackGround;

    /// <summary>
    /// When set, DoClose goes through CloseShare instead of the normal save-and-exit path.
    /// </summary>
    public bool mShowSave{ get; set; }
    bool isBombMode = false;

    #region MODE

    public Transform mColorBtnParent;
    public ScrollRect mBtnScroll;

    public GameObject mTopBarAnim;
    public GameObject mBottomBarAnim;
    public GameObject mSaveButton;

    public GameObject mTopNormal;
    public GameObject mTopComplete;
    public GameObject mBottomNormal;
    public GameObject mBottomComplete;

    public GameObject mWaterMask;

    public GameObject mModelConfirmBtn;
    public GameObject mModelCancelBtn;
    public GameObject mModelSelectGuide;
    public GameObject mModelSelectAnim;
    public GameObject mModelSelectArtistIcon;
    public GameObject mModelSelectPaintIcon;
    public GameObject mBar;
    public GameObject mHint;
    public GameObject mToolBarLeft;
    public GameObject mToolBarRight;
    public GameObject mCubeNumber;
    public GameObject mArtistModel;
    public GameObject mPaintModel;
    public GameObject mCurrentMode;
    public GameObject mCurrentModeTips;
    public GameObject mArtistModeTips;
    public GameObject mPaintModeTips;
    public GameObject mToolsGroup;
    public GameObject mBtnDone;
    public Animation mSignatureAnim;
    public GameObject mResetOff;
    public GameObject mResetOn;
    public GameObject mVoxPools;
    public GameObject mUnPaintVox;
    public ParticleSystem mHintParticle;
    public Material mHintMat;

    bool isReset = false;
    bool isPlayingAnim = false;
    bool isExitting = false;
    private int CloseAnimCount;

    private Model mModel = Model.NONE;
    private List<UIPaintColorButton> mPaintColorBtns = new List<UIPaintColorButton>();
    /// <summary>
    /// Hint count written to the AICount preference on first play. aiReward is the amount passed to
    /// ShowHintByWatch for watching a rewarded video.
    /// </summary>
    private int initAiReward = 20;
    private int aiReward = 3;

    #endregion

    /// <summary>
    /// Path of the .psc file in the persistent .pad folder, named after the model. For example,
    /// currentFilename "Model/cat" gives ".pad/cat.psc" under persistentDataPath.
    /// </summary>
    private string PaintSwitchColorFilePath
    {
        get
        {
            if (currentFilename == null)
            {
                return null;
            }
            string filePath = GetFolderInPersist(".pad");
            string file = Path.GetFileNameWithoutExtension(currentFilename) + ".psc";
            return Path.Combine(filePath, file);
        }
    }

    /// <summary>
    /// Pre-creates 19 hidden colour buttons (i runs from 1 to 19) so that CreateColorBtns can reuse
    /// them. CreateColorBtns only creates new buttons when a model uses more colours than that.
    /// </summary>
    void Awake()
    {
        for (int i = 1; i < 20; i++)
        {
            UIPaintColorButton button = UIPaintColorButton.Create(mColorBtnParent, false, PaintColorButtonClick);
            button.gameObject.SetActive(false);
            mPaintColorBtns.Add(button);
        }

        // The vibrator is fetched through JNI from the current activity, so this only runs on
        // Android.
        if (Application.platform == RuntimePlatform.Android)
        {
            Vibrator = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getSystemService", "vibrator");
        }

        InitData();
    }
    protected override void BeforeShow()
    {
        StartGame();
    }

    /// <summary>
    /// On first play, AfterShow grants initAiReward hints and shows the guide, which calls
    /// SetUiStatus when it is dismissed. The banner ad is shown only while the level is unfinished.
    /// </summary>
    protected override void AfterShow()
    {
        if (Singleton<DataStatistics>.Instance.IsFirstPlay())
        {
            //显示新手引导
            PlayerPrefs.SetInt("AICount", initAiReward);
            PlayerPrefs.Save();
            UIControl.gUIControl.ShowGuide(SetUiStatus);
        }
        else
        {
            SetUiStatus();
        }
        UpdateHintBadgeStatus();

        if(!UIControl.gUIControl.mCurrentDataLevel.levelFinished)
        {
            Singleton<AdSdk>.Instance.ShowBanner();
        }
    }

    protected override void BeforeClose()
    {
        // A finished level is still running its paint animation, so the animation is stopped with
        // the signature hidden before the dialog closes.
        if (UIControl.gUIControl.mCurrentDataLevel.levelFinished)
        {
            StopPaintAnim(true);
        }
        UIControl.gUIControl.AddLevelTimeStamp();
    }

    protected override void AfterClose()
    {
        // OnBackHome tears down the model and camera state before the interstitial is requested.
        OnBackHome();

        Singleton<AdSdk>.Instance.HideBanner();
        Singleton<AdSdk>.Instance.ShowSmartInterstitial(Singleton<DataStatistics>.Instance.playTimes);
    }

    /// <summary>
    /// Loads "Model/" + VoxName and then calls finished. For an already finished level every voxel
    /// object is deactivated first, matching the state FinishedPicture sets up before
    /// PlayPaintAnimation.
    /// </summary>
    public IEnumerator PreStartGame(Callback finished)
    {
        yield return StartCoroutine(LoadVoxRoutine("Model/" + VoxName));
        if (UIControl.gUIControl.mCurrentDataLevel.levelFinished)
        {
            SetAllPixelsBlackAndWhite();
        }
        finished();
    }

    /// <summary>
    /// Hides all mode-selection, tip and completion UI. It runs in Awake and again in CloseU3DGAME,
    /// so every opening of the dialog starts from the same hidden state.
    /// </summary>
    void InitData()
    {
        mModelConfirmBtn.SetActive(false);
        mModelSelectGuide.SetActive(false);
        mModelSelectAnim.SetActive(false);
        mModelSelectArtistIcon.SetActive(false);
        mModelSelectPaintIcon.SetActive(false);
        mBar.SetActive(false);
        mCubeNumber.SetActive(false);
        mArtistModel.SetActive(false);
        mPaintModel.SetActive(false);
        mCurrentMode.SetActive(false);
        mCurrentModeTips.SetActive(false);
        mArtistModeTips.SetActive(false);
        mPaintModeTips.SetActive(false);
        mToolsGroup.SetActive(false);
        mSaveButton.SetActive(false);
        mBottomComplete.SetActive(false);
        mTopComplete.SetActive(false);
        mHint.SetActive(false);
        testButton.SetActive(false);
    }

    /// <summary>
    /// Prepares the screen for either replaying a finished picture or painting an unfinished one.
    /// Both paths enable gestures and force a camera reset.
    /// </summary>
    void StartGame()
    {
        fingerGesture.gameObject.SetActive(true);
        isPlayInitAnim = true;
        isBucketPainting = false;
        isHinting = false;
        Singleton<DataStatistics>.Instance.StartGame();
        cameraDefaultPos = cameraOrbit.transform.position;
        // Forced, so it runs even when isReset says the camera is already at its reset position.
        ResetCamera(true);

        // A finished level goes straight to the auto-rotating paint animation with the level's
        // background colour. An unfinished level gets its colour buttons and their finished marks
        // without animation.
        if (UIControl.gUIControl.mCurrentDataLevel.levelFinished)
        {
            isPlayFireWork = false;
            cameraOrbit.isAutoYawing = true;
            cameraOrbit.IsFinish = true;
            fingerGesture.enabled = true;
            backgroundColor.PlayAnimation(GetMainColor());
            isPlayingAnim = true;
            cameraOrbit.isPlayAnim = true;
            PlayPaintAnimation();
        }
        else
        {
            isPlayFireWork = true;
            backgroundColor.ResetBackgroundColor();
            cameraOrbit.IsFinish = false;
            cameraOrbit.isPlayAnim = false;
            cameraOrbit.isAutoYawing = false;
            fingerGesture.enabled = true;
            CreateColorBtns();
            SetColorFinish(MVImporter.Instance.colorCountArray, false);
        }
        isExitting = false;
        Singleton<AdSdk>.Instance.UmengOnEvent("picture_enter", UIControl.gUIControl.mCurrentDataLevel.fileName);
    }

    /// <summary>
    /// A finished level hides every bar. Otherwise the normal top and bottom bars are shown, and
    /// the mode confirm and cancel buttons appear after 0.5 s with their entrance clip.
    /// </summary>
    private void SetUiStatus()
    {
        if (UIControl.gUIControl.mCurrentDataLevel.levelFinished)
        {
            mTopNormal.SetActive(false);
            mTopComplete.SetActive(false);
            mBottomNormal.SetActive(false);
            mBottomComplete.SetActive(false);

            mModelConfirmBtn.SetActive(false);
            mModelCancelBtn.SetActive(false);
        }
        else
        {
            mTopNormal.SetActive(true);
            mTopComplete.SetActive(false);
            mBottomNormal.SetActive(true);
            mBottomComplete.SetActive(false);

            mModelConfirmBtn.SetActive(false);
            mModelCancelBtn.SetActive(false);

            StartCoroutine(DoWaitFor(0.5f, () =>
           {
               mModelConfirmBtn.SetActive(true);
               mModelCancelBtn.SetActive(true);
               PlayFristAnimation(mModelConfirmBtn.GetComponent<Animation>(), ArtistModeConfirmAnim);
           }));
        }
    }

    /// <summary>
    /// Activates target and plays its first clip (show) or last clip (isClose). When the clip ends
    /// it optionally deactivates target and then runs afterCallback. Without an Animation component
    /// or clips the callback runs immediately, so chained steps still advance.
    /// </summary>
    public void ShowAnimation(GameObject target, AnimationClip[] targetClips, bool isClose = false, bool deactivateAfter = false, Callback afterCallback = null)
    {
        Animation mTargetAnimation = target.GetComponent<Animation>();
        if (mTargetAnimation)
        {
            if (targetClips.Length > 0)
            {
                // The object is activated even for an exit, because an inactive object's Animation
                // does not play; deactivateAfter hides it once the clip ends.
                if (isClose)
                {
                    target.SetActive(true);
                    if (mTargetAnimation.isPlaying)
                    {
                        mTargetAnimation.Stop();
                    }
                    PlayLastAnimation(mTargetAnimation, targetClips, () =>
                    {
                            //最后一个动画播放完成
                            if(deactivateAfter)
                            {
                                target.SetActive(false);
                            }
                            if (afterCallback != null)
                            {
                                afterCallback();
                            }
                    });
                }
                else
                {
                    target.SetActive(true);
                    if (mTargetAnimation.isPlaying)
                    {
                        mTargetAnimation.Stop();
                    }
                    PlayFristAnimation(mTargetAnimation, targetClips, () =>
                    {
                        if (deactivateAfter)
                        {
                            target.SetActive(false);
                        }
                        if (afterCallback != null)
                        {
                            afterCallback();
                        }
                    });
                }
            }
            else
            {
                target.SetActive(true);
                if (afterCallback != null)
                {
                    afterCallback();
                }
            }
        }
        else
        {
            target.SetActive(true);
            if (afterCallback != null)
            {
                afterCallback();
            }
        }
    }

    /// <summary>
    /// Enters paint mode through a chain in which each step waits for the previous clip. The
    /// confirm button leaves, then the mode selector, then the bottom bar and mode indicator enter.
    /// Only then is mModel set to PAINT and the remaining bars enter. isPlayInitAnim blocks
    /// painting until the colour bar's clip ends and the camera is recentred.
    /// </summary>
    public void ShowPaintModel()
    {
        Debug.Log("ShowPaintModel");
        isPlayInitAnim = true;
        mModelCancelBtn.SetActive(false);
        mCurrentMode.SetActive(false);
        mArtistModel.SetActive(false);
        mPaintModel.SetActive(true);
        mModelSelectArtistIcon.SetActive(false);
        mModelSelectPaintIcon.SetActive(true);

        ShowAnimation(mModelConfirmBtn, ArtistModeConfirmAnim, true, true, () =>
        {
            ShowAnimation(mModelSelectAnim, ModelSelectAnim, true, true, () =>
          {
              ShowAnimation(mBottomBarAnim, BottomAnim, false, false, () =>
             {
                 ShowMode(() =>
                {
                    mModel = Model.PAINT;
                    Debug.Log("Paint Mode");
                    ShowPaintTips();
                    ShowAnimation(mTopBarAnim, TopAnim, false, false);
                    ShowAnimation(mCubeNumber, CubeNumberAnim, false, false);
                    ShowAnimation(mToolsGroup, ToolsGroupAnim, false, false);
                    ShowAnimation(mBar, BarAnim, false, false, () =>
                   {
                       cameraOrbit.ReCenter();
                       isPlayInitAnim = false;
                   });
                });
             });
         });
     });
    }

    /// <summary>
    /// Enters artist mode. If the confirm button is still visible (first choice), it runs the same
    /// full chain as paint mode. Otherwise it is switching from paint mode after the guide or
    /// unlock, and only the selector exit and mode indicator play before mModel becomes ARTIST.
    /// </summary>
    public void ShowArtistModel()
    {
        Debug.Log("ShowArtistModel");
        isPlayInitAnim = true;
        mModelCancelBtn.SetActive(false);
        mCurrentMode.SetActive(false);
        mPaintModel.SetActive(false);
        mArtistModel.SetActive(true);
        mModelSelectArtistIcon.SetActive(true);
        mModelSelectPaintIcon.SetActive(false);

        if (mModelConfirmBtn.activeSelf)
        {
            ShowAnimation(mModelConfirmBtn, ArtistModeConfirmAnim, true, true, () =>
           {
               ShowAnimation(mModelSelectAnim, ModelSelectAnim, true, true, () =>
                {
                    ShowAnimation(mBottomBarAnim, BottomAnim, false, false, () =>
                    {

                        ShowMode(() =>
                        {
                            mModel = Model.ARTIST;
                        // Substring(6) drops the "Model/" prefix that LoadVoxRoutine put on
                        // currentFilename, so "Model/cat" is logged as "cat".
                        Singleton<AdSdk>.Instance.UmengOnEvent("artist_state_count", currentFilename.Substring(6));
                        ShowArtistTips();
                            Debug.Log("Artist Mode");
                            ShowAnimation(mTopBarAnim, TopAnim, false, false);
                            ShowAnimation(mCubeNumber, CubeNumberAnim, false, false);
                            ShowAnimation(mBar, BarAnim, false, false);
                            ShowAnimation(mToolsGroup, ToolsGroupAnim, false, false, () =>
                           {
                               isPlayInitAnim = false;
                           });
                        });
                    });
                });
           });
        }
        else
        {
            ShowAnimation(mModelSelectAnim, ModelSelectAnim, true, true, () =>
           {
               mCurrentModeTips.SetActive(false);
               ShowMode(() =>
              {
                  mModel = Model.ARTIST;
                  ShowArtistTips();
                  isPlayInitAnim = false;
              });
           });

        }
    }
    
    /// <summary>
    /// Does nothing while the tip clip is still playing, so tips cannot overlap. The tip plays its
    /// entrance and then its exit, which deactivates it. The test button is shown only to VIP
    /// users.
    /// </summary>
    public void ShowArtistTips()
    {
        if (mCurrentModeTips.GetComponent<Animation>().isPlaying)
        {
            return;
        }
        mArtistModeTips.SetActive(true);
        mPaintModeTips.SetActive(false);
        mModelSelectArtistIcon.SetActive(true);
        mModelSelectPaintIcon.SetActive(false);

        ShowAnimation(mCurrentModeTips, TipModeAnim, false, false, () =>
       {
           ShowAnimation(mCurrentModeTips, TipModeAnim, true, true);
       });
        if (Singleton<IAPManager>.Instance.IsVIP())
        {
            testButton.SetActive(true);
        }
        else
        {
            testButton.SetActive(false);
        }
    }

    /// <summary>
    /// Paint-mode counterpart of ShowArtistTips with the same overlap guard and VIP test button.
    /// </summary>
    public void ShowPaintTips()
    {
        if (mCurrentModeTips.GetComponent<Animation>().isPlaying)
        {
            return;
        }
        mArtistModeTips.SetActive(false);
        mPaintModeTips.SetActive(true);
        mModelSelectArtistIcon.SetActive(false);
        mModelSelectPaintIcon.SetActive(true);
        ShowAnimation(mCurrentModeTips, TipModeAnim, false, false, () =>
       {
           ShowAnimation(mCurrentModeTips, TipModeAnim, true, true);
       });
        if (Singleton<IAPManager>.Instance.IsVIP())
        {
            testButton.SetActive(true);
        }
        else
        {
            testButton.SetActive(false);
        }
    }

    public void CloseAllTips()
    {
        mArtistModeTips.SetActive(false);
        mPaintModeTips.SetActive(false);
    }

    /// <summary>
    /// Plays the current-mode indicator's entrance clip and then calls afterCallback. The callback
    /// is called without a null check, so callers have to pass one.
    /// </summary>
    public void ShowMode(Callback afterCallback = null)
    {
        Debug.Log("ShowModeTips");
        mCurrentMode.SetActive(true);
        ShowAnimation(mCurrentMode, CurrentModelAnim, false, false, () =>
       {
           afterCallback();
       });
    }

    /// <summary>
    /// Logs which mode the guide was opened from. VIP users switch straight to artist mode; others
    /// get the unlock offer, whose cancel and watch callbacks are the two handlers in the IAP
    /// region.
    /// </summary>
    public void ShowModelSelectGuide()
    {
        //当前模式点击按钮 触发事件打点
        Debug.Log("ShowModelSelectGuide");
        if (mModel == Model.PAINT)
        {
            Singleton<AdSdk>.Instance.UmengOnEvent("paint_guide_show", currentFilename.Substring(6));
        }
        else
        {
            Singleton<AdSdk>.Instance.UmengOnEvent("artist_guide_show", currentFilename.Substring(6));
        }

        if (Singleton<IAPManager>.Instance.IsVIP())
        {
            ShowArtistModel();
        }
        else
        {
            Singleton<Common>.Instance.ShowMasterModel(CancelWatchAdsFromArtistMode, WatchAdsFromArtistMode, currentFilename.Substring(6));
        }
    }

    void SetSaveButtonState()
    {
        if (UIControl.gUIControl.mCurrentDataLevel.levelFinished)
        {
            mSaveButton.SetActive(true);
        }
        else
        {
            mSaveButton.SetActive(false);
        }
    }

    /// <summary>
    /// Resets the button strip to its start and gives the button at each position i the palette
    /// colour usedPallate[i], reusing a pooled button or creating one when the pool runs out.
    /// Finally it selects position 0.
    /// </summary>
    void CreateColorBtns()
    {
        mBtnScroll.horizontalNormalizedPosition = 0;
        List<int> colors = MVImporter.Instance.usedPallate;

        for (int i = 0; i < colors.Count; i++)
        {
            if (mPaintColorBtns.Count > i)
            {
                mPaintColorBtns[i].SetFinish(false);
                mPaintColorBtns[i].gameObject.SetActive(true);
                mPaintColorBtns[i].SetState(i, voxModel.vox.palatte[colors[i]]);
            }
            else
            {
                var button = UIPaintColorButton.Create(mColorBtnParent, false, PaintColorButtonClick);
                button.SetState(i, voxModel.vox.palatte[colors[i]]);
                mPaintColorBtns.Add(button);
            }
        }
        UpdateBtnState(0);
    }

    /// <summary>
    /// Marks each button finished when its palette colour's count is zero. If the selected colour
    /// is finished, it searches forward, wrapping around, for the next colour with voxels left,
    /// then scrolls to it and selects it. Example with 5 colours, position 3 selected, position 4
    /// done and position 0 not: i=1 gives move 4 (skipped), i=2 gives move 5-5=0, which is
    /// selected. If every count is zero the selection stays as it is.
    /// </summary>
    public void SetColorFinish(int[] colorCounts, bool playAnim = true)
    {
        for (int i = 0; i < MVImporter.Instance.usedPallate.Count; i++)
        {
            mPaintColorBtns[i].SetFinish(colorCounts[MVImporter.Instance.usedPallate[i]] == 0, playAnim);
        }

        if (colorCounts[MVImporter.Instance.usedPallate[UIControl.gUIControl.mCurrentColorIndex]] == 0)
        {
            for (int i = 1; i < MVImporter.Instance.usedPallate.Count; i++)
            {
                int move = UIControl.gUIControl.mCurrentColorIndex + i;
                if (move >= MVImporter.Instance.usedPallate.Count)
                {
                    move -= MVImporter.Instance.usedPallate.Count;
                }
                if (colorCounts[MVImporter.Instance.usedPallate[move]] != 0)
                {
                    StartCoroutine(AutoMoveScrollRect(UIControl.gUIControl.mCurrentColorIndex, move, playAnim));
                    UpdateBtnState(move);
                    break;
                }
            }
        }
    }
    
   /// <summary>
   /// Scrolls the colour strip so that button toIndex sits at the left edge, using a 110-unit step
   /// per button. Example: toIndex 3 and start x -110 give dValueX 220, and the content ends at
   /// -330, that is -3*110.
   /// </summary>
   private IEnumerator AutoMoveScrollRect(int fromIndex,int toIndex,bool playAnim = true)
   {
        RectTransform mTrans = mBtnScroll.content;
        float mStartPosX = mTrans.anchoredPosition.x;
        float mStartPosY = mTrans.anchoredPosition.y;
        float dValueX = toIndex * 110 + mStartPosX;
        if(dValueX != 0)
        {
            // Animated: waits 1 s, then moves 1/100 of the distance per step. It yields a fixed
            // update on steps 4, 9, ..., 99 (20 pauses) and stops early when the ScrollRect
            // reaches either end, clamping it there.
            if(playAnim)
            {
                yield return new WaitForSeconds(1f);
                for(int i=1;i<=100;i++)
                {
                    mTrans.anchoredPosition = new Vector2(mStartPosX - dValueX / 100 * i, mStartPosY);
                    if(dValueX > 0 && mBtnScroll.horizontalNormalizedPosition >=1)
                    {
                        mBtnScroll.horizontalNormalizedPosition = 1;
                        break;
                    }
                    else if(dValueX<0 && mBtnScroll.horizontalNormalizedPosition <=0)
                    {
                        mBtnScroll.horizontalNormalizedPosition = 0;
                        break;
                    }
                    if((i+1)%5==0)
                    {
                        yield return new WaitForFixedUpdate();
                    }
                }
            }
            else
            {
                yield return new WaitForFixedUpdate();
                mTrans.anchoredPosition = new Vector2(mStartPosX - dValueX, mStartPosY);
            }
        }
   }

    /// <summary>
    /// Does nothing when finish is false. It saves progress and the thumbnail, waits a frame and
    /// 0.5 s, and resets the camera (skipped if already reset). It then shows the done tip, plus
    /// the rating prompt when due, before FinishedPicture.
    /// </summary>
    public IEnumerator ShowFinishedGame(bool finish)
    {
        if (finish)
        {
            if(mModel == Model.ARTIST)
            {
                Singleton<AdSdk>.Instance.UmengOnEvent("artist_finish_count", currentFilename.Substring(6));
            }
            backgroundColor.PlayAnimation(GetMainColor());

            SavePaintedTexture();
            yield return null;
            yield return new WaitForSeconds(0.5f);
            ResetCamera();

             if(Singleton<RateController>.Instance.IsShowRate())
            {
                UIControl.gUIControl.ShowTipDone(() => { UIControl.gUIControl.ShowRate(()=>{FinishedPicture();}); });
            }
            else
            {
                UIControl.gUIControl.ShowTipDone(() => { FinishedPicture(); });
            }

            string fileName = UIControl.gUIControl.mCurrentDataLevel.fileName;
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("^camera_image");
            Singleton<AdSdk>.Instance.UmengOnEvent("picture_complete", fileName);
            // Levels whose file name begins with camera_image also log selfie_complete.
            if (r.IsMatch(fileName))
            {
                Singleton<AdSdk>.Instance.UmengOnEvent("selfie_complete");
            }
        }
    }

    /// <summary>
    /// Hides the banner, turns on auto-rotation, deactivates every voxel and starts the paint
    /// animation, then notifies the Android side through a static Java call.
    /// </summary>
    public void FinishedPicture()
    {
        Singleton<AdSdk>.Instance.HideBanner();
        cameraOrbit.isAutoYawing = true;
        cameraOrbit.IsFinish = true;
        cameraOrbit.Reset();
        SetAllPixelsBlackAndWhite();
        PlayPaintAnimation();

        using (AndroidJavaClass jc = new AndroidJavaClass("com.dallerix.draw.PixelColor3D.util.CommunicateWithRemote"))
        {
            jc.CallStatic("finishedPicture");
        }
    }

    /// <summary>
    /// Sends every gameplay bar out with deactivation, then starts the completion painting in
    /// Paint.
    /// </summary>
    void PlayPaintAnimation()
    {
        ShowAnimation(mTopBarAnim, TopAnim, true, true, null);
        ShowAnimation(mBottomBarAnim, BottomAnim, true, true, null);
        ShowAnimation(mCurrentMode, CurrentModelAnim, true, true, null);
        ShowAnimation(mCubeNumber, CubeNumberAnim, true, true, null);
        ShowAnimation(mToolsGroup, ToolsGroupAnim, true, true, null);
        ShowAnimation(mBar, BarAnim, true, true, null);
        Paint();
    }

    /// <summary>
    /// UIControl paints the picture, and its callback shows the watermark and restarts the
    /// signature clip from time 0 at normal speed. The 2 s coroutine (bottom completion bar and
    /// colour bar) fires before the 4 s one (top completion bar and done button), even though it is
    /// started second.
    /// </summary>
    void Paint()
    {
        UIControl.gUIControl.PaintPixelsImage(() => 
        {
            mWaterMask.SetActive(true);
            mSignatureAnim["am_signature"].time = 0;
            mSignatureAnim["am_signature"].speed = 1;
        });
        mTopNormal.SetActive(false);
        mBottomNormal.SetActive(false);

        StartCoroutine(DoWaitFor(4.0f, () => 
       {
           mTopComplete.SetActive(true);
           mBtnDone.SetActive(true);
           ShowAnimation(mTopBarAnim, TopAnim, false, false);
       }));

        StartCoroutine(DoWaitFor(2f, () =>
       {
           mBottomComplete.SetActive(true);
           ShowAnimation(mBottomBarAnim, BottomAnim, false, false);
           ShowAnimation(mBar, BarAnim, false, false);

       }));
    }

    /// <summary>
    /// Activates every voxel object the importer created.
    /// </summary>
    public void SetColorful()
    {
        foreach(KeyValuePair<string, GameObject> vox in MVImporter.Instance.allVox)
        {
            vox.Value.SetActive(true);
        }
    }

    /// <summary>
    /// Deactivates every voxel object; SetColorful undoes this.
    /// </summary>
    public void SetAllPixelsBlackAndWhite()
    {
        foreach (KeyValuePair<string, GameObject> vox in MVImporter.Instance.allVox)
        {
            vox.Value.SetActive(false);
        }
    }

    public void PaintByOneKey()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.dallerix.draw.PixelColor3D.util.CommunicateWithRemote"))
        {
            jc.CallStatic("paintByOneKey");
        }
    }

    /// <summary>
    /// Sets every remaining count to zero without touching any material, waits one frame, then
    /// calls finish.
    /// </summary>
    public IEnumerator SetAllPixelsCorrectColor(Callback finish)
    {
        for (int i = 0; i < MVImporter.Instance.colorCountArray.Length; i++)
        {
            MVImporter.Instance.colorCountArray[i] = 0;
        }
        yield return null;
        finish();
        
    }

    /// <summary>
    /// Stops the paint animation and fireworks and makes all voxels visible again. With noSignature
    /// false the signature is shown complete and frozen (time set to its length, speed 0). With
    /// noSignature true the watermark is hidden.
    /// </summary>
    void StopPaintAnim(bool noSignature = false)
    {
        UIControl.gUIControl.StopPaintPixelAnim();
        fireWorkEffect.SetActive(false);
        if (!noSignature)
        {
            mWaterMask.SetActive(true);
            mSignatureAnim["am_signature"].time = mSignatureAnim["am_signature"].length;
            mSignatureAnim["am_signature"].speed = 0;
        }
        else
        {
            mWaterMask.SetActive(false);
        }
        cameraOrbit.isPlayAnim = false;
        isPlayingAnim = false;
        SetColorful();
    }

    public void SavePicture()
    {
        // On Android the screenshot coroutine saves to the gallery and shows its own result tip.
        // Elsewhere the save is reported as successful directly.
        if (Application.platform == RuntimePlatform.Android)
        {
            StopPaintAnim();
            SetColorful();//保存完图片全彩显示
            StartCoroutine(ScreenShot());
        }
        else
        {            
            StopPaintAnim();
            SetColorful();//保存完图片全彩显示
            UIControl.gUIControl.ShowTipSave(true, null);
        }
        Singleton<AdSdk>.Instance.UmengOnEvent("picture_save", UIControl.gUIControl.mCurrentDataLevel.fileName);
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.dallerix.draw.PixelColor3D.util.CommunicateWithRemote"))
            {
                jc.CallStatic("savedPicture");
            }
        }
    }

    public void SharePicture()
    {
        Debug.Log("SharePicture");
    }

    public void SaveVideo()
    {
        Debug.Log("SaveVideo");
    }

    /// <summary>
    /// Only runs when at least one voxel was painted. It writes the .dat progress file, records the
    /// level in the player's works and renders the thumbnail. DoClose and ShowFinishedGame both
    /// call it.
    /// </summary>
    public void SavePaintedTexture()
    {
        //保存图片 结束退出
        if (currentPaintedVoxelList.Count > 0)
        {
            SaveLastPaintedData();

            Singleton<DataLevel>.Instance.AddMyWorkLevel(UIControl.gUIControl.mCurrentDataLevel.fileName);

            CaptureStillImg(currentFilename);
        }

    }

    public void Vibrate(long milliseconds)
    {
        if (Vibrator != null)
        {
            Vibrator.Call("vibrate", milliseconds);
        }
    }

    /// <summary>
    /// Reads a square of screen-width size from the frame just rendered and saves it to the gallery
    /// as PNG. Example on a 1080x1920 screen: startY = (1920-1080)/2 + 80 = 500, so the rect is (0,
    /// 500, 1080, 1080). The model's transform is saved, changed and restored around the capture.
    /// </summary>
    IEnumerator ScreenShot()
    {
        StopPaintAnim();
        yield return new WaitForEndOfFrame();
        float tempAngle = 35f;

        Vector3 localScale = mainGameObject.transform.localScale;
        Vector3 position = mainGameObject.transform.position;
        Quaternion rotation = mainGameObject.transform.rotation;

        mainGameObject.transform.localScale = Vector3.one;
        mainGameObject.transform.position = Vector3.zero;
        mainGameObject.transform.rotation = Quaternion.Euler(0, tempAngle, 0);

        float startY = (Screen.height - Screen.width) / 2f + 80f;
        Rect readRect = new Rect(0, startY, Screen.width * 1.00f , Screen.width * 1.00f);

        Texture2D screenShot = new Texture2D((int)readRect.width, (int)readRect.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(readRect, 0, 0);
        screenShot.Apply();
        DateTime now = System.DateTime.Now;
        // Name is camera_image followed by the local year and two-digit month, day, hour, minute
        // and second.
        string fileName = string.Format("camera_image{0}{1:00}{2:00}{3:00}{4:00}{5:00}", now.Year, now.Month, now.Day, now.Hour, now.Minute,now.Second);
        bool result = false;
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidPermission storagePermission = AndroidPermission.WRITE_EXTERNAL_STORAGE;
            if (UniAndroidPermission.IsPermitted(storagePermission))
            {
                GallerySaver.SavePictureToGallery(screenShot.EncodeToPNG(), fileName);
                result = true;
            }
            else
            {
                // The permission callbacks save or report failure and destroy the texture
                // themselves. result stays false here so the shared block below does not destroy
                // the texture before a callback uses it.
                UniAndroidPermission.RequestPermission(storagePermission, () =>
                {
                    Singleton<AdSdk>.Instance.UmengOnEvent("permission_accept", "WRITE_EXTERNAL_STORAGE");
                    GallerySaver.SavePictureToGallery(screenShot.EncodeToPNG(), fileName);
                    Destroy(screenShot);
                    UIControl.gUIControl.ShowTipSave(true, null);
                }, () => {
                    Singleton<AdSdk>.Instance.UmengOnEvent("permission_reject", "WRITE_EXTERNAL_STORAGE");
                    Destroy(screenShot);
                    UIControl.gUIControl.ShowTipSave(false, null);
                });
            }
        }
        else
        {
            GallerySaver.SavePictureToGallery(screenShot.EncodeToPNG(), fileName);
            result = true;
        }
        if(result)
        {
            Destroy(screenShot);
            UIControl.gUIControl.ShowTipSave(true, null);
        }

        mainGameObject.transform.localScale = localScale;
        mainGameObject.transform.position = position;
        mainGameObject.transform.rotation = rotation;
    }

    /// <summary>
    /// Sends both bars out. When the bottom bar's exit ends, it swaps the completion bars for the
    /// normal ones and brings the normal bars back in. Close(true) is called right away without
    /// waiting for that chain.
    /// </summary>
    public void CloseShare()
    {
        ShowAnimation(mTopBarAnim, TopAnim, true, true, null);
        ShowAnimation(mBottomBarAnim, BottomAnim, true, true, () =>
       {
           mTopNormal.SetActive(true);
           mBottomNormal.SetActive(true);
           mTopComplete.SetActive(false);
           mBottomComplete.SetActive(false);

           ShowAnimation(mTopBarAnim, TopAnim, false, false, null);
           ShowAnimation(mBottomBarAnim, BottomAnim, false, false, null);
           ShowAnimation(mBar, BarAnim, false, false, null);
       });

        Close(true);
    }

    public void FBShare()
    {
        Singleton<FBSdk>.Instance.Share();
    }
    /// <summary>
    /// Ignored while any child dialog is open. A finished level stops its background and paint
    /// animations and saves. An unfinished level sends out whichever mode UI is visible and saves
    /// only if the intro chain has ended. The bars then animate out and the dialog closes 0.5 s
    /// later.
    /// </summary>
    public override void DoClose()
    {
        if (floatSonDialog.Count != 0) return;
        isExitting = true;
        mModel = Model.NONE;

		if(mShowSave)
		{
            CloseShare();
            return;
		}
        // 解决返回主页时机不对时 以后返回的至库页 而不是主页 导致界面bug
        if (parentDialog == UIControl.gUIControl.ui3DGame)
        {
            parentDialog = UIControl.gUIControl.uiImport;
        }
        Debug.Log("DoClose");
        CloseAnimCount = 0;
        if (UIControl.gUIControl.mCurrentDataLevel.levelFinished)
        {
            backgroundColor.StopAnimation(GetMainColor());
            StopPaintAnim();
            SavePaintedTexture();
        }
        else
        {
            if (mCurrentMode.activeSelf)
            {
                ShowAnimation(mCurrentMode, CurrentModelAnim, true, true);
            }
            if (mCubeNumber.activeSelf)
            {
                ShowAnimation(mCubeNumber, CubeNumberAnim, true, true);
            }
            if (mToolsGroup.activeSelf)
            {
                ShowAnimation(mToolsGroup, ToolsGroupAnim, true, true);
            }
            CloseAllTips();
            // Progress is not saved while the mode-selection chain is still running.
            if (!isPlayInitAnim)
            {
                SavePaintedTexture();
            }
        }
        if (mBar.activeSelf)
        {
            ShowAnimation(mBar, BarAnim, true, true);
        }
        if (mBottomBarAnim.activeSelf)
        {
            ShowAnimation(mBottomBarAnim, BottomAnim, true, true);
        }
        if (mTopBarAnim.activeSelf)
        {
            ShowAnimation(mTopBarAnim, TopAnim, true, true);
        }

        Debug.Log("1111111");
        StartCoroutine(DoWaitFor(0.5f, CloseU3DGAME));
    }

    void CloseU3DGAME()
    {
        Debug.Log("1111111");
        InitData();
        Close(true);
    }

    /// <summary>
    /// Waits time seconds and then runs cb if it is not null; the delayed UI steps above depend on
    /// this.
    /// </summary>
    IEnumerator DoWaitFor(float time, Callback cb)
    {
        yield return new WaitForSeconds(time);
        if (cb != null)
        {
            cb();
        }
    }

    /// <summary>
    /// Ignored during a hint or a bucket fill, because both paint using currentColorIndex and a
    /// change of selection mid-way would alter what they paint.
    /// </summary>
    void PaintColorButtonClick(int index)
    {
        if (isHinting || isBucketPainting)
        {
            return;
        }
        UpdateBtnState(index);
    }

    #region Paint

    /// <summary>
    /// index is a button position. It becomes a palette index through usedPallate, and the selected
    /// button is highlighted.
    /// </summary>
    void UpdateBtnState(int index)
    {
        if (index == -1)
        {
            for (int i = 0; i < mPaintColorBtns.Count; i++)
            {
                mPaintColorBtns[i].SetSelected(false);
            }
        }
        else
        {
            for (int i = 0; i < mPaintColorBtns.Count; i++)
            {
                mPaintColorBtns[i].SetSelected(false);
            }
            mPaintColorBtns[index].SetSelected(true); ;
        }

        currentColorIndex = MVImporter.Instance.usedPallate[index];
        UIControl.gUIControl.mCurrentColorIndex = index;


        // When highlighting is enabled, the material keyed by the selected button position gets
        // _Select 1 and every other MixTexture material gets 0. Each value is written only when it
        // actually changes.
        foreach (KeyValuePair<int, Material> mat in MVImporter.Instance.allMat)
        {
            if (Singleton<DataSetting>.Instance.GetHighlight())
            {
                if (mat.Key == MVImporter.Instance.usedPallate.IndexOf(currentColorIndex))
                {
                    if (mat.Value.shader.name == "self/MixTexture" && mat.Value.GetFloat("_Select") != 1)
                    {
                        mat.Value.SetFloat("_Select", 1);
                    }
                }
                else
                {
                    if (mat.Value.shader.name == "self/MixTexture" && mat.Value.GetFloat("_Select") == 1)
                    {
                        mat.Value.SetFloat("_Select", 0);
                    }
                }
            }
        }
        restLabel.text = string.Format("{0}", MVImporter.Instance.colorCountArray[currentColorIndex]);

        // The three reset-cube faces are tinted with the selected colour scaled by 237/255 (about
        // 0.93), 135/255 (about 0.53) and 180/255 (about 0.71).
        mResetTop.color = voxModel.vox.palatte[currentColorIndex] * new Color(237f / 255f, 237f / 255f, 237f / 255f);
        mResetLeft.color = voxModel.vox.palatte[currentColorIndex] * new Color(
            135f / 255f, 135f / 255f, 135f / 255f);
        mResetRight.color = voxModel.vox.palatte[currentColorIndex] * new Color(
           180f / 255f, 180f / 255f, 180f / 255f);
    }

    #endregion

    /// <summary>
    /// Sets this object as the message target of every gesture recognizer on the FingerGestures
    /// object, so their events reach the handlers below.
    /// </summary>
    void Start()
    {
        GestureRecognizer[] gestures = fingerGesture.GetComponents<GestureRecognizer>();
        foreach (GestureRecognizer g in gestures)
        {
            g.EventMessageTarget = this.transform.gameObject;
        }
    }

    void Update()
    {

        // Escape (the Android back key) closes the screen. Otherwise the camera distance is
        // checked every frame.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            DoClose();
        }
        else
        {
            CheckDistance();
        }
        if (mReporter != null)
        {
            FPSLabel.text = "FPS：" + mReporter.fpsText;
        }
    }

    /// <summary>
    /// Does nothing until the model's materials exist. When zoomed in by more than 1 unit, the
    /// reset button is enabled and _MixValue is the normalised distance, for example min 40, max
    /// 140, distance 90 gives 0.5. At full distance the value is 1 and the reset button is off.
    /// </summary>
    private void CheckDistance()
    {
        if (MVImporter.Instance.allMat == null || MVImporter.Instance.allMat.Count == 0) return;
        if (cameraOrbit.Distance < cameraOrbit.maxDistance - 1)
        {
            ResetButtonSwitch(false);
            Shader.SetGlobalFloat("_MixValue", 
                (cameraOrbit.Distance - cameraOrbit.minDistance) / (cameraOrbit.maxDistance - cameraOrbit.minDistance));
        }
        else
        {
            ResetButtonSwitch(true);
            Shader.SetGlobalFloat("_MixValue", 1);
        }
    }

    Color GetMainColor()
    {
        return backgroundColor.GetBgColor(BackGround);
    }

    /// <summary>
    /// Paints only when the voxel's colour is the selected one and it is not already in the painted
    /// list. It then applies the colour material (allColorMat is indexed by button position), plays
    /// an effect sized by _MixValue and decrements the count. It refreshes the label and buttons,
    /// which may auto-select the next colour, and starts the finish sequence once every count is
    /// zero. onComplete runs only after a successful paint.
    /// </summary>
    void PaintCube(Transform voxelTransform, Action onComplete = null, bool isPlayEffect = true)
    {
        Renderer ren = voxelTransform.GetComponent<Renderer>();
        MVVoxel voxel = voxelTransform.GetComponent<MVVoxModelVoxel>().voxel;
        byte colorIndex = voxel.colorIndex;
        if (currentColorIndex == colorIndex && currentPaintedVoxelList.IndexOf(voxel) == -1)
        {
            Material mat = MVImporter.Instance.allColorMat[MVImporter.Instance.usedPallate.IndexOf(colorIndex)];
            if (isPlayEffect)
            {
                UIControl.gUIControl.ShowEffect(Shader.GetGlobalFloat("_MixValue"), voxelTransform.transform.position, mat.color);
            }
            ren.material = mat;
            currentPaintedVoxelList.Add(voxel);
            MVImporter.Instance.colorCountArray[currentColorIndex]--;

            int rest = MVImporter.Instance.colorCountArray[currentColorIndex];
            restLabel.text = string.Format("{0}", rest);
            SetColorFinish(MVImporter.Instance.colorCountArray);

            if (IsAllColorPainted())
            {
                isPlayingAnim = true;
                cameraOrbit.isPlayAnim = true;
                UIControl.gUIControl.SetLevelFinishedState(true);
                StartCoroutine(ShowFinishedGame(true));
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }

    }

    void PaintCube(RaycastHit raycastHit, Action onComplete = null)
    {
        PaintCube(raycastHit.transform, onComplete, true);
    }

    /// <summary>
    /// Paints the voxel without the colour and duplicate checks PaintCube makes, decrements the
    /// selected colour's count, and updates no label, button or finish state.
    /// </summary>
    void AutoPaint(Transform voxelTransform)
    {
        Renderer ren = voxelTransform.GetComponent<Renderer>();
        MVVoxel voxel = voxelTransform.GetComponent<MVVoxModelVoxel>().voxel;
        ren.material = MVImporter.Instance.allColorMat[MVImporter.Instance.usedPallate.IndexOf(voxel.colorIndex)];
        currentPaintedVoxelList.Add(voxel);
        MVImporter.Instance.colorCountArray[currentColorIndex]--;
    }

    /// <summary>
    /// Disables input and the camera and clears the colour buttons. It returns voxels to the pool
    /// and moves the plane under the pool before the model is destroyed, so the plane is not
    /// destroyed with it. The camera goes back to its captured position.
    /// </summary>
    public void OnBackHome()
    {
        fingerGesture.enabled = false;
        cameraOrbit.enabled = false;
        for (int i = 0; i < mPaintColorBtns.Count; i++)
        {
            mPaintColorBtns[i].ClearSelf();
        }
        string fileName = Path.GetFileNameWithoutExtension(currentFilename);
        MVImporter.Instance.ClearData(mVoxPools.transform);
        planeObject.transform.parent = mVoxPools.transform;
        cameraOrbit.transform.position = cameraDefaultPos;
        Destroy(mainGameObject);
    }

    /// <summary>
    /// Returns persistentDataPath/folderName, creating the folder if needed. On IOException it logs
    /// and returns an empty string, so a Path.Combine caller ends up with just the bare file name.
    /// </summary>
    public static string GetFolderInPersist(string folderName)
    {
        string filePath = Path.Combine(Application.persistentDataPath, folderName);
        try
        {
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
        }
        catch (IOException ex)
        {
            Debug.Log(ex);
            return string.Empty;
        }
        return filePath;
    }

    /// <summary>
    /// Sets the importer's initial material and voxel prefab before loading so new voxels use them.
    /// It creates the model on the "3D" layer and waits for LoadVOXFile. Then it sums the counts,
    /// adds the plane and restores saved progress. The yields spread this work over several frames.
    /// </summary>
    IEnumerator LoadVoxRoutine(string filePath)
    {
        yield return null;
        voxfileLoaded = false;
        currentFilename = filePath;
        MVImporter.Instance.initMat = initMat;
        MVImporter.Instance.voxelPrefab = voxelPrefab;

        GameObject modelObject = new GameObject();
        modelObject.name = Path.GetFileNameWithoutExtension(currentFilename);
        modelObject.layer = LayerMask.NameToLayer("3D");
        voxModel = modelObject.AddComponent<MVVoxModel>();
        voxModel.voxMaterial = correctMat;
        yield return StartCoroutine(voxModel.LoadVOXFile(currentFilename));

        for (int i = 0; i < MVImporter.Instance.colorCountArray.Length; i++)
        {
            totalVoxelCount += MVImporter.Instance.colorCountArray[i];
        }
        yield return null;
        mainGameObject = modelObject;
        cameraPinchZoom = mainCamera.GetComponent<TBPinchZoom>();
        AddPlane();
        yield return null;
        LoadLastPaintedData();
        yield return null;
        voxfileLoaded = true;

        yield return null;
    }

    /// <summary>
    /// True when no colour has a positive count, including when the array is empty.
    /// </summary>
    bool IsAllColorPainted()
    {
        bool allPainted = true;
        for (int i = 0; i < MVImporter.Instance.colorCountArray.Length; i++)
        {
            if (MVImporter.Instance.colorCountArray[i] > 0)
            {
                allPainted = false;
            }
        }
        return allPainted;
    }

    /// <summary>
    /// Bucket fill started by a double tap. GetUnPaintVoxs supplies positions, each is looked up by
    /// the "Voxel (x, y, z)" object name (for example "Voxel (3, 0, 5)") and sent through
    /// PaintCube, so only unpainted voxels of the selected colour change. It yields at i = 0, 10,
    /// 20, ... and clears isBucketPainting at the end, which re-enables input.
    /// </summary>
    public IEnumerator AutoPaint(MVVoxel voxel)
    {
        YieldInstruction wait = new WaitForSeconds(0.01f);
        List<Vector3> positions = VoxelPaintTool.GetUnPaintVoxs(voxel, voxModel.vox.voxelChunk);
        for (int i = 0; i < positions.Count; i++)
        {
            string voxelName = string.Format("Voxel ({0}, {1}, {2})", positions[i].x, positions[i].y, positions[i].z);
            if (MVImporter.Instance.allVox[voxelName])
            {
                PaintCube(MVImporter.Instance.allVox[voxelName].transform, null);
            }

            if ((i % 10)  == 0)
            {
                yield return null;
            }
        }
        isBucketPainting = false;
    }

    /// <summary>
    /// Raycasts every EventSystem raycaster at the screen point. It returns true if any UI element
    /// is under it.
    /// </summary>
    public static bool IsPointerOverGameObject(Vector2 screenPosition)
    {
        //实例化点击事件
        PointerEventData eventDataCurrentPosition = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);

        //将点击位置的屏幕坐标赋值给点击事件
        eventDataCurrentPosition.position = new Vector2(screenPosition.x, screenPosition.y);

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    #region IAP Button

    public void HintRewardedCompleted()
    {
        UpdateHintBadgeStatus();
    }

    /// <summary>
    /// Reads the saved hint count. Zero shows a green "+" badge and any other value a red badge
    /// with the number. It also ends hint mode by clearing isHinting.
    /// </summary>
    public void UpdateHintBadgeStatus()
    {
        int hintCount = PlayerPrefs.GetInt("AICount", 0);
        if(hintCount == 0)
        {
            hintNumber.SetActive(false);
            hintAdd.SetActive(true);
            hintRestImage.color = new Color(0f,210f/255f,102f/255f);
            hintRestLabel.text = "+";
        }
        else
        {
            hintNumber.SetActive(true);
            hintAdd.SetActive(false);
            hintRestImage.color = new Color(1f,0f,0f);
            hintRestLabel.text = hintCount.ToString();
        }
                    
        isHinting = false;
    }

    /// <summary>
    /// The first callback uses a hint and the last one offers a rewarded video. Using a hint is
    /// ignored while one is running. The hint visuals are tinted with the selected colour, and the
    /// marker shows button position + 1 (position 0 shows 1). After the hint clip and the number
    /// fade-out, FindUnPaintVoxel paints one voxel.
    /// </summary>
    public void ShowHintTip()
    {
        Debug.Log("ShowHintTip, isHinting :" + isHinting);
        Singleton<AdSdk>.Instance.UmengOnEvent("hint_use", currentFilename.Substring(6));
        Singleton<Common>.Instance.ShowHint(() =>
        {
            if (isHinting)
            {
                return;
            }
            isHinting = true;

            var voxColor = voxModel.vox.palatte[currentColorIndex];
            mHintMat.SetColor("_Color", voxColor);
            var mMain = mHintParticle.main;
            mMain.startColor = new ParticleSystem.MinMaxGradient(voxColor, new Color(voxColor.r, voxColor.g, voxColor.b, 0));
            mHintHalo_Top.color = voxColor;
            mHintHalo_Left.color = voxColor;
            mHintHalo_Right.color = voxColor;
            
            mUnPaintVox.GetComponent<MeshRenderer>().material.SetFloat("_Number", UIControl.gUIControl.mCurrentColorIndex + 1);

            ShowAnimation(mHint, HintAnim, true, true, () =>
            {
                PlayAnimationByName(mCubeNumber.GetComponent<Animation>(), "AutoColoringNumberCut_center_fade_out", ()=>
                {
                    FindUnPaintVoxel();
                });
            });
            
        }, null, () =>
        {
            WatchAdsFromHint();
        }, currentFilename.Substring(6));
    }

    /// <summary>
    /// Grants aiReward hints through the rewarded video and refreshes the badge once it has been
    /// watched.
    /// </summary>
    public void WatchAdsFromHint()
    {
        Debug.Log("WatchAdsFromHint");
        Singleton<AdSdk>.Instance.UmengOnEvent("hint_rewardvideo_click", currentFilename.Substring(6));
        Singleton<Common>.Instance.ShowHintByWatch(aiReward, ()=>
        {
            Singleton<AdSdk>.Instance.UmengOnEvent("hint_rewardvideo_watch", currentFilename.Substring(6));
            UpdateHintBadgeStatus();
        });
    }

    /// <summary>
    /// Logs the click under the current mode, then switches to artist mode after the rewarded video
    /// unlock completes.
    /// </summary>
    public void WatchAdsFromArtistMode()
    {
        Debug.Log("WatchAdsFromArtistMode");
        if (mModel == Model.PAINT)
        {
            Singleton<AdSdk>.Instance.UmengOnEvent("paint_rewardvideo_click", currentFilename.Substring(6));
        }
        else
        {
            Singleton<AdSdk>.Instance.UmengOnEvent("artist_rewardvideo_click", currentFilename.Substring(6));
        }
        Singleton<Common>.Instance.UnlockMasterModelByWatch(() =>
        {
            if (mModel == Model.PAINT)
            {
                Singleton<AdSdk>.Instance.UmengOnEvent("paint_rewardvideo_watch", currentFilename.Substring(6));
            }
            else
            {
                Singleton<AdSdk>.Instance.UmengOnEvent("artist_rewardvideo_watch", currentFilename.Substring(6));
            }
            ShowArtistModel();
        });

    }

    /// <summary>
    /// Only logs the cancel under the current mode; the mode does not change.
    /// </summary>
    public void CancelWatchAdsFromArtistMode()
    {
        if (mModel == Model.PAINT)
        {
            Singleton<AdSdk>.Instance.UmengOnEvent("paint_guide_cancel", currentFilename.Substring(6));
        }
        else
        {
            Singleton<AdSdk>.Instance.UmengOnEvent("artist_guide_cancel", currentFilename.Substring(6));
        } 
    }
    #endregion

    /// <summary>
    /// Trace: with 5 voxels left in the selected colour the loop sets maxIndex to
    /// currentColorIndex; with 0 left it stays 0. One hint is deducted (floored at 0) only when an
    /// unpainted voxel is found, and that voxel is painted with the normal effect.
    /// </summary>
    public bool FindUnPaintVoxel()
    {
        int max = -1;
        int maxIndex = 0;
        for (int i = 0; i < MVImporter.Instance.colorCountArray[currentColorIndex]; i++)
        {
            if (MVImporter.Instance.colorCountArray[currentColorIndex] > max)
            {
                maxIndex = currentColorIndex;
            }
        }
        Debug.Log("currentColorIndex :" + currentColorIndex);
        // Placeholders; IsUnPaintVoxelExists overwrites both through ref when it finds a voxel.
        MVVoxel voxel = new MVVoxel();
        Transform voxelTransform = this.transform;
        if (!IsUnPaintVoxelExists(maxIndex, ref voxel, ref voxelTransform))
        {
            return false;
        }

        int ai = PlayerPrefs.GetInt("AICount", 0);
        ai--;
        if(ai<=0)
        {
            ai = 0;
        }   
        PlayerPrefs.SetInt("AICount", ai);
        PlayerPrefs.Save();

        PaintCube(voxelTransform);

        UpdateHintBadgeStatus();
        return true;
    }

    /// <summary>
    /// Scans the model's children in order, skipping the child named "Plane", and returns the first
    /// voxel of colorIndex that is not in the painted list. A negative colorIndex returns false at
    /// once.
    /// </summary>
    public bool IsUnPaintVoxelExists(int colorIndex, ref MVVoxel outVoxel, ref Transform outVoxelTransform)
    {
        if (colorIndex < 0)
        {
            Debug.Log("colorIndex <= 0");
            return false;
        }
        for (int i = 0; i < mainGameObject.transform.childCount; i++)
        {
            Transform voxelTransform = mainGameObject.transform.GetChild(i);
            if (voxelTransform.name.Equals("Plane")) continue;

            MVVoxel voxel = voxelTransform.GetComponent<MVVoxModelVoxel>().voxel;
            if (voxel.colorIndex == colorIndex && currentPaintedVoxelList.IndexOf(voxel) == -1)
            {
                Debug.Log(voxelTransform.name + "; voxel.ColorIndex = "
                    + voxel.colorIndex + "; colorIndex = "
                    + colorIndex + "; currentPaintedVoxelList.IndexOf(voxel) :"
                    + currentPaintedVoxelList.IndexOf(voxel));
                outVoxel = voxel;
                outVoxelTransform = voxelTransform;
                Debug.Log(voxelTransform.name + "; ");
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts the double-tap window down in fixed time steps while isStartCount is set.
    /// </summary>
    public void FixedUpdate()
    {
        if (isStartCount)
            doubleClickTimes -= Time.fixedDeltaTime;

    }

    /// <summary>
    /// Paints along a drag, but only after a long press has set isDragPainting. When the drag ends
    /// or fails, the camera's OnDrag recognizer is turned back on and drag painting stops. Each
    /// update raycasts from the pointer, and PaintCube discards voxels of other colours or ones
    /// already painted.
    /// </summary>
    void OnDragPaint(DragGesture gesture)
    {
        if (Input.touchCount > 1 || isPlayingAnim || isPlayInitAnim || isHinting || isBucketPainting) return;

        
        if (!isDragPainting)
        {
            return;
        }

        if (gesture.State == GestureRecognitionState.Ended || gesture.State == GestureRecognitionState.Failed)
        {
            // 长按允许移动 ，结束后 移动恢复
            List<GestureRecognizer> gestures = new List<GestureRecognizer>(cameraOrbit.GetComponents<GestureRecognizer>());
            var mOnDrag = gestures.Find(r => r.EventMessageName == "OnDrag") as DragRecognizer;
            mOnDrag.enabled = true;
            isDragPainting = false;
            return;
        }
        else if (UIControl.gUIControl.mCurrentDataLevel.levelFinished)
        {
            // 完成时不能填色
            return;
        }

        // 上色
        RaycastHit hit;
        if (Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
        {
            PaintCube(hit);
        }
    }

    /// <summary>
    /// Ignored for multi-touch, while the camera is moving, on finished levels, during animations,
    /// hints, bucket fills or bomb mode. The drag recognizer is switched off only after a
    /// successful paint, so a long press on a wrong colour still lets the camera rotate.
    /// </summary>
    void OnLongPress(LongPressGesture gesture)
    {
        if (Input.touchCount > 1 || cameraOrbit.IsMoving || UIControl.gUIControl.mCurrentDataLevel.levelFinished || isPlayInitAnim || isHinting || isBucketPainting) return;
        if (isBombMode) return;
        if (cameraOrbit != null)
        {
            cameraOrbit.isAutoYawing = false;
        }

        // Pushes TBPinchZoom.nextDragTime 0.25 s ahead of the current time.
        TBPinchZoom.nextDragTime = Time.time + 0.25f;

        bool canPaint = false;
        // 上色
        RaycastHit hit;
        if (Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
        {
            canPaint = true;
        }
        if (canPaint)
        {
            PaintCube(hit, () =>
            {
                Vibrate(20);
                List<GestureRecognizer> gestures = new List<GestureRecognizer>(cameraOrbit.GetComponents<GestureRecognizer>());
                var mOnDrag = gestures.Find(r => r.EventMessageName == "OnDrag") as DragRecognizer;
                mOnDrag.enabled = false;
                // 长按上色后 自动拖动上色
                isDragPainting = true;
            });
        }
    }


    float pressTime;

    /// <summary>
    /// Uses the same input guards as a long press.
    /// </summary>
    void OnTap(TapGesture gesture)
    {
        if (Input.touchCount > 1 || cameraOrbit.IsMoving || UIControl.gUIControl.mCurrentDataLevel.levelFinished || isPlayInitAnim || isHinting || isBucketPainting) return;

        

        if (cameraOrbit != null)
        {
            cameraOrbit.isAutoYawing = false;
        }

        // At full zoom-out, a tap on empty space recentres the camera. A tap over UI makes the
        // orbit rotate only when a drag starts on the object.
        if (Mathf.Abs(cameraOrbit.Distance - cameraOrbit.maxDistance) < 1)
        {
            // touchCount == 0 short-circuits first, so GetTouch(0) is never called without a touch
            // (mouse or editor input).
            if (Input.touchCount == 0 || !IsPointerOverGameObject(Input.GetTouch(0).position))
            {
                cameraOrbit.OnlyRotateWhenDragStartsOnObject = false;
                cameraOrbit.ReCenter();
            }
            else
            {
                cameraOrbit.OnlyRotateWhenDragStartsOnObject = true;
            }
        }


        TBPinchZoom.nextDragTime = Time.time + 0.25f;

        bool canPaint = false;
        // 上色
        RaycastHit hit;
        if (Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
        {
            canPaint = true;
        }
        if (canPaint)
        {
            Renderer ren = hit.collider.GetComponent<Renderer>();
            MVVoxel voxel = hit.collider.GetComponent<MVVoxModelVoxel>().voxel;
            byte colorIndex = voxel.colorIndex;

            // When the zoom is at its minimum, the first hit on the model zooms in for painting.
            if (Mathf.Abs(cameraPinchZoom.IdealZoomAmount - minZoomValue) < float.Epsilon)
            {
                ZoomForPainting();
                canvasZoomed = true;
            }
            if (mModel == Model.PAINT && currentColorIndex == colorIndex)
            {
                isStartCount = true;
                PaintCube(hit);
            }

            if (mModel == Model.ARTIST)
            {
                // A second tap inside the 0.35 s window starts a bucket fill from the tapped
                // voxel. A first tap on a matching colour paints it and opens the window.
                if (doubleClickTimes > 0.0f)//双击
                {
                    isStartCount = false;
                    doubleClickTimes = 0;

                    isBucketPainting = true;
                    StartCoroutine(AutoPaint(voxel));
                }
                else if (currentColorIndex == colorIndex)
                {
                    doubleClickTimes = 0.35f;
                    isStartCount = true;
                    PaintCube(hit);
                }
                else if (currentColorIndex == -1)
                {//毛笔开启的位置点击恢复
                    // Restores the initial material and, if the voxel had been painted, takes it
                    // off the list and gives its count back.
                    ren.material = initMat;
                    if (currentPaintedVoxelList.IndexOf(voxel) > -1)
                    {
                        currentPaintedVoxelList.Remove(voxel);
                        MVImporter.Instance.colorCountArray[colorIndex]++;
                    }
                }
            }
        }
    }

    #region Zoom and reset

    /// <summary>
    /// Rebuilds the painted list from .pad/&lt;model&gt;.dat. Each non-empty line is
    /// comma-separated x,y,z,colorIndex, for example "3,0,5,12" is the voxel at (3, 0, 5) in
    /// palette colour 12, and that colour's count is decremented. Matching named voxel objects are
    /// then activated and given their colour material.
    /// </summary>
    void LoadLastPaintedData()
    {
        currentPaintedVoxelList.Clear();
        string filePath = GetFolderInPersist(".pad");
        string file = Path.GetFileNameWithoutExtension(currentFilename) + ".dat";
        file = Path.Combine(filePath, file);
        if (File.Exists(file))
        {
            hasBeenPainted = true;
            string[] lines = File.ReadAllLines(file);
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Length > 0)
                {
                    string[] arr = lines[i].Split(',');
                    MVVoxel voxel = new MVVoxel();
                    voxel.x = (byte)int.Parse(arr[0]);
                    voxel.y = (byte)int.Parse(arr[1]);
                    voxel.z = (byte)int.Parse(arr[2]);
                    voxel.colorIndex = (byte)int.Parse(arr[3]);
                    currentPaintedVoxelList.Add(voxel);

                    MVImporter.Instance.colorCountArray[voxel.colorIndex]--;
                }
            }

            if (currentPaintedVoxelList.Count > 0)
            {
                for (int i = 0; i < currentPaintedVoxelList.Count; i++)
                {
                    MVVoxel voxel = currentPaintedVoxelList[i];

                    string voxelName = string.Format("Voxel ({0}, {1}, {2})", voxel.x, voxel.y, voxel.z);
                    Transform voxelTransform = mainGameObject.transform.Find(voxelName);
                    if (voxelTransform)
                    {
                        voxelTransform.gameObject.SetActive(true);
                        Renderer ren = voxelTransform.GetComponent<Renderer>();
                        ren.material = MVImporter.Instance.allColorMat[MVImporter.Instance.usedPallate.IndexOf(voxel.colorIndex)];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Overwrites the .dat file with one voxel per line, each ending in a newline, in the form
    /// LoadLastPaintedData parses.
    /// </summary>
    public void SaveLastPaintedData()
    {
        string filePath = GetFolderInPersist(".pad");
        string file = Path.GetFileNameWithoutExtension(currentFilename) + ".dat";
        file = Path.Combine(filePath, file);


        string outPutStr = string.Empty;
        for (int i = 0; i < currentPaintedVoxelList.Count; i++)
        {
            outPutStr += currentPaintedVoxelList[i].ToString();
            outPutStr += '\n';
        }
        File.WriteAllText(file, outPutStr);
    }

    /// <summary>
    /// Puts the plane just under the model and sizes it from the voxel dimensions. Example for
    /// 20x30x10: y = -30/2 - 0.01 = -15.01, scale (2.2, 1, 1.2).
    /// </summary>
    private void AddPlane()
    {
        int sizeX = voxModel.vox.sizeX;
        int sizeY = voxModel.vox.sizeY;
        int sizeZ = voxModel.vox.sizeZ;

        Vector3 pos = new Vector3(0, -sizeY / 2f - 0.01f, 0);
        Vector3 scale = new Vector3((sizeX * 0.1f) + 0.2f, 1, (sizeZ * 0.1f) + 0.2f);

        planeObject.transform.SetParent(mainGameObject.transform);
        planeObject.transform.position = pos;
        planeObject.transform.localScale = scale;
        planeObject.transform.rotation = Quaternion.Euler(0, 0, 0);
        planeObject.transform.SetAsLastSibling();
    }

    /// <summary>
    /// A largest dimension of 40 or more gives max zoom 60, 30 or more gives 50, and anything
    /// smaller keeps the previous value. The ideal zoom is max/1.5, so 60 gives 40.
    /// </summary>
    public void ZoomForPainting()
    {
        int sizeX = voxModel.vox.sizeX;
        int sizeY = voxModel.vox.sizeY;
        int sizeZ = voxModel.vox.sizeZ;

        int maxScale = Mathf.Max(sizeX, Mathf.Max(sizeY, sizeZ));
        if (mainCamera)
        {
            cameraOrbit = mainCamera.GetComponent<TBOrbit>();
            cameraOrbit.target = mainGameObject.transform;
            if (maxScale >= 40)
            {
                maxZoomValue = 60;
            }
            else if (maxScale >= 30)
            {
                maxZoomValue = 50;
            }

            cameraPinchZoom = mainCamera.GetComponent<TBPinchZoom>();
            cameraPinchZoom.minZoomAmount = minZoomValue;
            cameraPinchZoom.maxZoomAmount = maxZoomValue;
            cameraPinchZoom.IdealZoomAmount = maxZoomValue / 1.5f;
        }
    }

    #endregion

    #region Zoom and Reset

    /// <summary>
    /// A true reset hides the on button and shows the off button; false does the opposite.
    /// </summary>
    public void ResetButtonSwitch(bool reset)
    {
        isReset = reset;
        mResetOn.SetActive(!reset);
        mResetOff.SetActive(reset);
    }

    /// <summary>
    /// Unless forced, does nothing when the camera is already reset. It derives the orbit distances
    /// from the model size. Example 10x20x10: 4*sqrt(100+400+100) is about 97.98. h =
    /// (int)sqrt(200) = 14, and 20 &gt; 19.6 takes the tall branch, adding sqrt(400 - 2*(100-100))
    /// = 20 for about 117.98. The orbit maximum is then about 176.97, with minDistance 40 + 10/4 =
    /// 42 (integer division) and centerDistance 62.
    /// </summary>
    public void ResetCamera(bool force = false)
    {
        if (force == false && isReset == true)
        {
            return;
        }
        int sizeX = voxModel.vox.sizeX;
        int sizeY = voxModel.vox.sizeY;
        int sizeZ = voxModel.vox.sizeZ;

        //For paint
        int xSrc = sizeX * sizeX, ySrc = sizeY * sizeY, zSrc = sizeZ * sizeZ;
        maxDistance = 4 * (float)Math.Sqrt(xSrc + ySrc + zSrc);

        //Camera Distance
        int max = Mathf.Max(Mathf.Max(xSrc, ySrc), zSrc);
        int mid = Mathf.Max(Mathf.Min(xSrc, ySrc), Mathf.Min(ySrc, zSrc));
        int min = Mathf.Min(Mathf.Min(xSrc, ySrc), zSrc);
        int h = (int)Mathf.Sqrt(xSrc + zSrc);
        if (sizeY > 1.4f * h)
        {
            maxDistance += Mathf.Sqrt(max - 2 * (min - mid));
        }
        else
        {
            maxDistance += 5;
        }

        int maxScale = Mathf.Max(sizeX, Mathf.Max(sizeY, sizeZ));
        if (mainCamera)
        {
            mainCamera.fieldOfView = defaultFov;
            cameraOrbit.enabled = true;
            cameraOrbit = mainCamera.GetComponent<TBOrbit>();
            cameraOrbit.target = mainGameObject.transform;
            cameraOrbit.initialDistance = cameraOrbit.maxDistance = maxDistance * 1.2f * 1.25f;
            cameraOrbit.minDistance = 40 + sizeZ / 4;
            cameraOrbit.centerDistance = 60 + sizeZ / 4;
            if (maxScale >= 40)
            {
                maxZoomValue = 60;
            }
            else if (maxScale >= 30)
            {
                maxZoomValue = 50;
            }

            cameraPinchZoom = mainCamera.GetComponent<TBPinchZoom>();
            cameraPinchZoom.minZoomAmount = minZoomValue;
            cameraPinchZoom.maxZoomAmount = maxZoomValue;
            cameraPinchZoom.IdealZoomAmount = minZoomValue;
            cameraOrbit.Reset(true);
        }
    }

    /// <summary>
    /// Zeroes the orbit's target yaw, pitch and pan offset.
    /// </summary>
    public void FindVoxelResetCamera()
    {
        cameraOrbit.IdealYaw = 0;
        cameraOrbit.IdealPitch = 0;

        cameraOrbit.IdealPanOffset = Vector3.zero;
        Debug.Log("FindVoxelResetCamera");
    }

    /// <summary>
    /// Turns off orbit and pan smoothing and sets the orbit, pan and pinch-zoom smoothing speeds.
    /// </summary>
    public void RestoreSmooth()
    {
        cameraOrbit.smoothMotion = false;
        cameraOrbit.smoothPanning = false;
        cameraOrbit.smoothOrbitSpeed = 20;
        cameraOrbit.smoothPanningSpeed = 15;
        cameraPinchZoom.SmoothSpeed = 15;
    }

    /// <summary>
    /// Casts a ray from the camera toward each of the six face centres (plus or minus 0.5 on each
    /// axis). It returns true with the hit point when any ray's first hit is a voxel with the same
    /// x, y, z.
    /// </summary>
    public bool IsVoxelVisible(MVVoxel v, Transform cameraTrans, Vector3 voxelPos, ref Vector3 hitPos)
    {
        RaycastHit hit = new RaycastHit();
        for (int i = 0; i < 6; i++)
        {
            Vector3 startPos = voxelPos;
            switch (i)
            {
                case 0:
                    startPos = voxelPos + new Vector3(0, 0, 0.5f);
                    break;
                case 1:
                    startPos = voxelPos + new Vector3(0, 0, -0.5f);
                    break;
                case 2:
                    startPos = voxelPos + new Vector3(0, 0.5f, 0);
                    break;
                case 3:
                    startPos = voxelPos + new Vector3(0, -0.5f, 0);
                    break;
                case 4:
                    startPos = voxelPos + new Vector3(0.5f, 0, 0);
                    break;
                case 5:
                    startPos = voxelPos + new Vector3(-0.5f, 0, 0);
                    break;
            }

            Vector3 dir = startPos - cameraTrans.position;
            if (Physics.Raycast(cameraTrans.position, dir.normalized, out hit, Mathf.Infinity))
            {
                MVVoxel hitVoxel = hit.collider.GetComponent<MVVoxModelVoxel>().voxel;
                if (hitVoxel.x == v.x && hitVoxel.y == v.y && hitVoxel.z == v.z)
                {
                    hitPos = hit.point;
                    Debug.Log("HitPos : " + hitPos);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Moves the particle to pos at unit scale and activates it. Optionally it tints its start
    /// colour with the selected palette colour.
    /// </summary>
    void PlayParticle(Vector3 pos, GameObject particle, bool shouldChangeColor = true, bool repeat = false)
    {
        particle.transform.localScale = Vector3.one;
        particle.transform.position = pos;
        particle.SetActive(true);
        if (shouldChangeColor)
        {
            var particleSystem = particle.GetComponent<ParticleSystem>();
            var main = particleSystem.main;
            Color color = voxModel.vox.palatte[currentColorIndex];
            main.startColor = color;
            Transform child = particle.transform.Find("2-2");
            if (child != null)
            {
                ParticleSystem c = child.GetComponent<ParticleSystem>();
                if (c != null)
                {
                    main.startColor = color;
                }
            }
        }
    }



    #endregion

    #region Button related

    /// <summary>
    /// Renders the thumbnail "U" + model name into the Thumbnail folder, so "Model/cat" becomes
    /// Thumbnail/Ucat.png. The background is the level's target colour when finished and white
    /// otherwise.
    /// </summary>
    void CaptureStillImg(string filePath)
    {
        Debug.Log("take a photo!!!");

        string finalFileName = "U" + Path.GetFileNameWithoutExtension(filePath);
        CaptureStillImage.instance.fileName = finalFileName;
        finalFileName = Path.Combine(GetFolderInPersist("Thumbnail"), finalFileName);
        CaptureStillImage.instance.gameObject.SetActive(true);
        mainGameObject.SetActive(true);

        float tempAngle = 35f;
        float tempY = 22f;
        if (UIControl.gUIControl.mCurrentDataLevel.levelFinished)
        {
            CaptureStillImage.instance.Camera.backgroundColor = backgroundColor.targetColor;
        }
        else
        {
            CaptureStillImage.instance.Camera.backgroundColor = new Color(1f, 1f, 1f, 1f);
        }
        Debug.Log("backgroundColor.targetColor : " + backgroundColor.targetColor);

        float fov = minZoomValue;
        Vector3 localScale = mainGameObject.transform.localScale;
        Vector3 position = mainGameObject.transform.position;
        Quaternion rotation = mainGameObject.transform.rotation;

        // The model is normalised and turned 35 degrees. The capture camera is pitched 22 degrees
        // at FOV 20 and placed maxDistance*1.2 back along its forward direction. _MixValue is
        // forced to 1 for the synchronous Render, and CheckDistance sets it again on the next
        // Update.
        mainGameObject.transform.localScale = Vector3.one;
        mainGameObject.transform.position = Vector3.zero;
        mainGameObject.transform.rotation = Quaternion.Euler(0, tempAngle, 0);
        CaptureStillImage.instance.Camera.fieldOfView = 20;
        CaptureStillImage.instance.transform.eulerAngles = new Vector3(tempY, 0, 0);
        CaptureStillImage.instance.transform.position = mainGameObject.transform.position - maxDistance * 1.2f * CaptureStillImage.instance.transform.forward;
        autoSetTextureValue = false;
        Shader.SetGlobalFloat("_MixValue", 1);
        CaptureStillImage.instance.capturedImagedName = finalFileName + ".png";
        CaptureStillImage.instance.captureStillImage = true;
        CaptureStillImage.instance.Camera.Render();
        autoSetTextureValue = true;
        mainGameObject.transform.localScale = localScale;
        mainGameObject.transform.position = position;
        mainGameObject.transform.rotation = rotation;
        CaptureStillImage.instance.gameObject.SetActive(false);

        UIControl.gUIControl.SaveDataLevel(false);
    }

    #endregion


    /// <summary>
    /// iPhone counts as a phone and iPad does not. Otherwise the screen diagonal in inches decides,
    /// for example 1080x1920 at 420 dpi gives about 5.24, which is 6.5 or less and so counts as a
    /// phone. A dpi of 0 gives infinity and returns false.
    /// </summary>
    public static bool IsPhone()
    {
        if (SystemInfo.deviceModel.Contains("iPhone"))
            return true;
        if (SystemInfo.deviceModel.Contains("iPad"))
            return false;

        float dpiX = Screen.width / Screen.dpi;
        float dpiY = Screen.height / Screen.dpi;
        float dpi = Mathf.Sqrt(dpiX * dpiX + dpiY * dpiY);
        return dpi <= 6.5f;
    }
}
