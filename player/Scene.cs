// The scene and the Resources prefabs that Unity would load for this app, built in code with blank placeholder
// art: the Shell, the App prefab with its renderers and debug controls, the UI prefabs (App/<UI ID>), the hologram
// prefabs (Prefabs/<hologramID>), the audio clips, the Vuforia image target and cameras, the EventSystem and the main
// camera. The player and the tests load the same scene from here.
using System.IO;
using RenderHeads.Media.AVProVideo;
using TMPro;
using UIWidgets;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vuforia;

namespace Player
{
    /// <summary>
    /// Builds, in code, the scene and the Resources prefabs the app loads. Load first fills in the
    /// Application and Screen values the platform would give and creates the persistent data
    /// folder, then calls Build. Build registers the App prefab, one UI prefab per UI type under
    /// "App/&lt;type name&gt;", the hotspot marker and the hologram prefabs through
    /// Host.AddResource. Only after those does it create the live objects: cameras, EventSystem,
    /// AudioManager, the Vuforia pieces and, last, the Shell. Prefab and UI&lt;T&gt; register each
    /// object before any script is added to it. Child, Add, NewButton and Stretch are the helpers
    /// every builder uses to nest and size objects.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Load copies these into Application.companyName, productName and version.
        /// </summary>
        public const string CompanyName = "DefaultCompany", ProductName = "AR Exhibit", Version = "1.0";
        // The canvas every UI asks for by RendererName.
        public const string RendererName = "Canvas";
        // The hologram prefabs in Resources/Prefabs, one per hologramID the content may name.
        public static readonly string[] Holograms = { "Termite", "Mound" };
        /// <summary>
        /// In Build, each name becomes a one-second mono clip: 44100 samples at 44100 Hz, not
        /// streamed. The clip is handed to the AudioManager.
        /// </summary>
        public static readonly string[] Clips = { "scanning", "signal-found", "lock-on", "signal-lost", "Termites_marching", "Navigation1", "Navigation2", "Popup_Close" };

        // Sets what Unity's player settings and platform give (paths, editor flag, screen, names), then builds the scene.
        public static void Load(string persistentDataPath, string streamingAssetsPath, bool isEditor)
        {
            // These are set before Build runs, so the scene is made with the paths, editor flag
            // and names already in place.
            Application.persistentDataPath = persistentDataPath;
            Application.streamingAssetsPath = streamingAssetsPath;
            Application.isEditor = isEditor;
            Application.companyName = CompanyName;
            Application.productName = ProductName;
            Application.version = Version;
            // A fixed 1920 by 1080 screen takes the place of a real display.
            UnityEngine.Screen.width = 1920;
            UnityEngine.Screen.height = 1080;
            // UnifiedIO writes relative paths under this folder and needs parent folders to exist.
            // CreateDirectory does nothing if the folder is already there.
            Directory.CreateDirectory(persistentDataPath);
            Build();
        }

        public static void Build()
        {
            // Prefabs are registered first, and the live scene objects are created after them.
            AppPrefab();
            IdleUI();
            ARUI();
            ARChromeUI();
            VideoLaunchUI();
            HologramUI();
            HotspotDetailsUI();
            VideoUI();
            ControlPanelUI();
            // Each hologram ID gets a plain prefab with no RectTransform, such as
            // "Prefabs/Termite". Its HologramItem is added after registration.
            foreach (var id in Holograms) Prefab("Prefabs/" + id, false).AddComponent<HologramItem>();

            // Unity's Camera.main looks for this tag.
            var mainCamera = new GameObject("Main Camera");
            mainCamera.tag = "MainCamera";
            mainCamera.AddComponent<Camera>();
            // The EventSystem adds itself to the list behind EventSystem.current when enabled.
            // Without this object, current is null.
            new GameObject("EventSystem").AddComponent<EventSystem>();

            var audio = new GameObject("AudioManager").AddComponent<AudioManager>();
            foreach (var clip in Clips) audio.AddClip(AudioClip.Create(clip, 44100, 1, 44100, false));

            // The controller is handed the AR camera and the image target's transform. The
            // target's ActiveStateAnnouncer is stored as asa.
            var arCamera = new GameObject("ARCamera").AddComponent<Camera>();
            var imageTarget = new GameObject("ImageTarget");
            imageTarget.AddComponent<TrackableBehaviour>();
            var vuforia = new GameObject("VuforiaController").AddComponent<VuforiaController>();
            vuforia.VARCamera = arCamera.transform;
            vuforia.VARTarget = imageTarget.transform;
            vuforia.asa = imageTarget.AddComponent<ActiveStateAnnouncer>();

            var analytics = new GameObject("GAv4").AddComponent<GoogleAnalyticsV4>();
            // The Shell gets the analytics component through its field rather than by searching
            // the scene.
            new GameObject("Shell").AddComponent<Shell>().googleAnalytics = analytics;
        }

        // The app: a camera, the canvas the UIs go to, and the debug controls (a canvas of its own, off until the
        // shell turns it on, so the navigation pane starts inside the container).
        static void AppPrefab()
        {
            // The App root is a plain Transform. The UI camera below it renders both canvases in
            // screen-space-camera mode.
            var app = Prefab("App", false);
            app.AddComponent<App>();
            var camera = Child(app.transform, "UICamera", false).AddComponent<Camera>();
            // This canvas is named RendererName, the name each UI is given in UI<T>.
            var canvas = Add<Canvas>(app.transform, RendererName);
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = camera;
            canvas.gameObject.AddComponent<CanvasScaler>();

            var controls = Add<Canvas>(app.transform, "DevelopmentControls");
            controls.renderMode = RenderMode.ScreenSpaceCamera;
            controls.worldCamera = camera;
            controls.gameObject.SetActive(false);
            // The navigation pane holds a tree view with its ScrollRect on the same object, plus
            // five buttons, each labelled with its own name.
            var pane = Add<NavigationPane>(controls.transform, "NavigationPane");
            pane.treeView = Add<TreeView>(pane.transform, "Pages");
            pane.treeView.ScrollRect = pane.treeView.gameObject.AddComponent<ScrollRect>();
            pane.resetButton = NewButton(pane, "Reset");
            pane.refreshButton = NewButton(pane, "Refresh");
            pane.backButton = NewButton(pane, "Back");
            pane.forwardButton = NewButton(pane, "Forward");
            pane.pageEditButton = NewButton(pane, "Edit");
        }

        static void IdleUI()
        {
            var ui = UI<IdleUI>();
            // The gridlines and the scanning text each get the graphics their animation drives.
            var grid = Add<GridlinesIdleUIAnimation>(ui, "Gridlines");
            grid.gridImage = Stretch(Add<Image>(grid, "Grid"));
            var scanning = Add<ScanningTextAnimation>(ui, "ScanningText");
            scanning.text = Add<TextMeshProUGUI>(scanning, "Word");
            scanning.textDots = Add<TextMeshProUGUI>(scanning, "Dots");
        }

        // The AR view: a full-screen click panel, the depth mask, the wall target holding the 3D hotspot markers,
        // and the camera that mimics Vuforia's.
        static void ARUI()
        {
            // The hotspot marker is a 3D prefab with no RectTransform, registered under
            // "Markers/Hotspot". ARUI keeps it as prefab3D.
            var marker = Prefab("Markers/Hotspot", false);
            marker.tag = "hotspot";
            marker.AddComponent<SimpleLookAtCameraScript>();
            var node = marker.AddComponent<ExampleNodeAnimation>();
            node.mainButton = Child(marker.transform, "Button", false).AddComponent<SpriteRenderer>();
            node.backHaze = Child(marker.transform, "Haze", false).AddComponent<SpriteRenderer>();
            Child(marker.transform, "Collider", false).AddComponent<Collider>();

            var ui = UI<ARUI>();
            ui.prefab3D = marker;
            ui.clickPanel = Stretch(Add<Image>(ui, "ClickPanel")).gameObject.AddComponent<SimpleNormalizedScreenPositionClick>();
            ui.depthMaskCircleAnimation = Add<DepthMaskCircleAnimation>(ui, "DepthMask");
            // The depth mask starts at zero scale, so it takes no room until something scales it
            // up.
            ui.depthMaskCircleAnimation.transform.localScale = Vector3.zero;
            ui.target = Child(ui.transform, "Target", false).transform;
            // The hotspot root is a child of the target, so markers placed under it follow the
            // target's transform.
            ui.hotspotsRoot3D = Child(ui.target, "Hotspots", false).transform;
            ui.vuforiaMimicCamera = Child(ui.transform, "MimicCamera", false).AddComponent<Camera>();
            ui.proxyCameraDefaultPosition = Child(ui.transform, "ProxyCameraDefault", false).transform;
        }

        // The chrome: one hotspot button per row (bound by index), their animation, the logo and the caption.
        static void ARChromeUI()
        {
            var ui = UI<ARChromeUI>();
            ui.buttonsRoot = Child(ui.transform, "Buttons").transform;
            // This makes exactly three buttons, HotspotButton0 to HotspotButton2. Each has its own
            // Image and a Title text.
            for (int i = 0; i < 3; i++)
            {
                var button = Add<SimpleButton>(ui.buttonsRoot, "HotspotButton" + i);
                button.image = button.gameObject.AddComponent<Image>();
                button.text = Add<TextMeshProUGUI>(button, "Title");
            }
            // The animation is given the root's GameObject, not its Transform.
            Add<ButtonsAnimation>(ui, "ButtonsAnimation").buttonsRoot = ui.buttonsRoot.gameObject;
            Add<LogoAnimation>(ui, "Logo").logoImage = Add<Image>(ui, "LogoImage");
            ui.dramatizationTextAnimation = Add<DramatizationTextAnimation>(ui, "Dramatization");
            ui.dramatizationTextAnimation.text = Add<TextMeshProUGUI>(ui.dramatizationTextAnimation, "Caption");
            ui.dramatizationTextAnimation.text.text = "DRAMATIZATION";
        }

        static void VideoLaunchUI()
        {
            var ui = UI<VideoLaunchUI>();
            ui.button = NewButton(ui, "PlayVideo");
            // A persistent listener is serialized, so every copy of the prefab calls
            // HandleButtonClick on its own copied UI. A listener added with AddListener would not
            // survive Instantiate.
            UnityEventTools.AddPersistentListener(ui.button.onClick, ui.HandleButtonClick);
        }

        static void HologramUI()
        {
            var ui = UI<HologramUI>();
            ui.root = Child(ui.transform, "HologramRoot", false).transform;
            var effect = Stretch(Add<RawImage>(ui, "HologramEffect"));
            // The hologram effect sits on a RawImage that fills the whole UI.
            ui.hologramEffect = effect.gameObject.AddComponent<_2dxFX_Hologram_RawImage>();
        }

        // The details popup: its panel animation fades the background, title, bar, both bodies and the close button.
        static void HotspotDetailsUI()
        {
            var ui = UI<HotspotDetailsUI>();
            var popup = Add<PopupAnimation>(ui, "Panel");
            ui.mainAnimation = popup;
            // The panel's RectTransform serves as both the UI's rootPanel and the popup's
            // mainPanel. The cast holds because Add builds children with a RectTransform.
            ui.rootPanel = popup.mainPanel = (RectTransform)popup.transform;
            popup.bgImage = Stretch(Add<Image>(popup, "Background"));
            ui.title = popup.titleText = Add<TextMeshProUGUI>(popup, "Title");
            popup.barImage = Add<Image>(popup, "Bar");
            // The two body texts are shared between the UI and its animation: bodyA is bodyText
            // and bodyB is infoText.
            ui.bodyA = popup.bodyText = Add<TextMeshProUGUI>(popup, "BodyA");
            ui.bodyB = popup.infoText = Add<TextMeshProUGUI>(popup, "BodyB");
            var close = NewButton(popup, "Close");
            popup.closeButtonImage = close.image;
            // This is persistent for the same reason as the video launch button, so each copy
            // closes its own popup.
            UnityEventTools.AddPersistentListener(close.onClick, ui.HandleCloseButtonClick);
        }

        static void VideoUI()
        {
            var ui = UI<VideoUI>();
            Add<MediaPlayer>(ui, "MediaPlayer");
            Stretch(Add<DisplayUGUI>(ui, "Display"));
            // The label is an empty string rather than null, so the ?? in NewButton keeps it blank
            // instead of showing "StopVideo".
            ui.button = NewButton(ui, "StopVideo", "");
            // The button's image is stretched to the UI's full size.
            Stretch(ui.button.image);
            UnityEventTools.AddPersistentListener(ui.button.onClick, ui.HandleButtonClick);
        }

        // The slide-in panel: General and Settings tabs, the app's names, version and last update, sync indicator.
        static void ControlPanelUI()
        {
            var ui = UI<ControlPanelUI>();
            // The OmniPanel holds both tab buttons and both tab panels.
            ui.omniPanel = Child(ui.transform, "OmniPanel");
            ui.generalBtn = NewButton(ui.omniPanel.transform, "General");
            ui.settingsBtn = NewButton(ui.omniPanel.transform, "Settings");
            ui.generalPanel = Child(ui.omniPanel.transform, "GeneralPanel");
            ui.companyName = Add<Text>(ui.generalPanel.transform, "CompanyName");
            ui.productName = Add<Text>(ui.generalPanel.transform, "ProductName");
            ui.versionNumber = Add<Text>(ui.generalPanel.transform, "Version");
            ui.lastUpdated = Add<Text>(ui.generalPanel.transform, "LastUpdated");
            ui.syncImage = Add<Image>(ui.generalPanel.transform, "Sync");
            ui.closeApplicationBtn = NewButton(ui.generalPanel.transform, "Quit");
            ui.cancelBtn = NewButton(ui.generalPanel.transform, "Cancel");
            ui.settingsPanel = Child(ui.omniPanel.transform, "SettingsPanel");
            ui.showCursorBtn = NewButton(ui.settingsPanel.transform, "ShowCursor", "Show Cursor");
            // The check mark is a child of the ShowCursor button.
            ui.checkImage = Add<Image>(ui.showCursorBtn, "Check");
        }

        // A prefab registered before its scripts are added, so that they wake only in its copies.
        static GameObject Prefab(string path, bool rect = true)
        {
            // The name is the text after the last '/', so "Prefabs/Termite" gives "Termite". A
            // path with no '/' gives LastIndexOf -1, so the whole path is used.
            var name = path.Substring(path.LastIndexOf('/') + 1);
            var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            Host.AddResource(path, go);
            return go;
        }

        static T UI<T>() where T : UI
        {
            // The Resources path comes from the type name, so ARUI is registered as "App/ARUI".
            var ui = Prefab("App/" + typeof(T).Name).AddComponent<T>();
            ui.RendererName = RendererName;
            // The cast holds because Prefab's rect defaults to true.
            Stretch((RectTransform)ui.transform);
            return ui;
        }

        static GameObject Child(Component parent, string name, bool rect = true)
        {
            var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            // SetParent with worldPositionStays false keeps the new child's local position,
            // rotation and scale unchanged.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        static T Add<T>(Component parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }

        static Button NewButton(Component parent, string name, string label = null)
        {
            var button = Add<Button>(parent, name);
            button.image = button.gameObject.AddComponent<Image>();
            // Only a null label falls back to the object's name. An empty string stays empty.
            Add<Text>(button, "Label").text = label ?? name;
            return button;
        }

        static RectTransform Stretch(RectTransform rt)
        {
            // Anchors at the parent's corners with a zero sizeDelta make the rectangle fill its
            // parent exactly.
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            return rt;
        }

        /// <summary>
        /// It returns the graphic itself, so calls can be chained, as in
        /// Stretch(Add&lt;Image&gt;(...)).
        /// </summary>
        static T Stretch<T>(T graphic) where T : Graphic { Stretch(graphic.rectTransform); return graphic; }
    }
}
