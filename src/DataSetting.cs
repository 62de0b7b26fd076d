/*
 * Holds three on/off settings in one object persisted as JSON through GameSaveData under a fixed
 * key. Awake loads it, or writes defaults on first run, and every setter saves at once.
 */
using UnityEngine;

public class DataSetting : Singleton<DataSetting>
{
    public class DataSettingSave{
        public bool sound;
        public bool highlight;
        public bool magnifier;

        public DataSettingSave(){
            sound = true;
            highlight = true;
            magnifier = false;
        }
    }

    const string SaveName = "DataSettingSave";


    /// <summary>
    /// Null until Awake runs, so the getters and setters depend on Awake having run first.
    /// </summary>
    DataSettingSave save;

    void Awake(){
        InitData();
    }

    void InitData (){
        save = Singleton<GameSaveData>.Instance.Load<DataSettingSave>(SaveName);
        // With no stored value, sound and highlight are on and magnifier is off. These defaults
        // are saved at once so the key exists on the next run.
        if (save == null){
            save = new DataSettingSave();
            Save();
        }
    }

    void Save (){
        Singleton<GameSaveData>.Instance.Save<DataSettingSave>(SaveName,save);
    }

    public bool GetGameSound(){
        return save.sound;
    }
    public bool GetHighlight(){
        return save.highlight;
    }
    public bool GetMagnifier(){
        return save.magnifier;
    }

    public void SetGameSound(bool sound){
        save.sound = sound;
        Save();
    }

    public void SetHighlight(bool highlight){
        save.highlight = highlight;
        Save();
    }

    public void SetMagnifier(bool magnifier){
        save.magnifier = magnifier;
        Save();
    }
}
