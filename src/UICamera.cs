/*
 * Runs a selfie screen that shows a live, center-cropped and mosaic-filtered camera feed, or a
 * picked gallery image, and turns the chosen picture into a new playable level. Each frame, Update
 * copies a square crop of the playing WebCamTexture into mCurrentTexture and shows its pixelated
 * version. Stopping the camera (TakePhoto) or loading a gallery image (PickImage) freezes
 * mCurrentTexture, and the confirm buttons appear. Save then corrects the frozen image's
 * orientation, writes it as a PNG and hands it to the level and game systems. mCameraIndex,
 * mIsPicked and mPixelSize are shared state that preview, rotation correction and analytics all
 * read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class UICamera : UIDialog
{
    public RawImage mImage;
    public Scrollbar mScrollBar;
    public GameObject mOperate;
    public GameObject mConfirm;

    /// <summary>
    /// Filled by InitCamera from the device list; either stays null when no device with that facing
    /// exists.
    /// </summary>
    private WebCamTexture mFrontCamera;
    private WebCamTexture mBackCamera;
    /// <summary>
    /// Square crop of the latest camera frame or picked image; it is reallocated only when the
    /// square side changes, and it is the source for both the preview and the saved picture.
    /// </summary>
    private Texture2D mCurrentTexture;
    /// <summary>
    /// Null while a still image is shown, which stops Update's live refresh and lets OnValueChanged
    /// re-render the still.
    /// </summary>
    private WebCamTexture mCurrentCamera;

    /// <summary>
    /// 0 selects the front camera, 1 the back camera.
    /// </summary>
    private int mCameraIndex;

    private bool mIsPicked;//save as without import name

    private void Awake()
    {
        mScrollBar.onValueChanged.AddListener(OnValueChanged);
        InitCamera();
    }

    /// <summary>
    /// Mosaic block-size parameter, kept in the 30 to 60 range by OnValueChanged.
    /// </summary>
    private int mPixelSize = 30;
    protected override void BeforeShow()
    {
        // Setting the scrollbar to 0.5 maps to 30 + (int)(30 * 0.5) = 45 in OnValueChanged, so the
        // explicit 45 below agrees with the slider.
        mScrollBar.value = 0.5f;
        mPixelSize = 45;
        SetBtnState(0);
        SetCameraIndex(0);
        StartCamera();
    }

    protected override void AfterShow()
    {
        if (Singleton<AdSdk>.Instance.GetVideoSwitch())
        {
            Singleton<AdSdk>.Instance.ShowSwitchMenuVideo();
        }
        Singleton<AdSdk>.Instance.UmengOnEvent("selfie_enter");
    }

    protected override void AfterClose()
    {
        mImage.texture = null;
        if (mCurrentCamera != null)
        {
            mCurrentCamera.Stop();
            mCurrentCamera = null;
        }
    }

    public override void DoClose()
    {
        // Ignored while any floating child dialog is open.
        if (floatSonDialog.Count != 0)
        {
            return;
        }
        // In the confirm state, back returns to the live camera instead of closing the dialog.
        if (mConfirm.activeSelf)
        {
            mImage.texture = null;
            SetBtnState(0);
            StartCamera();
        }
        else
        {
            mImage.gameObject.SetActive(false);
            Close(true);
        }
    }

    private void Update()
    {
        // Frames are skipped until the camera reports a width over 100.
        if (mCurrentCamera != null && mCurrentCamera.isPlaying && mCurrentCamera.width > 100)
        {
            // The crop is the largest centered square, e.g. 1280x720 gives minSide 720 and offset
            // (280, 0).
            int minSide = mCurrentCamera.width;
            minSide = mCurrentCamera.height <= minSide ? mCurrentCamera.height : minSide;
            Vector2 offset = new Vector2((mCurrentCamera.width - minSide) / 2, (mCurrentCamera.height - minSide) / 2);
            if (mCurrentTexture == null || (mCurrentTexture != null && mCurrentTexture.width != minSide))
            {
                if (mCurrentTexture != null)
                {
                    Destroy(mCurrentTexture);
                }
                mCurrentTexture = new Texture2D(minSide, minSide, TextureFormat.RGBA32, false);
            }
            mCurrentTexture.SetPixels(mCurrentCamera.GetPixels((int)offset.x, (int)offset.y, minSide, minSide));
            mCurrentTexture.Apply();
            mImage.texture = Singleton<PixelTool>.Instance.MakePixel(
                Singleton<PixelTool>.Instance.MakeMosaic(mCurrentTexture, mPixelSize, false), false);
        }
    }

    public void OnValueChanged(float value)
    {
        // Maps the slider 0..1 to a pixel size of 30..60, e.g. 1.0 gives 60.
        mPixelSize = 30 + (int)(30 * value);
        // Only a frozen still needs an explicit redraw here; a live feed picks up the new size on
        // the next Update.
        if (mCurrentCamera == null && mCurrentTexture != null)
        {
            mImage.texture = Singleton<PixelTool>.Instance.MakePixel(
                Singleton<PixelTool>.Instance.MakeMosaic(mCurrentTexture, mPixelSize, false), false);
        }
    }

    private void SetBtnState(int state)
    {
        // 0 shows the capture controls and any other value shows the confirm controls.
        if (state == 0)
        {
            mOperate.SetActive(true);
            mConfirm.SetActive(false);
        }
        else
        {
            mOperate.SetActive(false);
            mConfirm.SetActive(true);
        }
    }

    public void Delete()
    {
        // The preview must be visible, so nothing happens while the camera is still starting.
        if (!mImage.gameObject.activeSelf)
        {
            return;
        }
        mImage.texture = null;
        SetBtnState(0);
        StartCamera();
    }

    public void Save()
    {
        if (!mImage.gameObject.activeSelf)
        {
            return;
        }
        // Work runs inside the loading callback, so the loading screen is up while the level is
        // built.
        UIControl.gUIControl.Loading(new Callback(() =>
        {
            Texture2D rotationTexture = GetCorrectRotationTexture();
            string name = string.Empty;
            if (mIsPicked)
            {
                name = "import";
            }
            else
            {
                name = "camera";
            }
            DateTime now = DateTime.Now;
            // Name is the source prefix plus year followed by two-digit month, day, hour, minute
            // and second.
            string fileName = string.Format(name + "_image{0}{1:00}{2:00}{3:00}{4:00}{5:00}",
                now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
            // The PNG is written and the level created under the same name, which LoadLevel and
            // VoxName use below.
            SavePhoto(fileName, rotationTexture);
            Singleton<DataLevel>.Instance.CreateDataLevel(fileName, 0, false);
            Singleton<DataLevel>.Instance.AddCameraWorkLevel(fileName);
            Singleton<TexturePool>.Instance.AddTexture(fileName, rotationTexture);
            List<Color> colorPal = Singleton<TexturePool>.Instance.CollectTextureColors(rotationTexture);
            List<Color> blackWhites = Singleton<TexturePool>.Instance.CollectBlackAndWhite(colorPal);
            UIControl.gUIControl.SetCurrentLevelState(Singleton<DataLevel>.Instance.LoadLevel(fileName));
            UIControl.gUIControl.ui3DGame.VoxName = fileName;
            // The game dialog is attached as a child and the camera and loading dialogs close only
            // after PreStartGame reports back.
            UIControl.gUIControl.PreStartGame(new Callback(() =>
            {
                SetSonDialog(UIControl.gUIControl.ui3DGame);
                Close(true);
                UIControl.gUIControl.uiLoading.Close(true);
            }));
        }));
    }

    public void ImprotPhoto()
    {
        Singleton<AdSdk>.Instance.UmengOnEvent("import_click");
        // On Android the storage permission must be granted first; a rejection only logs an event
        // and leaves the camera running.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidPermission permission = AndroidPermission.WRITE_EXTERNAL_STORAGE;
            if (UniAndroidPermission.IsPermitted((permission)))
            {
                PickImage();
            }
            else
            {
                UniAndroidPermission.RequestPermission(permission, new Action(() =>
                {
                    Singleton<AdSdk>.Instance.UmengOnEvent("permission_accept", "WRITE_EXTERNAL_STORAGE");
                    PickImage();
                }), new Action(() =>
                {
                    Singleton<AdSdk>.Instance.UmengOnEvent("permission_reject", "WRITE_EXTERNAL_STORAGE");
                }));
            }
        }
        else
        {
            // PickImage itself acts only on Android.
            PickImage();
        }
    }

    public void TakePhoto()
    {
        // Stopping the camera keeps the last frame Update cropped into mCurrentTexture as the
        // photo; mIsPicked false makes the saved copy get camera orientation correction.
        if (mCurrentCamera != null)
        {
            mCurrentCamera.Stop();
            mCurrentCamera = null;
            mIsPicked = false;
            SetBtnState(1);
        }
    }

    public void ChangeCamera()
    {
        // Switching works only while a camera is playing, toggling index 0 and 1.
        if (mCurrentCamera == null || mCurrentCamera.isPlaying == false)
        {
            return;
        }
        if (mCameraIndex == 0)
        {
            SetCameraIndex(1);
            StartCamera();
        }
        else if (mCameraIndex == 1)
        {
            SetCameraIndex(0);
            StartCamera();
        }
    }

    private void SetCameraIndex(int index)
    {
        mCameraIndex = index;
    }

    private void StartCamera()
    {
        // The preview stays hidden until DoStartCamera shows it.
        mImage.gameObject.SetActive(false);
        mImage.texture = null;
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidPermission permission = AndroidPermission.CAMERA;
            if (!UniAndroidPermission.IsPermitted((permission)))
            {
                // On grant the device textures are rebuilt and the start retried; on rejection or
                // the third outcome the dialog is closed through DoClose.
                UniAndroidPermission.RequestPermission(permission, new Action(() =>
                {
                    Singleton<AdSdk>.Instance.UmengOnEvent("permission_accept", "CAMERA");
                    InitCamera();
                    StartCamera();
                }), new Action(() =>
                {
                    Singleton<AdSdk>.Instance.UmengOnEvent("permission_reject", "CAMERA");
                    DoClose();
                }), new Action(() =>
                {
                    DoClose();
                }));
            }
            else
            {
                StartCoroutine(DoStartCamera());
            }
        }
        else
        {
            StartCoroutine(DoStartCamera());
        }
    }

    private void InitCamera()
    {
        WebCamDevice[] devices = WebCamTexture.devices;
        // Each device fills the front or back slot by its facing, and the loop ends once both
        // slots are filled.
        for (int i = 0; i < devices.Length && (mFrontCamera == null || mBackCamera == null); i++)
        {
            if (devices[i].isFrontFacing)
            {
                mFrontCamera = new WebCamTexture(devices[i].name);
            }
            else
            {
                mBackCamera = new WebCamTexture(devices[i].name);
            }
        }
    }

    private IEnumerator DoStartCamera()
    {
        // The coroutine waits for the webcam authorization prompt before touching any camera.
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);

        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            // The previous camera is stopped so two devices don't play at once when switching.
            if (mCurrentCamera != null)
            {
                mCurrentCamera.Stop();
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                if (mCameraIndex == 0)
                {
                    mCurrentCamera = mFrontCamera;
                    // On Android the RawImage is rotated, and for the front camera mirrored, to
                    // display the sensor image upright; GetCorrectRotationTexture applies the
                    // matching change to the saved pixels.
                    mImage.transform.localEulerAngles = new Vector3(0, 180, 90);
                }
                else if (mCameraIndex == 1)
                {
                    mCurrentCamera = mBackCamera;
                    mImage.transform.localEulerAngles = new Vector3(0, 0, -90);
                }
            }
            else
            {
                if (mCameraIndex == 0)
                {
                    mCurrentCamera = mFrontCamera;
                }
                else if (mCameraIndex == 1)
                {
                    mCurrentCamera = mBackCamera;
                }
                // Elsewhere the preview is only mirrored around the Y axis.
                mImage.transform.localEulerAngles = new Vector3(0, 180, 0);
            }
            // A missing device for the chosen facing leaves the preview hidden.
            if (mCurrentCamera != null)
            {
                mCurrentCamera.Play();
                // The preview is revealed one second after Play.
                yield return new WaitForSeconds(1f);
                mImage.gameObject.SetActive(true);
            }
        }
    }

    private void PickImage()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            mImage.texture = null;
            mImage.gameObject.SetActive(false);
            if (mCurrentCamera != null)
            {
                mCurrentCamera.Stop();
                mCurrentCamera = null;
            }
            NativeGallery.Permission permission = NativeGallery.GetImageFromGallery(path =>
            {
                Debug.Log("Image path: " + path);
                if (path != null)
                {
                    mIsPicked = true;
                    SetBtnState(1);
                    // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded
                    // image.
                    Texture2D originTexture = new Texture2D(2, 2);
                    originTexture.LoadImage(File.ReadAllBytes(path));
                    int minSide = originTexture.width;
                    minSide = originTexture.height <= minSide ? originTexture.height : minSide;
                    Vector2 offset = new Vector2((originTexture.width - minSide) / 2, (originTexture.height - minSide) / 2);
                    if (mCurrentTexture == null || (mCurrentTexture != null && mCurrentTexture.width != minSide))
                    {
                        if (mCurrentTexture != null)
                        {
                            Destroy(mCurrentTexture);
                        }
                        mCurrentTexture = new Texture2D(minSide, minSide, TextureFormat.RGBA32, false);
                    }
                    mCurrentTexture.SetPixels(originTexture.GetPixels((int)offset.x, (int)offset.y, minSide, minSide));
                    Destroy(originTexture);
                    mCurrentTexture.Apply();
                    // Gallery images need no mirror or rotation, so the preview transform is
                    // reset.
                    mImage.transform.localEulerAngles = Vector3.zero;
                    mImage.texture = Singleton<PixelTool>.Instance.MakePixel(
                        Singleton<PixelTool>.Instance.MakeMosaic(mCurrentTexture, mPixelSize, false), false);
                    mImage.gameObject.SetActive(true);
                }
                else
                {
                    StartCamera();
                }
            }, "Select a PNG image", "image/png");
            Debug.Log("Permission result: " + permission);
        }
    }

    private Texture2D GetCorrectRotationTexture()
    {
        // Camera captures are flipped and rotated to match the preview transform set in
        // DoStartCamera; picked images pass through unchanged before the final mosaic.
        Texture2D tex = mCurrentTexture;
        if (mIsPicked == false)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (mCameraIndex == 0)
                {
                    // Android front camera: rotate 90 degrees, then mirror, mirroring the
                    // preview's (0, 180, 90) angles.
                    tex = horizontalFlipPic(RotateTexture(tex, 90));
                }
                else if (mCameraIndex == 1)
                {
                    tex = RotateTexture(tex, -90);
                }
            }
            else
            {
                tex = horizontalFlipPic(tex);
            }
        }
        return Singleton<PixelTool>.Instance.MakeMosaic(tex, mPixelSize, true);
    }

    private Texture2D horizontalFlipPic(Texture2D texture2d)
    {
        // Builds a mirrored copy column by column, e.g. with width 4 destination column 0 takes
        // source column 3.
        int width = texture2d.width;
        int height = texture2d.height;
        Texture2D t2d = new Texture2D(width, height);
        for (int x = 0; x < width; x++)
        {
            t2d.SetPixels(x, 0, 1, height, texture2d.GetPixels(width - x - 1, 0, 1, height));
        }
        t2d.Apply();
        return t2d;
    }

    private Texture2D verticalFlipPic(Texture2D texture2d)
    {
        // Builds an upside-down copy row by row, destination row y taking source row height - y -
        // 1.
        int width = texture2d.width;
        int height = texture2d.height;
        Texture2D t2d = new Texture2D(width, height);
        for (int y = 0; y < height; y++)
        {
            t2d.SetPixels(0, y, width, 1, texture2d.GetPixels(0, height - y - 1, width, 1));
        }
        t2d.Apply();
        return t2d;
    }

    private Texture2D RotateTexture(Texture2D texture, float eulerAngles)
    {
        int x, y, i, j;
        // Converts degrees to radians.
        float phi = eulerAngles / (180 / Mathf.PI);
        float sn = Mathf.Sin(phi);
        float cs = Mathf.Cos(phi);
        Color32[] arrPix = texture.GetPixels32();
        Color32[] arrPix2 = new Color32[arrPix.Length];
        int W = texture.width;
        int H = texture.height;
        int x0 = W / 2;
        int y0 = H / 2;

        // For each destination pixel the inverse rotation about the center (x0, y0) finds the
        // source pixel; the int cast truncates toward zero.
        for (j = 0; j < H; ++j)
        {
            for (i = 0; i < W; ++i)
            {
                // Pixels whose source falls outside the texture stay transparent black; output
                // keeps the input's width and height.
                arrPix2[j * W + i] = new Color32(0, 0, 0, 0);

                x = (int)(cs * (i - x0) + sn * (j - y0) + x0);
                y = (int)(-sn * (i - x0) + cs * (j - y0) + y0);

                if ((x > -1) && (x < W) && (y > -1) && (y < H))
                    arrPix2[j * W + i] = arrPix[y * W + x];
            }
        }

        Texture2D newText = new Texture2D(W, H);

        newText.SetPixels32(arrPix2);
        newText.Apply();

        return newText;
    }

    private void SavePhoto(string fileName, Texture2D texture2d)
    {
        // Writes <persistentDataPath>/<fileName>.png, then logs analytics tagged with the current
        // pixel size.
        string path = Application.persistentDataPath;
        string filePath = path + "/" + fileName + ".png";
        SolviVex.Utils.CreateFile(filePath, texture2d.EncodeToPNG());
        string size = mPixelSize.ToString();
        if (mIsPicked)
        {
            Singleton<AdSdk>.Instance.UmengOnEvent("import_save", size);
        }
        else
        {
            // Index 0 logs as the front-camera selfie event, any other index as the other camera
            // event.
            if (mCameraIndex == 0)
            {
                Singleton<AdSdk>.Instance.UmengOnEvent("selfie_self", size);
            }
            else
            {
                Singleton<AdSdk>.Instance.UmengOnEvent("selfie_landscape", size);
            }
            Singleton<AdSdk>.Instance.UmengOnEvent("selfie_save", size);
        }
        
    }
}
