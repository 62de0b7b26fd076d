// Stand-in for yasirkula's NativeGallery and for GallerySaver: the device gallery is a folder (Stubs.Devices.GalleryPath).
using System;
using System.IO;
using System.Linq;
using Stubs;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public delegate void MediaPickCallback(string path);

    /// <summary>
    /// Opens no picker: calls back before returning, with the gallery folder's newest matching
    /// image or null, and always reports Granted; the real one waits for the user.
    /// </summary>
    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        string path = NewestImage(mime);
        Debug.Log("NativeGallery: GetImageFromGallery \"" + title + "\" " + mime + " -> " + (path ?? "nothing"));
        if (callback != null) callback(path);
        return Permission.Granted;
    }

    static string NewestImage(string mime)
    {
        string[] exts;
        switch ((mime ?? "image/*").ToLowerInvariant())
        {
            case "image/png": exts = new[] { ".png" }; break;
            case "image/jpeg": case "image/jpg": exts = new[] { ".jpg", ".jpeg" }; break;
            default: exts = new[] { ".png", ".jpg", ".jpeg" }; break;
        }
        var dir = new DirectoryInfo(Devices.GalleryPath);
        FileInfo newest = dir.GetFiles()
            .Where(f => exts.Contains(f.Extension.ToLowerInvariant()))
            .OrderByDescending(f => f.LastWriteTimeUtc).ThenByDescending(f => f.Name, StringComparer.Ordinal)
            .FirstOrDefault();
        return newest == null ? null : newest.FullName;
    }
}

public static class GallerySaver
{
    public static void SavePictureToGallery(byte[] bytes, string fileName)
    {
        string name = Path.HasExtension(fileName) ? fileName : fileName + ".png";
        string path = Path.Combine(Devices.GalleryPath, name);
        File.WriteAllBytes(path, bytes);
        Debug.Log("GallerySaver: saved " + path);
    }
}
