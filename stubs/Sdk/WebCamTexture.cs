// Stand-in for UnityEngine.WebCamTexture and WebCamDevice: a front and a back camera that both show the image file Stubs.Devices.CameraImagePath.
using System;
using System.IO;
using Stubs;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public class WebCamTexture : Texture
    {
        static readonly WebCamDevice[] all =
        {
            new WebCamDevice { name = "Front Camera", isFrontFacing = true },
            new WebCamDevice { name = "Back Camera", isFrontFacing = false }
        };

        Texture2D frame;
        int playFrame = -1;

        public static WebCamDevice[] devices { get { return (WebCamDevice[])all.Clone(); } }

        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }
        public int videoRotationAngle { get { return 0; } }
        public bool videoVerticallyMirrored { get { return false; } }
        public bool didUpdateThisFrame { get { return isPlaying && Time.frameCount > playFrame; } }

        public WebCamTexture() : this(all[0].name) { }

        public WebCamTexture(string deviceName)
        {
            this.deviceName = deviceName;
            name = deviceName;
            mWidth = 16;
            mHeight = 16;
        }

        public override int width { get { return isPlaying && frame != null ? frame.width : mWidth; } set { mWidth = value; } }
        public override int height { get { return isPlaying && frame != null ? frame.height : mHeight; } set { mHeight = value; } }

        public void Play()
        {
            if (frame == null) frame = LoadFrame();
            isPlaying = true;
            playFrame = Time.frameCount;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public Color[] GetPixels()
        {
            return Frame().GetPixels();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            return Frame().GetPixels(x, y, blockWidth, blockHeight);
        }

        public Color32[] GetPixels32()
        {
            return Frame().GetPixels32();
        }

        Texture2D Frame()
        {
            if (frame == null) frame = LoadFrame();
            return frame;
        }

        static Texture2D LoadFrame()
        {
            string path = Devices.CameraImagePath;
            var t = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            if (File.Exists(path) && t.LoadImage(File.ReadAllBytes(path))) return t;
            Debug.LogWarning("WebCamTexture: no camera image at " + path + ", showing gray");
            t = new Texture2D(160, 160, TextureFormat.RGBA32, false);
            var px = new Color32[160 * 160];
            for (int i = 0; i < px.Length; i++) px[i] = new Color32(128, 128, 128, 255);
            t.SetPixels32(px);
            t.Apply();
            return t;
        }
    }
}
