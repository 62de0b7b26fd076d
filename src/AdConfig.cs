/*
 * Loads ad settings from a remote config provider and turns its "key=value;key=value" strings into
 * lists of pairs. Init resets every switch to its default and creates and initialises the
 * UnityRemoteConfig provider. It then fills the provider list, the show switches and the frequency
 * values. GetValue and every Get*Opts method read through that provider, so Init must run before
 * them. AdBase calls GetBannerOpts, GetInterstitialOpts, GetVideoOpts and GetAdConfiguration to
 * read a provider's priorities and unit ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolviVex;

public class AdConfig
{
    private RemoteConfigProvider remoteConfig;

    /// <summary>
    /// Names of providers switched on with the value "1" in the ad_provider entry.
    /// </summary>
    public List<string> providers = new List<string>();

    public bool showBanner { get; private set; }
    public bool showInterstitial { get; private set; }
    public bool showRewardedVideo { get; private set; }
    public int showInterval { get; private set; }
    public int showVideoTimes { get; private set; }
    public int menuVideoInterval { get; private set; }
    public int delay { get; private set; }
    /// <summary>
    /// True only when the ad_provider entry was non-empty, even if no provider in it was switched
    /// on.
    /// </summary>
    public bool isInit { get; private set; }

    /// <summary>
    /// Everything starts off or at zero, so a missing or empty remote entry leaves ads disabled.
    /// </summary>
    private void SetDefaultValue()
    {
        showBanner = false;
        showInterstitial = false;
        showRewardedVideo = false;
        showInterval = 0;
        showVideoTimes = 0;
        menuVideoInterval = 0;
        delay = 0;
        isInit = false;
    }

    public void Init()
    {
        SetDefaultValue();
        remoteConfig = new UnityRemoteConfig();
        remoteConfig.Init();
        
        ParseProvider();
        ParseAdOpts();
    }

    public string GetValue(string key)
    {
        // remoteConfig is created in Init; calling this before Init throws a
        // NullReferenceException.
        return remoteConfig.GetValue(key);
    }

    /// <summary>
    /// The generic form of the Get*Opts methods below: reads the named entry and parses it with
    /// ParserParams.
    /// </summary>
    public List<KeyValuePair<string, string>> GetOpts(string key)
    {
        string opts = GetValue(key);
        return ParserParams(opts);
    }

    protected void ParseProvider()
    {
        string provider = GetValue("ad_provider");
        if(!string.IsNullOrEmpty(provider))
        {
            List<KeyValuePair<string, string>> config = ParserParams(provider);
            foreach (KeyValuePair<string, string> pair in config)
            {
                // Only the exact string "1" enables a provider; for example, "admob=1;fb=0" adds
                // only admob.
                if (pair.Value == "1")
                {
                    providers.Add(pair.Key);
                }
            }
            isInit = true;
        }
    }

    protected void ParseAdOpts()
    {
        string adOpts = GetValue("ad_opts");
        if(!string.IsNullOrEmpty(adOpts))
        {
            List<KeyValuePair<string, string>> config = ParserParams(adOpts);
            foreach (KeyValuePair<string, string> pair in config)
            {
                if (pair.Key == "banner_on")
                {
                    // Any value other than "1" turns the format off, and keys not listed here are
                    // ignored.
                    showBanner = pair.Value == "1";
                }
                else if (pair.Key == "full_on")
                {
                    showInterstitial = pair.Value == "1";
                }
                else if (pair.Key == "rewardedvideo_on")
                {
                    showRewardedVideo = pair.Value == "1";
                }
            }
        }

        string adExtraOpts = GetValue("full_opts_extra");
        if(!string.IsNullOrEmpty(adExtraOpts))
        {
            List<KeyValuePair<string, string>> config = ParserParams(adExtraOpts);
            foreach (KeyValuePair<string, string> pair in config)
            {
                // Each value is parsed with its own fallback passed to Utils.ParserInt (3, 100, 10
                // and 0). When a key is absent the value stays at 0 from SetDefaultValue.
                if (pair.Key == "times")
                {
                    showInterval = Utils.ParserInt(pair.Value, 3);
                }
                else if (pair.Key == "video_cap")
                {
                    showVideoTimes = Utils.ParserInt(pair.Value, 100);
                }
                else if (pair.Key == "video_menu")
                {
                    menuVideoInterval = Utils.ParserInt(pair.Value, 10);
                }
                else if (pair.Key == "delay")
                {
                    delay = Utils.ParserInt(pair.Value, 0);
                }
            }
        }
    }

    public List<KeyValuePair<string, string>> GetBannerOpts()
    {
        string opts = GetValue("banner_opts");
        return ParserParams(opts);
    }

    public List<KeyValuePair<string, string>> GetInterstitialOpts()
    {
        string opts = GetValue("full_opts");
        return ParserParams(opts);
    }

    public List<KeyValuePair<string, string>> GetVideoOpts()
    {
        string opts = GetValue("video_opts");
        return ParserParams(opts);
    }

    /// <summary>
    /// Reads the entry named by the argument itself; for example, AdBase passes "admob_ids".
    /// </summary>
    public List<KeyValuePair<string, string>> GetAdConfiguration(string provider)
    {
        string configuration = GetValue(provider);
        return ParserParams(configuration);
    }

    public List<KeyValuePair<string, string>> GetAdBuildOpts()
    {
        string configuration = GetValue("ad_build");
        return ParserParams(configuration);
    }

    public List<KeyValuePair<string, string>> GetOwnOpts()
    {
        string configuration = GetValue("own_opts");
        return ParserParams(configuration);
    }

    public List<KeyValuePair<string, string>> GetFBShareOpts()
    {
        string configuration = GetValue("fb_share");
        return ParserParams(configuration);
    }

    public List<KeyValuePair<string, string>> GetNotification()
    {
        string configuration = GetValue("notification");
        return ParserParams(configuration);
    }

    public List<KeyValuePair<string, string>> GetAppOpts()
    {
        string configuration = GetValue("app_opts");
        return ParserParams(configuration);
    }

    public List<KeyValuePair<string, string>> GetIpFilterOpts()
    {
        string configuration = GetValue("ip_filter");
        return ParserParams(configuration);
    }

    public List<KeyValuePair<string, string>> GetPlacementOpts()
    {
        string configuration = GetValue("own_n_opts");
        return ParserParams(configuration);
    }

    /// <summary>
    /// Splits on ';' and then on '='. Only pieces with exactly one '=' become pairs, kept in input
    /// order with duplicates. For "a=1;b;c=2=3;d=" the result is (a,1) and (d, empty string). Null
    /// or empty input gives an empty list, never null.
    /// </summary>
    public List<KeyValuePair<string, string>> ParserParams(string paramStr)
    {
        List<KeyValuePair<string, string>> paramList = new List<KeyValuePair<string, string>>();
        if (!string.IsNullOrEmpty(paramStr))
        {
            string[] pairs = paramStr.Split(';');

            foreach (string str in pairs)
            {
                string[] kv = str.Split('=');
                if (kv.Length == 2)
                {
                    string key = !string.IsNullOrEmpty(kv[0]) ? kv[0] : string.Empty;
                    string val = !string.IsNullOrEmpty(kv[1]) ? kv[1] : string.Empty;

                    Debug.Log("ParserParams key " + key + ", val = " + val);

                    KeyValuePair<string, string> pair = new KeyValuePair<string, string>(key, val);
                    paramList.Add(pair);
                }
            }
        }
        return paramList;
    }
}
