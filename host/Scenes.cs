/*
 * Builds the scenes in code instead of loading them: Register maps each scene name to a builder
 * that SceneManager calls by name. Each builder creates its roots inactive through New and wires
 * their fields. Engine.FillPlaceholders fills each root before that root is activated, so
 * components wake with their references set. Child, Dialog, Scroller, Gift and Rect add parented
 * UI objects carrying RectTransforms. DevToolsDriver runs the two dev tools one after the other by
 * watching the log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleSQL;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The scenes Unity would load: the boot scene (QuickLoad), "LoadingScene", the game scene, and the makers' "DevTools".
public static class Scenes
{
    public const string Boot = "Boot";
    /// <summary>
    /// Program steps frames until this scene name is active before it reads any input.
    /// </summary>
    public const string Game = "LoadingScene";
    public const string DevTools = "DevTools";

    public static void Register()
    {
        SceneManager.Register(Boot, BuildBoot);
        SceneManager.Register(Game, BuildGame);
        SceneManager.Register(DevTools, BuildDevTools);
    }

    public static void BuildBoot()
    {
        // Only QuickLoad is built here; Program then steps frames until the active scene becomes
        // LoadingScene.
        Engine.Build("QuickLoad", null, typeof(QuickLoad));
    }

    public static void BuildGame()
    {
        GameObject loader = New("CatalogueLoader", null, typeof(CatalogueLoader));
        GameObject db = New("SimpleSQLManager", null, typeof(SimpleSQLManager));
        // The database manager is set while both objects are inactive, because CatalogueLoader's
        // Awake passes it to DataManager.Init.
        loader.GetComponent<CatalogueLoader>().dbManager = db.GetComponent<SimpleSQLManager>();

        GameObject camera = New("Main Camera", null, typeof(Camera), typeof(TBOrbit), typeof(TBPinchZoom), typeof(DragRecognizer), typeof(PinchRecognizer));
        // The MainCamera tag lets Camera.main, used by ScreenPoint, find this camera.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -643);
        camera.GetComponent<DragRecognizer>().EventMessageName = "OnDrag";
        camera.GetComponent<PinchRecognizer>().EventMessageName = "OnPinch";
        GameObject capture = New("CaptureCamera", null, typeof(Camera), typeof(CaptureStillImage));
        // This object carries a second drag recognizer, which sends OnDragPaint, kept apart from
        // the camera's OnDrag and OnPinch.
        GameObject gestures = New("FingerGestures", null, typeof(FingerGestures), typeof(TapRecognizer), typeof(LongPressRecognizer), typeof(DragRecognizer));
        gestures.GetComponent<TapRecognizer>().EventMessageName = "OnTap";
        gestures.GetComponent<LongPressRecognizer>().EventMessageName = "OnLongPress";
        gestures.GetComponent<DragRecognizer>().EventMessageName = "OnDragPaint";
        GameObject background = New("BackgroundColor", null, typeof(BackgroundColor));
        GameObject messenger = New("MessengerHelper", null, typeof(MessengerHelper));
        GameObject loading = New("Loading", null, typeof(Loading));
        GameObject events = New("EventSystem", null, typeof(EventSystem));
        // The sound player Singleton<Speaker> finds in the scene (its AudioSource and clips are inspector fields).
        GameObject speaker = New("Speaker", null, typeof(AudioSource), typeof(Speaker));
        speaker.GetComponent<Speaker>().mSound = speaker.GetComponent<AudioSource>();
        // The scene's SelfAdPlacement: the native card's banner page set in the inspector, so the library waits for AD_PLACEMENT_READY.
        GameObject placement = New("SelfAdPlacement", null, typeof(SelfAdPlacement));
        placement.GetComponent<SelfAdPlacement>().cardIndex = 1;

        // Every dialog is created as a child of this Canvas by Dialog.
        GameObject canvasGo = New("Canvas", null, typeof(Canvas), typeof(UIControl));
        UIControl ui = canvasGo.GetComponent<UIControl>();
        ui.canvas = canvasGo.GetComponent<Canvas>();
        ui.mZoomCameraTransform = camera.transform;
        ui.uiLibrary = Dialog<UILibrary>(canvasGo);
        ui.uiOption = Dialog<UIOption>(canvasGo);
        ui.uiTopicLibrary = Dialog<UITopicLibrary>(canvasGo);
        ui.uiLevel = Dialog<UILevel>(canvasGo);
        ui.uiMyWorks = Dialog<UIMyWorks>(canvasGo);
        ui.uiImport = Dialog<UIImport>(canvasGo);
        ui.ui3DGame = Dialog<UI3DGame>(canvasGo);
        ui.uiLoading = Dialog<UILoading>(canvasGo);
        ui.uiMore = Dialog<UIMore>(canvasGo);
        // UIHome and UICamera are created under the Canvas but not stored in any UIControl field
        // here.
        UIHome home = Dialog<UIHome>(canvasGo);
        UICamera uiCamera = Dialog<UICamera>(canvasGo);

        UILibrary library = ui.uiLibrary;
        library.mScroll = Child(library.gameObject, "mScroll", typeof(ScrollRect), typeof(UILibraryScrollControl)).GetComponent<ScrollRect>();
        // The scroll control is given a reference back to the ScrollRect on its own object.
        library.mScroll.GetComponent<UILibraryScrollControl>().mScrollRect = library.mScroll;
        library.mBannerScrollController = Scroller(library.gameObject, "mBannerScrollController");
        ui.uiMore.mScrollController = Scroller(ui.uiMore.gameObject, "mScrollController");
        // The More-games list: a full-height view of 200-high rows (the controller shows the rows that fit).
        ui.uiMore.mScrollController.verticalItemHeight = 200;
        // This resizes the view port that Scroller set to 720 by 330.
        ui.uiMore.mScrollController.viewPort.sizeDelta = new Vector2(720, 1280);
        // The library's gift icons: a self-ad icon, and one that opens the More-games list.
        Gift(library.gameObject, "GiftIcon", false);
        Gift(library.gameObject, "MoreIcon", true);

        UI3DGame game = ui.ui3DGame;
        game.mainCamera = camera.GetComponent<Camera>();
        game.cameraOrbit = camera.GetComponent<TBOrbit>();
        game.fingerGesture = gestures.GetComponent<FingerGestures>();
        game.backgroundColor = background.GetComponent<BackgroundColor>();
        game.mVoxPools = Child(game.gameObject, "VoxPools");
        // The Plane sits inside VoxPools, which is a child of the game dialog.
        game.planeObject = Child(game.mVoxPools, "Plane");
        // The hint's unpainted-voxel marker: a renderer with its material (ShowHintTip sets its _Number).
        game.mUnPaintVox = Child(game.gameObject, "mUnPaintVox", typeof(MeshRenderer));
        game.mUnPaintVox.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("self/MixTexture"));
        foreach (string name in new[] { "mModelConfirmBtn", "mCurrentModeTips", "mCubeNumber" })
        {
            // These fields are set by name through reflection, each to a child carrying an
            // Animation. A name that matches no public field makes GetField return null, and the
            // SetValue call then throws.
            typeof(UI3DGame).GetField(name).SetValue(game, Child(game.gameObject, name, typeof(Animation)));
        }
        foreach (var field in typeof(UI3DGame).GetFields())
        {
            if (field.FieldType == typeof(AnimationClip[]))
            {
                // Each public AnimationClip[] field gets two empty clips named after it: a field X
                // gets X_in and X_out.
                field.SetValue(game, new[] { Clip(field.Name + "_in"), Clip(field.Name + "_out") });
            }
        }

        foreach (GameObject go in new[] { loader, db, camera, capture, gestures, background, messenger, loading, events, placement, speaker, canvasGo })
        {
            // Each root is filled while still inactive; the Canvas subtree includes every dialog.
            Engine.FillPlaceholders(go);
        }
        // Popups UIControl creates from views when these are unset: the scene leaves them empty.
        foreach (string name in new[] { "uiTimeOut", "uiRateBack", "uiUnlock", "UIReward", "UIAIColorGuide", "uiPaintGuide", "uiGuide" })
        {
            // This must follow FillPlaceholders, because each field is expected to hold a
            // component. That component's object is destroyed and the field set to null.
            var field = typeof(UIControl).GetField(name);
            UnityEngine.Object.DestroyImmediate(((Component)field.GetValue(ui)).gameObject);
            field.SetValue(ui, null);
        }
        // The Canvas is left out of this list and activated last, so CatalogueLoader and the other
        // roots are already active when the dialogs wake.
        foreach (GameObject go in new[] { loader, db, camera, capture, gestures, background, messenger, loading, events, placement, speaker })
        {
            go.SetActive(true);
        }
        canvasGo.SetActive(true);
    }

    // The makers' dev-tools scene: ExportVoxPicture captures a gray thumbnail of every model, then FindUnPaintVoxs checks each one.
    public static void BuildDevTools()
    {
        GameObject capture = New("CaptureCamera", null, typeof(Camera), typeof(CaptureStillImage), typeof(GrayScale));
        // The capture camera renders through GrayScale, with its shader found by name.
        capture.GetComponent<GrayScale>().GrayShader = Shader.Find("Hidden/GrayScale");
        GameObject camera = New("Main Camera", null, typeof(Camera));
        GameObject pools = New("VoxPools", null);
        GameObject plane = Child(pools, "Plane");
        GameObject model = New("VoxModel", null, typeof(MVVoxModel));
        GameObject tools = New("DevTools", null, typeof(ExportVoxPicture), typeof(FindUnPaintVoxs), typeof(DevToolsDriver));
        ExportVoxPicture export = tools.GetComponent<ExportVoxPicture>();
        export.objPools = pools.transform;
        export.voxModel = model.GetComponent<MVVoxModel>();
        export.planeObject = plane;
        // Models are read from Resources/Model under the assets path, and pictures are written to
        // a gray folder under persistent data. isStart is set before the tools object is
        // activated.
        export.filePath = Path.Combine(Engine.AssetsPath, "Resources", "Model");
        export.exportPath = Application.persistentDataPath + "/gray";
        export.isStart = true;
        FindUnPaintVoxs finder = tools.GetComponent<FindUnPaintVoxs>();
        finder.mCamera = camera.transform;
        finder.mTarget = model.transform;
        tools.GetComponent<DevToolsDriver>().export = export;
        tools.GetComponent<DevToolsDriver>().finder = finder;
        // Unlike BuildGame, each object is filled and activated in turn, with the tools object
        // last.
        foreach (GameObject go in new[] { capture, camera, pools, model, tools })
        {
            Engine.FillPlaceholders(go);
            go.SetActive(true);
        }
    }

    // Where an object's position shows on the screen through the main camera.
    public static Vector3 ScreenPoint(GameObject target)
    {
        return Camera.main.WorldToScreenPoint(target.transform.position);
    }

    static GameObject New(string name, GameObject parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        // Objects start inactive, so the components added below get no Awake until the builder
        // activates them.
        go.SetActive(false);
        if (parent != null)
        {
            // Only parented objects get a RectTransform, added before SetParent.
            // worldPositionStays false keeps the local values.
            go.AddComponent(typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
        }
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = New(name, parent, components);
        // Children are active at once but stay dormant until their inactive root is activated.
        go.SetActive(true);
        return go;
    }

    static T Dialog<T>(GameObject canvas) where T : Component
    {
        GameObject go = Child(canvas, typeof(T).Name, typeof(RectTransform), typeof(T));
        // Only UILoading starts shown; every other dialog stays inactive until opened.
        go.SetActive(typeof(T) == typeof(UILoading));
        return go.GetComponent<T>();
    }

    static AnimationClip Clip(string name)
    {
        // The clip is empty apart from its name.
        return new AnimationClip() { name = name };
    }

    // A paged scroller: pageSample with its layout group, one title, one toggle (child 0 = selected mark).
    static UIScrollRectController Scroller(GameObject parent, string name)
    {
        GameObject go = Child(parent, name, typeof(UIScrollRectController));
        UIScrollRectController c = go.GetComponent<UIScrollRectController>();
        c.mScrollRect = Child(go, "mScrollRect", typeof(ScrollRect)).GetComponent<ScrollRect>();
        // The view port, scroll area and page sample are 720 by 330, and the scroll area becomes
        // the ScrollRect's content.
        c.viewPort = Rect(go, "viewPort", new Vector2(720, 330));
        c.horizontalScrollArea = Rect(c.viewPort.gameObject, "horizontalScrollArea", new Vector2(720, 330));
        c.mScrollRect.content = c.horizontalScrollArea;
        c.pageSample = Rect(c.horizontalScrollArea.gameObject, "pageSample", new Vector2(720, 330));
        c.pageSample.gameObject.AddComponent<VerticalLayoutGroup>();
        c.titleSample = Child(go, "titleSample", typeof(Text)).GetComponent<Text>();
        c.togglesLayout = Child(go, "togglesLayout", typeof(HorizontalLayoutGroup)).GetComponent<HorizontalLayoutGroup>();
        c.toggleSample = Child(c.togglesLayout.gameObject, "toggleSample");
        Child(c.toggleSample, "mark");
        return c;
    }

    // A gift icon: uiGiftGo holds the picture and the button, so the button shows only with the icon.
    static void Gift(GameObject parent, string name, bool showMoreDialog)
    {
        UIGiftIcon gift = Child(parent, name, typeof(UIGiftIcon)).GetComponent<UIGiftIcon>();
        // BuildGame passes true for MoreIcon and false for GiftIcon.
        gift.showMoreDialog = showMoreDialog;
        gift.uiGiftGo = Child(gift.gameObject, "uiGiftGo");
        gift.uiGift = Child(gift.uiGiftGo, "uiGift", typeof(RawImage)).GetComponent<RawImage>();
        gift.uiGiftBtn = Child(gift.uiGiftGo, "uiGiftBtn", typeof(Button)).GetComponent<Button>();
    }

    static RectTransform Rect(GameObject parent, string name, Vector2 size)
    {
        RectTransform rt = Child(parent, name, typeof(RectTransform)).GetComponent<RectTransform>();
        // The size is applied as sizeDelta.
        rt.sizeDelta = size;
        return rt;
    }
}

// Sets the dev tools going in turn: waits for ExportVoxPicture's " --finish", then runs FindUnPaintVoxs.FindVoxel on each model.
public class DevToolsDriver : MonoBehaviour
{
    public ExportVoxPicture export;
    public FindUnPaintVoxs finder;
    /// <summary>
    /// Set once every model has been checked; Program steps frames until it becomes true.
    /// </summary>
    public bool finished;
    /// <summary>
    /// Set when ExportVoxPicture's log line matches ' --finish' exactly.
    /// </summary>
    bool exported;

    /// <summary>
    /// The log handler is attached only while enabled, so lines logged before OnEnable are not
    /// seen.
    /// </summary>
    void OnEnable() { Debug.Logged += OnLog; }
    void OnDisable() { Debug.Logged -= OnLog; }
    /// <summary>
    /// |= keeps the flag true once the finish line has been seen.
    /// </summary>
    void OnLog(string line) { exported |= line == " --finish"; }

    IEnumerator Start()
    {
        while (!exported)
        {
            yield return null;
        }
        List<string> names = new List<string>();
        // .meta files are skipped and the rest reduced to names without extension. Ordinal sorting
        // then fixes the order in which the models are checked.
        foreach (string file in Directory.GetFiles(export.filePath))
        {
            if (!file.EndsWith(".meta"))
            {
                names.Add(Path.GetFileNameWithoutExtension(file));
            }
        }
        names.Sort(StringComparer.Ordinal);
        foreach (string name in names)
        {
            // Each model is loaded into the shared MVVoxModel and checked before the next load
            // replaces it.
            yield return StartCoroutine(export.voxModel.LoadVOXFile("Model/" + name));
            yield return StartCoroutine(finder.FindVoxel(export.voxModel, name));
        }
        finished = true;
    }
}
