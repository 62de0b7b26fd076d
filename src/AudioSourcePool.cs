/*
 * Plays named clips from Resources through a rotating set of AudioSources. Clips are loaded once
 * and cached by name. Sources are added on demand up to maxSources and then reused in turn.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioSourcePool : Singleton<AudioSourcePool>
{
    public string defaultPath = "";
    public int maxSources = 4;

    List<AudioSource> sources = new List<AudioSource>();
    Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
    int next;

    public void PlaySound(string name)
    {
        // Nothing plays for an empty name or when DataSetting has game sound off.
        if (string.IsNullOrEmpty(name) || !Singleton<DataSetting>.Instance.GetGameSound())
        {
            return;
        }
        AudioClip clip;
        if (!clips.TryGetValue(name, out clip))
        {
            int dot = name.LastIndexOf('.');
            clip = Resources.Load<AudioClip>(defaultPath + (dot > 0 ? name.Substring(0, dot) : name));
            // A failed load caches null, so that name is not loaded again.
            clips[name] = clip;
        }
        if (clip == null)
        {
            return;
        }
        if (sources.Count < maxSources)
        {
            sources.Add(gameObject.AddComponent<AudioSource>());
        }
        sources[next % sources.Count].PlayOneShot(clip);
        next++;
    }
}
