/*
 * Loads LoadingScene in the background while filling loadingImage as a progress bar. Only once the
 * bar is full does it let the scene activate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class QuickLoad : MonoBehaviour
{
    public Image loadingImage;

    // Use this for initialization
    void Start ()
    {
        Singleton<WatchDog>.Instance.CheckDog(string.Empty);
        StartCoroutine(Loading());
    }
	
	// Update is called once per frame
	void Update ()
    {

	}

    IEnumerator Loading()
    {
        AsyncOperation asy = SceneManager.LoadSceneAsync("LoadingScene");
        asy.allowSceneActivation = false;

        int toProgress = 0;
        int showProgress = 0;

        while (!asy.isDone)
        {
            // While allowSceneActivation is false, Unity holds progress at 0.9. That value is
            // therefore treated as 100 percent and the loop exits, because isDone would not become
            // true.
            if (asy.progress >= 0.9f)
            {
                toProgress = 100;
                break;
            }

            else
            {
                toProgress = (int)(asy.progress * 100);
            }

            // The bar climbs one percent per frame toward the real progress; progress 0.45 takes
            // 45 frames from 0.
            while (showProgress < toProgress)
            {
                ++showProgress;
                UpdateUI(showProgress);
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }

        while (showProgress < toProgress)
        {
            ++showProgress;
            UpdateUI(showProgress);
            yield return new WaitForEndOfFrame();
        }

        asy.allowSceneActivation = true;

        yield return new WaitForEndOfFrame();
    }

    void UpdateUI(int process)
    {
        loadingImage.fillAmount = process / 100.0f;
    }
}
