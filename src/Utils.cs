/*
 * Standalone static helpers for hashing, files, time, parsing and image loading. The only shared
 * state is the installed-app list. IsPackageInstalled fills it on first use through GetAllPackages
 * and reuses it until GetAllPackages runs again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace SolviVex
{
    public static class Utils
    {
        static List<string> installedPackages;

        public static string Md5Sum(string str)
        {
            // A null str throws in GetBytes; the digest comes out as 32 lowercase hex characters,
            // two per byte.
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        public static void CreateFile(string path, byte[] data)
        {
            string dir = Path.GetDirectoryName(path);
            // A bare file name has an empty directory part, so no folder is made and the file
            // lands in the working directory; an existing file is overwritten.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllBytes(path, data);
        }

        public static bool isFileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Read once when the class is first used; later stamps move only by realtimeSinceStartup,
        /// so changing the device clock during play does not affect them.
        /// </summary>
        static readonly DateTime started = DateTime.UtcNow;

        // Seconds since 1970-01-01 UTC.
        public static int GetTimeStamp()
        {
            return (int)GetUnixTime();
        }

        // The clock when first read, advanced by the game's time since start, so stamps taken seconds of play apart differ.
        public static long GetUnixTime()
        {
            // Fractions of a second are truncated toward zero by the cast to long.
            return (long)(started.AddSeconds(Time.realtimeSinceStartup) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        public static int ParserInt(string value, int defaultValue)
        {
            int result;
            // Null, empty, "12.5" or a number outside the int range all give defaultValue.
            return int.TryParse(value, out result) ? result : defaultValue;
        }

        // "k=v;k=v" pairs, as AdConfig.ParserParams reads them.
        public static List<KeyValuePair<string, string>> ParseUmengParam(string paramStr)
        {
            List<KeyValuePair<string, string>> paramList = new List<KeyValuePair<string, string>>();
            if (!string.IsNullOrEmpty(paramStr))
            {
                foreach (string str in paramStr.Split(';'))
                {
                    // "a=1;b;c=2=3;" yields only (a,1): pieces without exactly one '=' are
                    // dropped, including the empty piece after a trailing ';'.
                    string[] kv = str.Split('=');
                    if (kv.Length == 2)
                    {
                        // Keys and values are not trimmed, and duplicate keys are all kept in
                        // their order.
                        paramList.Add(new KeyValuePair<string, string>(kv[0], kv[1]));
                    }
                }
            }
            return paramList;
        }

        public static IEnumerator SetTexture(RawImage image, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                yield break;
            }
            string url = path.Contains("://") ? path : "file://" + path;
            WWW www = new WWW(url);
            // Polls once per frame until the request ends.
            while (!www.isDone)
            {
                yield return null;
            }
            // On an error, or when the image has been destroyed meanwhile, the image keeps its old
            // texture.
            if (string.IsNullOrEmpty(www.error) && www.texture != null && image != null)
            {
                image.texture = www.texture;
            }
        }

        // The installed apps, asked of the device's package manager.
        public static List<string> GetAllPackages()
        {
            List<string> packages = new List<string>();
            // Off Android the list stays empty, so every package reads as not installed.
            if (Application.platform == RuntimePlatform.Android)
            {
                try
                {
                    using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                        AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
                        // The 0 passes no flags, asking only for basic package info.
                        AndroidJavaObject list = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);
                        int count = list.Call<int>("size");
                        for (int i = 0; i < count; i++)
                        {
                            packages.Add(list.Call<AndroidJavaObject>("get", i).Get<string>("packageName"));
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure partway keeps the names read so far, and they are still cached
                    // below, so IsPackageInstalled does not retry the query.
                    Debug.Log("Utils GetAllPackages failed: " + e.Message);
                }
            }
            installedPackages = packages;
            return packages;
        }

        public static bool IsPackageInstalled(string packageId)
        {
            if (installedPackages == null)
            {
                // Only the first check runs the query; apps installed afterwards are not seen
                // until GetAllPackages is called again.
                GetAllPackages();
            }
            // Matching is exact and case-sensitive; a null or empty id is always false.
            return !string.IsNullOrEmpty(packageId) && installedPackages.Contains(packageId);
        }
    }
}
