using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Shared setup: a fresh data folder and engine per test, the host's scenes, and the input the host delivers.
public abstract class GameTest : IDisposable
{
    protected readonly string Data;
    protected readonly List<string> Log = new List<string>();

    static GameTest()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROGRAM_ASSETS")))
        {
            Engine.AssetsPath = Path.GetFullPath(Path.Combine(Here(), "..", "Assets"));
        }
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROGRAM_SERVER")))
        {
            Stubs.LocalServer.Start();
        }
        Scenes.Register();
    }

    static string Here([CallerFilePath] string file = "") { return Path.GetDirectoryName(file); }

    protected GameTest()
    {
        Engine.Reset();
        ClearStatics();
        Data = Path.Combine(Path.GetTempPath(), "pgtest-" + Guid.NewGuid().ToString("N"));
        Application.SetPersistentDataPath(Data);
        Debug.Logged += OnLog;
    }

    void OnLog(string line) { lock (Log) Log.Add(line); }

    public void Dispose()
    {
        Debug.Logged -= OnLog;
        Engine.Reset();
        ClearStatics();
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }

    // Process-wide state a fresh start of the program would not have.
    static void ClearStatics()
    {
        UICategoryItem.childItems.Clear();
        Messenger.Cleanup();
        ((System.Collections.IList)typeof(DataLevel).GetField("saveTasks", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        typeof(DataLevel).GetField("taskRunning", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        foreach (string e in new[] { "onAdFinishedEvent", "adPlayableEvent", "onInitializeEvent" })
        {
            typeof(Vungle).GetField(e, BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
        }
        lock (Models.NotificationUtil.Records) Models.NotificationUtil.Records.Clear();
    }

    // ---- the game as the host starts it ----

    protected void Boot(bool agreeGdpr = true)
    {
        SceneManager.LoadScene(Scenes.Boot);
        for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != Scenes.Game; i++) Engine.Step();
        Run(3);
        GameObject gdpr = Engine.FindActive("UIGDPRConfirmDialog(Clone)");
        if (agreeGdpr && gdpr != null)
        {
            gdpr.SendMessage("ClickAgree");
            Run(1);
        }
    }

    // The program started again on the same data folder.
    protected void Relaunch(bool agreeGdpr = true)
    {
        Engine.Reset();
        ClearStatics();
        Boot(agreeGdpr);
    }

    // Runs with the remote config file swapped for one holding that text.
    protected void WithRemoteConfig(string text, Action run)
    {
        string remote = RemoteSettings.ConfigFile, file = Path.Combine(Data, "remote.json");
        File.WriteAllText(file, text);
        RemoteSettings.SetConfigFile(file);
        try
        {
            run();
        }
        finally
        {
            RemoteSettings.SetConfigFile(remote);
        }
    }

    protected static void SetRateAsks(int asked)
    {
        Singleton<GameSaveData>.Instance.Save("RateCtrlSaveDate", new RateController.RateCtrlSaveDate { askedRateTime = asked });
    }

    // Paints every voxel, colour by colour, as the selection moves on.
    protected static void PaintAll()
    {
        for (int guard = 0; guard < 200 && !UIControl.gUIControl.mCurrentDataLevel.levelFinished; guard++)
        {
            GameObject v = Visible(Current, g => !Painted(g));
            Assert.True(v != null, "no visible voxel of colour " + Current);
            Tap(v);
        }
    }

    // Whether the named object shows at some frame within that time (for tips that close by themselves).
    protected static bool Seen(string name, float seconds)
    {
        for (int i = 0; i < seconds * 30; i++)
        {
            if (Active(name)) return true;
            Engine.Step();
        }
        return false;
    }

    // The self-ad pictures and icons download one after another, a few seconds of game time.
    protected static void WaitForSelfAds()
    {
        for (int i = 0; i < 600 && !Singleton<SelfAd>.Instance.IsShowAd(); i++) Engine.Step();
        Assert.True(Singleton<SelfAd>.Instance.IsShowAd(), "self-ads not downloaded");
    }

    protected static void Run(float seconds) { Engine.Run(seconds); }
    protected static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }
    protected static UIControl UI { get { return UIControl.gUIControl; } }
    protected static UI3DGame Game { get { return UIControl.gUIControl.ui3DGame; } }
    protected static MVImporter Vox { get { return MVImporter.Instance; } }
    protected static bool Active(string name) { return Engine.FindActive(name) != null; }

    protected static void Send(string obj, string method, string arg = null)
    {
        Assert.True(Engine.FindActive(obj) != null, "no active " + obj);
        Program.Send(obj, method, arg);
        Engine.Step();
    }

    protected static void Back()
    {
        Input.PressKey(KeyCode.Escape);
        Engine.Step();
    }

    protected static List<UIPaintImageItem> Tiles(Component under)
    {
        return under.GetComponentsInChildren<UIPaintImageItem>().Where(t => t.gameObject.activeInHierarchy).ToList();
    }

    protected static UIPaintImageItem Tile(Component under, string pic)
    {
        UIPaintImageItem t = Tiles(under).FirstOrDefault(i => i.mDataLevelName == pic);
        Assert.True(t != null, "no tile " + pic);
        return t;
    }

    // Opens a picture from the library's All page and passes the first-play guide.
    protected void Open(string pic, bool guide = true)
    {
        Tile(UI.uiLibrary, pic).SendMessage("OnClick");
        Run(2);
        if (guide && Active("UIGuide(Clone)"))
        {
            Send("UIGuide(Clone)", "ClickContinue");
            Run(1);
        }
    }

    protected void PaintMode()
    {
        Game.ShowPaintModel();
        Run(2);
    }

    // A voxel of that colour index that the camera sees where it shows on the screen.
    protected static GameObject Visible(int colorIndex, Func<GameObject, bool> also = null)
    {
        foreach (GameObject go in Vox.allVox.Values)
        {
            if (go == null || !go.activeInHierarchy || go.GetComponent<MVVoxModelVoxel>().voxel.colorIndex != colorIndex) continue;
            if (also != null && !also(go)) continue;
            Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(p), out hit, Mathf.Infinity) && hit.transform == go.transform) return go;
        }
        return null;
    }

    protected static void Tap(GameObject go)
    {
        FingerGestures.SimulateTap(Camera.main.WorldToScreenPoint(go.transform.position));
        Frames(3);
    }

    protected static bool Painted(GameObject voxel)
    {
        MVVoxel v = voxel.GetComponent<MVVoxModelVoxel>().voxel;
        return voxel.GetComponent<Renderer>().sharedMaterial == Vox.allColorMat[Vox.usedPallate.IndexOf(v.colorIndex)];
    }

    protected static int Left(int colorIndex) { return Vox.colorCountArray[colorIndex]; }
    protected static int Current { get { return Game.currentColorIndex; } }

    protected string PadFile(string pic) { return Path.Combine(Data, ".pad", pic + ".dat"); }

    // ---- the billing answers paid (test side only): a store whose subscription has a receipt ----

    protected static void MakeVip()
    {
        var def = new ProductDefinition(IAPManager.monthlyGooglePlaySubscription, ProductType.Subscription);
        var store = new PaidStore(new Product(def, new ProductMetadata("$4.99", "VIP", "VIP", "USD", 4.99m), "receipt"));
        Singleton<IAPManager>.Instance.OnInitialized(store, store);
    }

    class PaidStore : IStoreController, IExtensionProvider
    {
        public PaidStore(Product p) { products = new ProductCollection(new[] { p }); }
        public ProductCollection products { get; private set; }
        public void InitiatePurchase(Product product) { }
        public T GetExtension<T>() where T : IStoreExtension { return default(T); }
    }

    // ---- catalogue rows with dates relative to now ----

    protected static string Day(int daysFromToday) { return DateTime.UtcNow.Date.AddDays(daysFromToday).ToString("yyyyMMdd"); }

    protected static List<string> Row(params string[] cells) { return cells.ToList(); }
}
