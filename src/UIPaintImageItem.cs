/*
 * Shows one picture thumbnail in a grid and handles taps on it. Create builds the cell from a
 * prefab in a loading state and stores the level name, type, timestamp and click callback.
 * StartUpdate runs UpdateState, which loads the texture through SetPaintTexture on the first pass,
 * fades the image in and sets the badges with UpdateTag; later passes reload only when UIControl
 * holds a newer timestamp for the level. OnClick picks a path from VIP state and level type: play,
 * rewarded video or pay dialog. GoToPlay hands the level to UIControl and then calls the stored
 * callback.
 */
using Beebyte.Obfuscator;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using SolviVex;

using UnityEngine.Purchasing;

[Skip]
public class UIPaintImageItem : MonoBehaviour
{
    /// <summary>
    /// Badge objects set by UpdateTag: mNew for pictures stamped today, mVideo or mPay by level
    /// type, and mDone for finished levels; mHot is always hidden there.
    /// </summary>
    public GameObject mLoading;
    public RawImage mImage;
    public GameObject mNew;
    public GameObject mVideo;
    public GameObject mPay;
    public GameObject mDone;
    public GameObject mHot;

    public string mDataLevelName;
    public int mDataLevelType;
    /// <summary>
    /// Unix seconds from the picture data; UpdateTag compares it with today's UTC range to decide
    /// the New badge.
    /// </summary>
    private int mTimeStamp;

    /// <summary>
    /// These lists are only cleared in UpdateState; GoToPlay calls SetPaintedPixel while
    /// mLevelColors is empty.
    /// </summary>
    List<Color> mLevelColors = new List<Color>();
    List<Color> mLevelBlackAndWhite = new List<Color>();
    /// <summary>
    /// True while an UpdateState coroutine may be running; StartUpdate does nothing while it is
    /// set.
    /// </summary>
    public bool mUpdating { get; set; }

    Callback mClickCallback;

    /// <summary>
    /// Set from a camera_image or import_image file by SetPaintTexture, or loaded from Resources by
    /// SetPaintedPixel.
    /// </summary>
    Texture2D mLevelTexture;
    Texture2D mLevelPaintedTexture;

    DataLevelSave mDataLevel;

    /// <summary>
    /// Local time of the last successful texture load, compared with UIControl.mLevelsTimeStamp to
    /// detect a changed level.
    /// </summary>
    int mUpdateTimeStamp;

    Coroutine mAutoUpdateCoroutine;

    /// <summary>
    /// Same as the other Create, but also copies the promo flag from the picture data.
    /// </summary>
    public static UIPaintImageItem Create(Transform parent, DataPics pic, Callback click)
    {
        UIPaintImageItem item = UIPaintImageItem.Create(parent, pic.pic_id, pic.type, pic.timestamp, click);
        item.isPromo = pic.is_promo;
        return item;
    }

    public static UIPaintImageItem Create(Transform parent, string levelName, int levelType, int timeStamp, Callback click)
    {
        // Loads the prefab from Resources and instantiates a fresh copy on every call.
        GameObject paintImageItem = Instantiate(Resources.Load("Prefabs/UIPaintImageItem")) as GameObject;
        paintImageItem.transform.SetParent(parent);
        paintImageItem.transform.localPosition = Vector3.zero;
        paintImageItem.transform.localScale = Vector3.one;

        UIPaintImageItem item = paintImageItem.GetComponent<UIPaintImageItem>();
        // Starts with the spinner on and the image hidden; UpdateState reads a hidden image as
        // "not loaded yet".
        item.mLoading.SetActive(true);
        item.mImage.gameObject.SetActive(false);

        item.mDataLevelName = levelName;
        item.mDataLevelType = levelType;
        item.mTimeStamp = timeStamp;
        item.mClickCallback = click;

        return item;
    }

    public void SetClickCallback(Callback click)
    {
        mClickCallback = click;
    }

    void OnEnable()
    {
        // Disabling the object stops its coroutines, so re-enabling clears the flag and lets
        // StartUpdate run again.
        mUpdating = false;
    }

    void OnDisable()
    {
        // Kept true while inactive so StartUpdate never tries to start a coroutine on an inactive
        // object.
        mUpdating = true;
    }

    /// <summary>
    /// Called every frame by the update control; the flag stops a second coroutine from starting
    /// while one is running.
    /// </summary>
    public void StartUpdate(float wait)
    {
        if (!mUpdating)
        {
            mAutoUpdateCoroutine = StartCoroutine(UpdateState(wait));
        }
    }

    /// <summary>
    /// Stops the running coroutine and clears the flag so the next StartUpdate starts a new one.
    /// </summary>
    public void StopUpdate()
    {
        if (mUpdating)
        {
            StopCoroutine(mAutoUpdateCoroutine);
            mUpdating = false;
        }
    }

    bool isPromo;

    /// <summary>
    /// Either does the first load or a refresh, and clears mUpdating only after one more frame.
    /// </summary>
    IEnumerator UpdateState(float wait)
    {
        mUpdating = true;

        if (!mImage.gameObject.activeSelf)
        {
            Debug.Log("UpdateState1:" + System.DateTime.Now);
            // A wait of 0 skips the delay; the update control passes 0.6 seconds.
            if (wait != 0f)
                yield return new WaitForSeconds(wait);
            yield return StartCoroutine(SetPaintTexture(mDataLevelName));
            mLevelColors.Clear();
            mLevelBlackAndWhite.Clear();

            // Deactivating here also stops this coroutine at its next yield, and OnDisable leaves
            // mUpdating true.
            if (mLevelPaintedTexture == null) // 处理图片可能不存在
            {
                gameObject.SetActive(false);
            }
            else
            {
                mImage.texture = mLevelPaintedTexture;
                mLoading.SetActive(false);
                mImage.gameObject.SetActive(true);
                StartCoroutine(ImageFadeIn());
                UpdateTag();
                mUpdateTimeStamp = Utils.GetTimeStamp();
            }
        }
        else
        {
            // The image is already shown, so alpha is set to 1, finishing any fade that was cut
            // short.
            Color color = mImage.color;
            color.a = 1f;
            mImage.color = color;
            // Refreshes only when the level changed after the last load, e.g. a last load at 1000
            // and a level stamp of 1200 triggers a reload.
            if (UIControl.gUIControl.mLevelsTimeStamp.ContainsKey(mDataLevelName) &&
                mUpdateTimeStamp < UIControl.gUIControl.mLevelsTimeStamp[mDataLevelName])
            {
                yield return StartCoroutine(SetPaintTexture(mDataLevelName));
                mImage.texture = mLevelPaintedTexture;
                Debug.Log("UpdateState2:" + System.DateTime.Now);
                UpdateTag();
                mUpdateTimeStamp = Utils.GetTimeStamp();
            }
        }
        yield return null;
        mUpdating = false;
    }

    /// <summary>
    /// Chooses the "U" thumbnail in /Thumbnail/ for levels in my works, otherwise the "G" gray
    /// image in /gray/. It tries the texture pool, then a .png or .jpg file under
    /// persistentDataPath, then Resources.
    /// </summary>
    IEnumerator SetPaintTexture(string dataLevelName)
    {
        Debug.Log("=============begin SetPaintTexture==============" + dataLevelName);
        bool isPainted = Singleton<DataLevel>.Instance.LoadMyWorkLevels().Contains(mDataLevelName);

        Debug.Log("=============isPainted==============" + dataLevelName);

        string fileName = "";
        string path = "";
        if (isPainted)
        {
            fileName = "U" + dataLevelName;
            path = "/Thumbnail/";
        }
        else
        {
            fileName = "G" + dataLevelName;
            path = "/gray/";
        }

        Debug.Log("=============fileName==============" + fileName);

        // The pool key is the prefixed file name, so the painted and gray versions of one level
        // are cached apart.
        Texture2D texture = Singleton<TexturePool>.Instance.GetTexture(fileName);
        if (texture == null)//无此图片
        {
            Debug.Log("=============not in texture pool==============" + fileName);


            string filePath = Application.persistentDataPath + path + fileName + ".png";
            bool isFileExist = false;
            //本地是否有此文件

            if (!File.Exists(filePath))
            {
                filePath = Application.persistentDataPath + path + fileName + ".jpg";
                if (File.Exists(filePath))
                {
                    isFileExist = true;
                }
            }
            else
            {
                isFileExist = true;
            }
            Debug.Log(string.Format("=============filePath:{0}=============={1}", filePath, fileName));

            if (isFileExist)
            {
                Debug.Log(string.Format("=============file is exist=============={0}", fileName));

                filePath = "file:///" + filePath;
                WWW www = new WWW(filePath);
                // Polls once per frame until the load finishes, so the caller's yield waits for
                // it.
                while (!www.isDone)
                {
                    yield return null;
                }
                texture = www.texture;
                www.Dispose();
            }
            else //从本地资源得到
            {
                Debug.Log("====================load from Textures/gray===================");
                // This fallback always loads the gray asset, whether or not the level is painted.
                texture = Resources.Load("Textures/gray/G" + dataLevelName) as Texture2D;

            }
            // Only found textures are cached, so a missing image is looked up again on the next
            // call.
            if (texture != null)
            {
                Debug.Log(string.Format("=============add texture into pool=============={0}", fileName));

                Singleton<TexturePool>.Instance.AddTexture(fileName, texture);
            }
        }

        // When nothing was found, the previous texture is kept; on a first load it stays null and
        // UpdateState hides the cell.
        if (texture != null)
        {
            mLevelPaintedTexture = texture;
        }
        yield return null;

        // Names starting with camera_image or import_image also have a source image in the root of
        // persistentDataPath, loaded into mLevelTexture so SetPaintedPixel skips its Resources
        // load.
        Regex regex = new Regex(@"^(?:camera|import)_image");
        if (regex.IsMatch(dataLevelName))
        {
            string filePath = Application.persistentDataPath + "/" + dataLevelName + ".png";
            bool isFileExist = false;
            //本地是否有此文件

            if (!File.Exists(filePath))
            {
                filePath = Application.persistentDataPath + "/" + dataLevelName + ".jpg";
                if (File.Exists(filePath))
                {
                    isFileExist = true;
                }
            }
            else
            {
                isFileExist = true;
            }

            if (isFileExist)
            {
                filePath = "file:///" + filePath;
                WWW www = new WWW(filePath);
                while (!www.isDone)
                {
                    yield return null;
                }
                mLevelTexture = www.texture;
                www.Dispose();
                yield break;
            }
        }
    }

    void UpdateTag()
    {
        Define.LevelType levelType = (Define.LevelType)mDataLevelType;

        // startToday is the Unix second of today's UTC midnight and now the current Unix second; a
        // picture stamped between them is New unless it is in my works, and a future stamp is not.
        DateTime epoch = new DateTime(1970, 1, 1);
        TimeSpan untilToday;
        DateTime utcNow = DateTime.UtcNow;
        untilToday = (utcNow.Date - epoch);
        TimeSpan untilNow = utcNow - epoch;

        int startToday = (int)untilToday.TotalSeconds;
        int now = (int)untilNow.TotalSeconds;

        bool isMyPaint = Singleton<DataLevel>.Instance.LoadMyWorkLevels().Contains(mDataLevelName);
        mDataLevel = Singleton<DataLevel>.Instance.LoadLevel(mDataLevelName);

        // VIP users see every picture as normal; otherwise a saved level's type overrides the type
        // passed to Create.
        if (Singleton<IAPManager>.Instance.IsVIP())
        {
            levelType = Define.LevelType.normal;
        }
        else
        {
            if (mDataLevel != null)
            {
                levelType = mDataLevel.levelType;
            }
        }

        if (mTimeStamp <= now && mTimeStamp >= startToday && !isMyPaint)
        {
            mNew.SetActive(true);
        }
        else
        {
            mNew.SetActive(false);
        }

        // Any other type value leaves the video and pay badges as they were.
        if (levelType == Define.LevelType.normal)
        {
            mVideo.SetActive(false);
            mPay.SetActive(false);
        }
        else if (levelType == Define.LevelType.video)
        {
            mVideo.SetActive(true);
            mPay.SetActive(false);
        }
        else if (levelType == Define.LevelType.pay)
        {
            mVideo.SetActive(false);
            mPay.SetActive(true);
        }

        if (mDataLevel != null && mDataLevel.levelFinished)
        {
            mDone.SetActive(true);
        }
        else
        {
            mDone.SetActive(false);
        }

        mHot.SetActive(false);
    }

    /// <summary>
    /// Loads the level texture from Resources only when SetPaintTexture did not already set it,
    /// then builds mDataLevel for GoToPlay.
    /// </summary>
    void SetPaintedPixel()
    {
        if (mLevelTexture == null)
        {
            mLevelTexture = Resources.Load("Textures/" + mDataLevelName) as Texture2D;
        }
        mDataLevel = Singleton<DataLevel>.Instance.CreateDataLevel(mDataLevelName, mDataLevelType, false);

    }

    /// <summary>
    /// Ramps alpha over 0.2 seconds; elapsed time is clamped to the duration so alpha reaches
    /// exactly 1 and the loop ends, e.g. at 0.1 seconds alpha is 0.5.
    /// </summary>
    IEnumerator ImageFadeIn()
    {
        float duration = 0.2f;
        float startTime = Time.time;

        Color color = mImage.color;
        color.a = duration;
        while (color.a < 1f)
        {
            float t = Mathf.Min(Time.time - startTime, duration);
            color.a = t / duration;
            mImage.color = color;
            yield return null;
        }
    }

    /// <summary>
    /// Logs the tap, then plays at once for VIP users or normal levels; video levels need a
    /// finished rewarded video and pay levels open the pay dialog.
    /// </summary>
    public void OnClick()
    {
        Singleton<AdSdk>.Instance.UmengOnEvent("picture_click", mDataLevelName);

        if (Singleton<IAPManager>.Instance.IsVIP())
        {
            GoToPlay();
        }
        else
        {
            Define.LevelType levelType = (Define.LevelType)mDataLevelType;
            if (mDataLevel != null)
            {
                levelType = mDataLevel.levelType;
            }

            if (levelType == Define.LevelType.normal)
            {
                GoToPlay();
            }
            else if (levelType == Define.LevelType.video)
            {
                if (Singleton<AdSdk>.Instance.IsVideoReady())
                {
                    // GoToPlay runs only after the video-complete callback and the unlock tip.
                    Singleton<AdSdk>.Instance.ShowRewardedVideo(delegate ()
                    {
                        //视频观看完成的回调
                        UIControl.gUIControl.ShowTipUnlock(delegate ()
                        {
                            GoToPlay();
                        });
                    });
                }
                else
                {
                    //视频加载失败
                    UIControl.gUIControl.ShowVideoUnavailable();
                }

            }
            else if (levelType == Define.LevelType.pay)
            {
                // Pay levels need the IAP manager ready and a network connection; either failure
                // shows the timeout message instead of the dialog.
                if (!Singleton<IAPManager>.Instance.ready)
                {
                    Debug.Log("IAPManager.Instance.ready = " + Singleton<IAPManager>.Instance.ready);
                    Singleton<AdSdk>.Instance.UmengOnEvent("iap_not_ready");

                    UIControl.gUIControl.ShowTimeOut();
                    return;
                }

                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    UIControl.gUIControl.ShowTimeOut();
                    return;
                }

                if (Singleton<IAPManager>.Instance.IsVIP())
                {
                    GoToPlay();
                }
                else
                {
                    Singleton<AdSdk>.Instance.UmengOnEvent("payment_show", mDataLevelName);
                    UIControl.gUIControl.ShowPay();
                }
            }
        }

    }

    /// <summary>
    /// Opens any redirect URL, sets the 3D game's model and background, sends the level state to
    /// UIControl, stops updating and calls the click callback.
    /// </summary>
    public void GoToPlay()
    {
        TryRedirect();

        UIControl.gUIControl.ui3DGame.VoxName = mDataLevelName;
        UIControl.gUIControl.ui3DGame.BackGround = Singleton<DataManager>.Instance.GetBackground(mDataLevelName);

        // Makes sure mDataLevel exists before its type is read below.
        if (mLevelColors.Count == 0)
        {
            SetPaintedPixel();
        }

        // After a video unlock the level state passed on is marked normal.
        if (mDataLevel.levelType == Define.LevelType.video)
        {
            mDataLevel.levelType = Define.LevelType.normal;
        }
        UIControl.gUIControl.SetCurrentLevelState(mDataLevel);

        // Setting the flag first makes StopUpdate take its branch, stop the coroutine and clear
        // the flag.
        mUpdating = true;
        StopUpdate();
        if (mClickCallback != null)
        {
            mClickCallback();
        }
    }

    void TryRedirect()
    {
        // Opens the URL from the ad SDK after unescaping it; an empty or null value does nothing.
        string url = Singleton<AdSdk>.Instance.GetRedirectUrl();

        if (!string.IsNullOrEmpty(url))
        {
            url = WWW.UnEscapeURL(url);
            Application.OpenURL(url);
        }
    }
}
