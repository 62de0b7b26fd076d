/*
 * Fetches a remote JSON status through AssetDownloader and stores its is_hit and is_teu flags as
 * isDog and isTeu, with isInit marking that a response was parsed.
 */
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;


public class WatchDog : Singleton<WatchDog> {
  
  public bool isInit { get; private set; }
  public bool isDog { get; private set; }
  public bool isTeu { get; private set; }

  void Awake () {
    // isDog stays true until a response says otherwise or ForceSetNoDog is called.
    isDog = true;
    isInit = false;
    isTeu = false;
  }

  public void CheckDog(string url) {
    if (String.IsNullOrEmpty(url)) {
      url = "http://cgi.watch-service.example/watch/cat.php";
    }
    
    DateTime datetime = DateTime.Now;
    // The Unix time parameter usually makes each request URL distinct, so AssetDownloader does not
    // merge it with a pending earlier check.
    var requestUrl = url + "?req=" + Application.identifier + "&t=" + SolviVex.Utils.GetUnixTime();
    Singleton<AssetDownloader>.Instance.DownloadContent(
      requestUrl,
      0f,
      3,
      (content) => {
        var subDatetime = System.DateTime.Now - datetime;
        Debug.Log("WatchDog chekcUrl resp: " + content + ", sec: " + subDatetime.TotalSeconds);
        
        var jsonObject = JObject.Parse(content);
        
        isDog = jsonObject["is_hit"].Value<int>() == 1;
        isTeu = jsonObject["is_teu"].Value<int>() == 1;
        isInit = true;
      }
    );
    
  }

  public void ForceSetNoDog() {
    isDog = false;
  }

}
