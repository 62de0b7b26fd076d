/*
 * Runs HTTP downloads one at a time and hands back each result either as text or as the path of a
 * file saved under persistentDataPath. Tasks are keyed by the MD5 of the URL, so a repeated URL
 * joins the pending entry's callback list instead of being fetched twice. DownloadAsset starts the
 * head of taskList. OnDownlaodCompleted either delivers the result and removes the task or spends
 * one retry. It then clears isRunning and restarts the coroutine for the next or the same task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;

public class AssetDownloader : Singleton<AssetDownloader>
{

  /// <summary>
  /// One queued request; retry counts the extra attempts left after a failure, and delay is waited
  /// before every attempt.
  /// </summary>
  class DownloadTask {
    public string url;
    public bool isContent;
    public Callback<string> callback;
    public float delay;
    public int retry;
    public string hashKey;
  }

  bool isRunning;
  List<DownloadTask> taskList = new List<DownloadTask>();
  /// <summary>
  /// Maps a URL hash to all callbacks waiting on it; entries are added with the task and removed
  /// with it in RemoveCurrentTask.
  /// </summary>
  Dictionary<string, List<Callback<string>>> taskDict = new Dictionary<string, List<Callback<string>>>();
  DownloadTask currentTask = null;

  bool IsTaskExisted(string hashKey) {
    bool ret = taskDict.ContainsKey(hashKey);
    if (!ret && currentTask != null) {
      ret = currentTask.hashKey == hashKey;
    }
    return ret;
  }

  void Download(bool isContent, string url, float delay, int retry, Callback<string> callback) {
    var hashKey = SolviVex.Utils.Md5Sum(url);
    if (!IsTaskExisted(hashKey)) {
      DownloadTask task = new DownloadTask();
      task.url = url;
      task.isContent = isContent;
      task.callback = callback;
      task.delay = delay;
      task.retry = retry;
      task.hashKey = hashKey;
      
      taskList.Add(task);
      List<Callback<string>> dictList = new List<Callback<string>>();
      dictList.Add(callback);
      taskDict.Add(hashKey, dictList);
      
      if (!isRunning) {
        StartCoroutine(DownloadAsset());
      }
    } else {
      // For a duplicate URL the callback joins the existing task, and the new delay, retry and
      // isContent are ignored, so a file request for a URL already queued as content receives
      // text.
      taskDict[hashKey].Add(callback);
      Debug.Log("AssetDownloader Task already existed, url: " + url);
    }
  }

  public void DownloadContent(string url, float delay, int retry, Callback<string> callback) {
    Download(true, url, delay, retry, callback);
  }
  
  public void DownloadFile(string url, float delay, int retry, Callback<string> callback) {
    Download(false, url, delay, retry, callback);
  }
  
  protected IEnumerator DownloadAsset()
  {
    // The guard makes a second concurrent start a no-op, and an empty queue ends the chain of
    // restarts.
    if (!isRunning && taskList.Count > 0) {
      isRunning = true;
      currentTask = taskList[0];
      var url = currentTask.url;
      var request = new HTTPRequest(new Uri(url), OnDownlaodCompleted);
      // A zero delay still yields one frame before sending.
      if (currentTask.delay > 0) {
        yield return new WaitForSeconds(currentTask.delay);
      } else {
        yield return null;
      }
      request.Send();
    }
  }

  protected void OnDownlaodCompleted(HTTPRequest req, HTTPResponse resp)
  {
    switch (req.State)
    {
      // The request finished without any problem.
      case HTTPRequestStates.Finished:
        if (resp.IsSuccess)
        {
          if (currentTask.isContent) {
            List<Callback<string>> callbackList = taskDict[currentTask.hashKey];
            foreach (var c in callbackList) {
              c(resp.DataAsText);
            }
          } else {
            // The file is named by the MD5 of the URL text, the same scheme IsAssetCached and
            // GetCachedAssetFilePath use.
            var hashFile = SolviVex.Utils.Md5Sum(currentTask.url);
            var localPath = Application.persistentDataPath + "/" + hashFile;
            SolviVex.Utils.CreateFile(localPath, resp.Data);

            List<Callback<string>> callbackList = taskDict[currentTask.hashKey];
            foreach (var c in callbackList) {
              c(localPath);
            }
          }
          
          RemoveCurrentTask();
        }
        else
        {
          Debug.Log(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
            resp.StatusCode,
            resp.Message,
            resp.DataAsText));
          
          // A retry leaves the task at the head of the queue, so it is sent again next; with retry
          // 3 a URL is tried at most four times and then dropped without any callback.
          if (currentTask.retry > 0) {
            currentTask.retry -= 1;
          } else {
            RemoveCurrentTask();
          }
        }
        break;

      // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
      case HTTPRequestStates.Error:
      // The request aborted, initiated by the user.
      case HTTPRequestStates.Aborted:
      // Connecting to the server is timed out.
      case HTTPRequestStates.ConnectionTimedOut:
      // The request didn't finished in the given time.
      case HTTPRequestStates.TimedOut:
        if (currentTask.retry > 0) {
          currentTask.retry -= 1;
        } else {
          RemoveCurrentTask();
        }
        break;
    }

    // Cleared before restarting so that the guard in DownloadAsset lets the next attempt start.
    isRunning = false;
    StartCoroutine(DownloadAsset());
  }
  
  void RemoveCurrentTask() {
    taskDict[currentTask.hashKey].Clear();
    taskDict.Remove(currentTask.hashKey);
    
    taskList.RemoveAt(0);
    currentTask = null;
  }

  /// <summary>
  /// Looks up the same MD5-named path that successful file downloads write to.
  /// </summary>
  public bool IsAssetCached(string url) {
    var hashFile = SolviVex.Utils.Md5Sum(url);
    var localPath = Application.persistentDataPath + "/" + hashFile;
    return SolviVex.Utils.isFileExists(localPath);
  }

  public string GetCachedAssetFilePath(string url) {
    var hashFile = SolviVex.Utils.Md5Sum(url);
    var localPath = Application.persistentDataPath + "/" + hashFile;
    if (SolviVex.Utils.isFileExists(localPath)) {
      return localPath;
    } else {
      // An empty string means the file is not cached.
      return string.Empty;
    }
  }
}
