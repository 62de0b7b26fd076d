/*
 * Stores any value in Unity PlayerPrefs as a Newtonsoft JSON string under a key, and reads it back
 * by deserializing.
 */
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// playerPrefs数据存取封装
/// </summary>
public class GameSaveData : Singleton<GameSaveData>
{

    public GameSaveData() { }

    /// <summary>
    /// 储存方法
    /// </summary>
    public void Save<T>(string name, T data)
    {
        string str = JsonConvert.SerializeObject(data);
        PlayerPrefs.SetString(name, str);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Same as Save but without PlayerPrefs.Save, so the write is not flushed to storage until
    /// prefs are next saved.
    /// </summary>
    public void DefaultSave<T>(string name, T data)
    {
        string str = JsonConvert.SerializeObject(data);
        PlayerPrefs.SetString(name, str);
    }

    /// <summary>
    /// 读取
    /// </summary>
    public T Load<T>(string name)
    {
        string str = PlayerPrefs.GetString(name);
        // A missing key reads as an empty string and returns default(T): null for classes such as
        // the save objects, 0 for numbers.
        if (string.IsNullOrEmpty(str)) { return default(T); }
        return JsonConvert.DeserializeObject<T>(str);
    }

    public string GetData(string name)
    {
        return PlayerPrefs.GetString(name);
    }

    /// <summary>
    /// 是否存在
    /// </summary>
    public bool Exist(string name)
    {
        // HasKey is true even for a key holding an empty string, for which Load still returns
        // default.
        return PlayerPrefs.HasKey(name);
    }

}
