/*
 * Saves one rendered frame per request. Setting captureStillImage makes the next OnPostRender read
 * the screen into a texture and write it as a PNG at capturedImagedName. When fileName is set, the
 * texture is also handed to TexturePool under that name. The static instance is the last capture
 * component to run Awake, and is cleared only when that one is destroyed.
 */
using System.IO;
using UnityEngine;

// On a Camera: when captureStillImage is set and the camera renders, writes the frame as a PNG.
public class CaptureStillImage : MonoBehaviour
{
    public static CaptureStillImage instance;

    public string fileName;
    public string capturedImagedName;
    public bool captureStillImage;

    Camera mCamera;
    public Camera Camera
    {
        get
        {
            if (mCamera == null)
            {
                mCamera = GetComponent<Camera>();
            }
            return mCamera;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    void OnPostRender()
    {
        if (!captureStillImage)
        {
            return;
        }
        // The flag is cleared first, so each request gives a single capture.
        captureStillImage = false;

        int width = Screen.width;
        int height = Screen.height;
        // The texture covers the full screen in RGB24 without mipmaps.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        // Callers may build the name with '\\' (ExportVoxPicture, written on Windows): either separator works.
        string path = capturedImagedName.Replace('\\', '/');
        string dir = Path.GetDirectoryName(path);
        // Missing folders on the path are created before writing.
        if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
        File.WriteAllBytes(path, tex.EncodeToPNG());
        Debug.Log("CaptureStillImage saved " + path);

        if (!string.IsNullOrEmpty(fileName))
        {
            Singleton<TexturePool>.Instance.AddTexture(fileName, tex);
        }
    }
}
