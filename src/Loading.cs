/*
 * Survives scene loads, copies vox files from streaming assets into persistent storage, then
 * destroys itself. copy splits vox.txt on '&' into names and fetches each name.vox from the
 * fileName folder, writing it under persistentDataPath/fileName.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class Loading : MonoBehaviour
{

	void Start ()
    {
        DontDestroyOnLoad(gameObject);
    }

    private IEnumerator copy(string fileName)
    {
        WWW file = new WWW(getStreamingPath_for_www() + "vox.txt");
        yield return file;
        var str = file.text;
        var fileArray = str.Split('&');
        file.Dispose();

        var streamingPath = getStreamingPath_for_www() + fileName;

        if (!Directory.Exists(Application.persistentDataPath + "/" + fileName))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/" + fileName);
        }

        for(var i=0; i<fileArray.Length; i ++)
        {
            var tempFileName = fileArray[i];
            WWW www = new WWW(streamingPath + "/" + tempFileName + ".vox");
            yield return www;

            var filePath = Application.persistentDataPath + "/" + fileName + "/" + tempFileName + ".vox";
            // Existing files are kept, so a rerun copies only files that are not yet present.
            if(!File.Exists(filePath))
                File.WriteAllBytes(filePath, www.bytes);
            www.Dispose();
        }
        
        Debug.Log("Vox Finish load");
        Destroy(gameObject);
    }

    private string getStreamingPath_for_www()
    {
        string tempStr = "file://";
        tempStr = string.Empty;
        // tempStr ends up empty, so the result is the streaming assets path plus a slash.
        return tempStr + Application.streamingAssetsPath + "/";
    }
}
