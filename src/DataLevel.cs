/*
 * Saves and loads level records through GameSaveData, along with two name lists of saved works.
 * Level saves go through a static queue that a coroutine drains at one save per frame. A newer
 * save for the same key replaces a pending one. Loads read storage directly and do not see queued
 * saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pending save pairing a storage key with its record; Init returns this so creation and setup
/// chain together.
/// </summary>
class SaveTask
{
    public string taskKey;
    public DataLevelSave taskValue;

    public SaveTask Init(string key, DataLevelSave value)
    {
        this.taskKey = key;
        this.taskValue = value;
        return this;
    }
}
public class DataLevel : Singleton<DataLevel> {

    /// <summary>
    /// Static, so the queue and its running flag are shared across instances.
    /// </summary>
    static List<SaveTask> saveTasks = new List<SaveTask>();
    static bool taskRunning = false;

    public void AddSaveTask(string key, DataLevelSave value)
    {
        SaveTask newTask = new SaveTask().Init(key, value);
        // A pending task with the same key is dropped and the new one goes to the back, so only
        // the latest value for a key is written.
        for(int i=0;i<saveTasks.Count;i++)
        {
            if (saveTasks[i].taskKey == key) {
                saveTasks.RemoveAt(i);
                break;
            }
        }
        saveTasks.Add(newTask);

        // Starts draining only when no drain is running; RunTask clears the flag once the queue is
        // empty.
        if(!taskRunning)
        {
            taskRunning = true;
            StartCoroutine(RunTask());
        }
        
    }

    public IEnumerator RunTask()
    {
        if(saveTasks.Count> 0)
        {
            SaveTask t = saveTasks[0];
            // The queued object is saved as it is at this moment, so edits made to it after
            // queuing are included.
            GameSaveData.Instance.DefaultSave<DataLevelSave>(t.taskKey, t.taskValue);
            saveTasks.RemoveAt(0);
            // Waits a frame, then continues in a fresh coroutine, which spreads the writes one per
            // frame.
            yield return null;
            StartCoroutine(RunTask());
        }
        else
        {
            taskRunning = false;
        }
    }

    public DataLevelSave LoadLevel(string key) {
       return GameSaveData.Instance.Load<DataLevelSave>(key);
    }

    ///关卡保存
    public void SaveLevel(string key, DataLevelSave value) {
        AddSaveTask(key, value);
    }

    //读取所有的我的作品信息
    public List<string> LoadMyWorkLevels() {
        List<string> works = GameSaveData.Instance.Load<List<string>>("dataMyWorksName");
        if (works == null) {
            works = new List<string>();
        }
        return works;
    }

    //添加到我的作品里面
    public void AddMyWorkLevel(string name) {
        // Load, add if absent, save: names stay unique and keep insertion order.
        List<string> works = GameSaveData.Instance.Load<List<string>>("dataMyWorksName");
        if (works == null) {
            works = new List<string>();
        }

        if (!works.Contains(name)) {
            works.Add(name);
        }

        GameSaveData.Instance.Save<List<string>>("dataMyWorksName", works);
    }

    //读取所有的我的作品信息
    public List<string> LoadCameraWorkLevels() {
        List<string> works = GameSaveData.Instance.Load<List<string>>("dataCameraWorksName");
        if (works == null) {
            works = new List<string>();
        }
        return works;
    }

     
    //添加到我的作品里面
    public void AddCameraWorkLevel(string name) {
        List<string> works = GameSaveData.Instance.Load<List<string>>("dataCameraWorksName");
        if (works == null) {
            works = new List<string>();
        }

        if (!works.Contains(name)) {
            works.Add(name);
        }

        GameSaveData.Instance.Save<List<string>>("dataCameraWorksName", works);
    }
     

    /// <summary>
    /// 清空作品数据
    /// </summary>
    public void CleanWorksData() {
        // Stores null; when Load then yields null, the loaders above return an empty list.
        GameSaveData.Instance.Save<List<string>>("dataMyWorksName", null);
        GameSaveData.Instance.Save<List<string>>("dataCameraWorksName", null);
    }

    /// <summary>
    /// 创建新的关卡
    /// </summary>
    /// <returns>The data level.</returns>
    /// <param name="fileName">File name.</param>
    /// <param name="levelType">Level type.</param>
    public DataLevelSave CreateDataLevel(string fileName, int levelType, bool force=false) {
        // Because LoadLevel ignores the queue, two calls made before the first save is written
        // both create a new record, and the queue keeps only the later one.
        DataLevelSave dataLevel = LoadLevel(fileName); //防止重复创建
        if (dataLevel == null || force) {
            dataLevel = new DataLevelSave(fileName, (Define.LevelType)levelType);
            SaveLevel(fileName, dataLevel);
        }
        return dataLevel;
    }

	 
	/// <summary>
	/// For each pixel: -1 where alpha is exactly 0, otherwise the index of the first collected
	/// colour that == judges equal. A pixel with no match adds nothing, so the result can be
	/// shorter than the pixel array.
	/// </summary>
	private List<int> GetPixelTargetColorIds(Texture2D texture){
		List<int> ids = new List<int> ();
		Color[] targetColors = texture.GetPixels ();
		List<Color> allColors = Singleton<TexturePool>.Instance.CollectTextureColors (texture);
		for (int i = 0; i < targetColors.Length; i++) {
			//找到透明的区域，用-1表示
			if (targetColors [i].a == 0) {
				ids.Add (-1);
				continue;
			}

			//寻找里面对应的颜色ID索引
			for (int j = 0; j < allColors.Count; j++) {
				if (targetColors [i] == allColors [j]) {
					ids.Add(j);
					break;
				}
			}
		}
		return ids;
	}
	/// <summary>
	/// Returns a list of -1 values as long as targetIds; only its count is used.
	/// </summary>
	private List<int> GetPixelDefalutColorIds(List<int> targetIds){
		List<int> ids = new List<int> ();
		for (int i = 0; i < targetIds.Count; i++) {
			ids.Add (-1);
		}
		return ids;
	}
}
