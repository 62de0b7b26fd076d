// Stand-in settings for the device stand-ins: the gallery folder (PROGRAM_GALLERY), the camera's image file (PROGRAM_CAMERA_IMAGE)
// and whether the device has the store (PROGRAM_STORE=none: it has not).
using System;
using System.IO;
using UnityEngine;

namespace Stubs
{
    public static class Devices
    {
        static string galleryPath = Environment.GetEnvironmentVariable("PROGRAM_GALLERY");
        static string cameraImagePath = Environment.GetEnvironmentVariable("PROGRAM_CAMERA_IMAGE");

        public static bool HasStore = Environment.GetEnvironmentVariable("PROGRAM_STORE") != "none";

        public static string GalleryPath
        {
            get
            {
                string p = !string.IsNullOrEmpty(galleryPath) ? galleryPath : Path.Combine(Application.persistentDataPath, "Gallery");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string CameraImagePath
        {
            get { return !string.IsNullOrEmpty(cameraImagePath) ? cameraImagePath : Path.Combine(Application.streamingAssetsPath, "camera.png"); }
        }

        public static void SetGalleryPath(string path)
        {
            galleryPath = path;
        }

        public static void SetCameraImagePath(string path)
        {
            cameraImagePath = path;
        }
    }
}
