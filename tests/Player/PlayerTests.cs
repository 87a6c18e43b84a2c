/*
 * Drives the player from Shell.Start over the example content and checks each job of the app:
 * booting, scanning a tracked target into the AR view, and opening hotspot holograms and details
 * on the popups layer. Further tests cover the floor video, the control panel and its sync
 * display, history navigation, editor sync of remote files, and quitting. Input comes from
 * Commands (clicks, keys, tracking, waits), Until polls with a timeout, and analytics lines are
 * counted in the captured Log. Pages are read per flow layer from the running app.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ContentEngine.App;
using ContentEngine.Core;
using ContentEngine.Core.Assets;
using ContentEngine.Core.Interfaces;
using ContentEngine.Services.Events;
using ContentEngine.Services.Navigation;
using ContentEngine.Unity;
using Player;
using RenderHeads.Media.AVProVideo;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using FileInfo = ContentEngine.Core.Assets.FileInfo;

namespace Tests.Player
{
    // The app's jobs in the player, each from Shell.Start over the example content.
    public class PlayerTests : PlayerTest
    {
        [Fact]
        public void Boot_CopiesTheContentLoadsTheAppIntoTheDefaultContainerAndShowsIdleWithAButtonPerHotspot()
        {
            // Boot waits for the idle page to bind, so its buttons and texts are set from here on.
            Boot();
            Assert.Equal(File.ReadAllText(Path.Combine(Streaming, "manifest.txt")), File.ReadAllText(Path.Combine(Data, "manifest.txt")));
            Assert.True(App.Config.ShowDebugPanel);
            // The example content holds ten pocos once copied and loaded.
            Assert.Equal(10, CE.Data.GetAll().Count);
            var container = Active<AppContainer>();
            Assert.Equal("Default App Container", container.name);
            // The app's renderer is placed under the container found in the scene.
            Assert.Same(container.transform, App.Renderers[Scene.RendererName].transform.parent);
            Assert.Equal("Idle", PageName(FlowLayers.Content));
            // There are three hotspot buttons, the third with empty text.
            Assert.Equal(new[] { "Worker termite", "The mound", "" }, Enumerable.Range(0, 3).Select(i => Find<SimpleButton>("HotspotButton" + i).text.text));
            Assert.Contains("GA event: startup / startup / appInitialized / 0", Log.ToString());

            // A shell looked up before it starts still loads the app.
            Host.Quit();
            // Reset clears the scene before it loads again.
            Host.Reset();
            Scene.Load(Data, Streaming, false);
            // The shell is looked up right after Load, before a frame has run, and the app still
            // reaches a page.
            Assert.NotNull(Shell.Instance);
            Until(() => App != null && App.ActivePages.Length > 0);
        }

        [Fact]
        public void Target_FoundScansIntoTheARView_LostClosesItAndIdlesAfterTenSeconds()
        {
            Boot();
            IdleUI idle = Active<IdleUI>();
            ARUI ar = Active<ARUI>();
            ARChromeUI chrome = Active<ARChromeUI>();
            VideoLaunchUI video = Active<VideoLaunchUI>();
            // Track(true) reports the image target as found.
            Commands.Track(true);
            Assert.Equal(IdleUI.ScanState.scanning, idle.currentScanState);
            Assert.False(video.button.interactable);
            // The idle UI goes from scanning to found within 3.5 s, then hides, and the AR chrome
            // starts its animation.
            Until(() => idle.currentScanState == IdleUI.ScanState.found, 3.5);
            Until(() => idle.currentScanState == IdleUI.ScanState.hidden, 1.5);
            Until(() => ar.currentScanState == ARChromeUI.ScanState.animate, 1.5);
            Assert.Equal(ARChromeUI.ScanState.animate, chrome.currentScanState);
            Assert.Equal(DepthMaskCircleAnimation.AnimationState.Open, ar.depthMaskCircleAnimation.currentAnimationState);
            // The video button only becomes usable once the target is in view.
            Assert.True(video.button.interactable);
            // A 0.6 s wait lets the opening circle finish growing to full scale.
            Commands.Wait(0.6);
            Assert.Equal(Vector3.one, ar.depthMaskCircleAnimation.transform.localScale);

            // Losing the target closes the mask and hides the AR chrome at once.
            Commands.Track(false);
            Assert.Equal(DepthMaskCircleAnimation.AnimationState.Closed, ar.depthMaskCircleAnimation.currentAnimationState);
            Assert.Equal(ARChromeUI.ScanState.hidden, ar.currentScanState);
            // After nine seconds the idle UI is still hidden; within two more it returns to idle,
            // so about ten seconds in all.
            Commands.Wait(9);
            Assert.Equal(IdleUI.ScanState.hidden, idle.currentScanState);
            Until(() => idle.currentScanState == IdleUI.ScanState.idle, 2);
            Assert.Equal(ARChromeUI.ScanState.idle, chrome.currentScanState);

            // A refresh binds the AR view and the chrome again: the marching sound plays once, a hotspot button opens its page once.
            Commands.Click("Refresh");
            Until(() => idle.currentScanState == IdleUI.ScanState.hidden);
            // Exactly one AudioSource plays the marching clip, so binding again didn't start a
            // second one.
            Assert.Single(Active<AudioManager>().GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "Termites_marching");
            Commands.Click("HotspotButton0");
            Until(() => PageName(FlowLayers.Popups) == "Hologram (Termite)");
            Commands.Wait(0.5);
            // Splitting on the line and subtracting one counts its occurrences, here exactly one.
            Assert.Equal(1, Log.ToString().Split("GA screen: Hologram (Termite)").Length - 1);
        }

        [Fact]
        public void Hotspot_ItsChromeButtonOrItsMarkerOpensItsHologramAndDetailsOnThePopupsLayer()
        {
            Boot();
            Assert.True(Commands.Click("HotspotButton1"));
            Until(() => Active<HotspotDetailsUI>() != null && Active<HotspotDetailsUI>().isRevealed);
            Assert.Equal("Hologram (Mound)", PageName(FlowLayers.Popups));
            // The mound hotspot's hologram is instantiated as a clone of its prefab.
            Assert.Equal("Mound(Clone)", Active<HologramUI>().hologram.name);
            var details = Active<HotspotDetailsUI>();
            Assert.Equal(new[] { "The mound", "Tunnels keep the air inside cool.", "A mound can stand for decades." }, new[] { details.title.text, details.bodyA.text, details.bodyB.text });
            // The chosen hotspot's button turns yellow.
            Assert.Equal(Color.yellow, Find<SimpleButton>("HotspotButton1").image.color);

            // A tap on a marker: the click panel's ray would hit its collider and call SimulateClick (there is no physics).
            Active<ARUI>().hotspots3D.Single(kv => kv.Key.index == 0).Value.SimulateClick();
            // The details UI stays in place while its title changes, so both the page and the
            // title are awaited.
            Until(() => PageName(FlowLayers.Popups) == "Hologram (Termite)" && details.title.text == "Worker termite");
            Assert.Equal("Termite(Clone)", Active<HologramUI>().hologram.name);
        }

        [Fact]
        public void Hotspot_ItsCloseButtonDismissesThePopupsLayer()
        {
            Boot();
            Commands.Click("HotspotButton0");
            // CloseButtonClick being set shows that the details have bound their close button.
            Until(() => Active<HotspotDetailsUI>() != null && Active<HotspotDetailsUI>().CloseButtonClick != null);
            var hologram = Active<HologramUI>().hologram;
            Assert.True(Commands.Click("Close"));
            Until(() => Page(FlowLayers.Popups) == null && Active<HotspotDetailsUI>() == null);
            // Unity's == reports a destroyed object as null, which Assert.Null would not see.
            Assert.True(hologram == null);
            Assert.Equal("Idle", PageName(FlowLayers.Content));
            // The button goes back to white once the popup is gone.
            Assert.Equal(Color.white, Find<SimpleButton>("HotspotButton0").image.color);
        }

        [Fact]
        public void FloorVideo_PlaysTheVideoAssetsFileUntilAClickOrItsEnd()
        {
            Boot();
            // The English entry of the single video asset's reference resolves to its FileInfo.
            var file = CE.Data.GetAllOfType<VideoAsset>().Single()["en"].Get();
            // Cached files are named UID__Revision plus the extension, under a folder per type.
            Assert.Equal(Path.Combine(Data, "contentengine/assets/mp4", file.UID + "__" + file.Revision + ".mp4"), file.GetPath());
            Commands.Click("PlayVideo");
            Until(() => PageName(FlowLayers.Content) == "Floor Video" && Active<VideoUI>().Click != null);
            Commands.Click("StopVideo");
            // StateChanged being set again marks the idle page as bound.
            Until(() => ActiveStateAnnouncer.instance.StateChanged != null);
            Assert.Equal("Idle", PageName(FlowLayers.Content));

            Commands.Click("PlayVideo");
            Until(() => PageName(FlowLayers.Content) == "Floor Video" && Active<VideoUI>().Click != null);
            // EndPlayback ends the video as if it had played through.
            Active<MediaPlayer>().EndPlayback();
            Until(() => PageName(FlowLayers.Content) == "Idle" && ActiveStateAnnouncer.instance.StateChanged != null);
            // The second showing's end navigates once.
            Assert.Equal(3, Log.ToString().Split("GA screen: Idle").Length - 1);

            // With no video asset the page shows, and its click still leads back.
            CE.Data.Delete(CE.Data.GetAllOfType<VideoAsset>().Single());
            Commands.Click("PlayVideo");
            Until(() => PageName(FlowLayers.Content) == "Floor Video" && Active<VideoUI>().Click != null);
            Commands.Click("StopVideo");
            Until(() => PageName(FlowLayers.Content) == "Idle");
        }

        [Fact]
        public void FloorVideo_PlaysAMovLeftInStreamingAssetsAndWarnsWhenItIsMissing()
        {
            const string id = "1adb1d2c-d291-4289-9386-5bfed60b3b6f", mp4 = "/contentengine/assets/mp4/" + id + "__46d429e2-203b-48fc-abab-f52d06c384d6.mp4";
            string mov = mp4.Replace("mp4", "mov"), info = Path.Combine(Streaming, "contentengine/1", id + ".json");
            // The mp4 is moved to a .mov path, creating its folder, and the manifest and the
            // FileInfo's JSON are rewritten to match.
            File.Move(Streaming + mp4, Path.Combine(Directory.CreateDirectory(Path.GetDirectoryName(Streaming + mov)).FullName, Path.GetFileName(mov)));
            File.WriteAllText(Path.Combine(Streaming, "manifest.txt"), File.ReadAllText(Path.Combine(Streaming, "manifest.txt")).Replace(mp4, mov));
            File.WriteAllText(info, File.ReadAllText(info).Replace(".mp4", ".mov"));
            Boot();
            // The mov is not copied into Data, and it plays from StreamingAssets without the path
            // warning.
            Assert.False(File.Exists(Data + mov));
            Commands.Click("PlayVideo");
            Until(() => PageName(FlowLayers.Content) == "Floor Video" && Active<VideoUI>().Click != null);
            Assert.DoesNotContain("did not point to a file", Log.ToString());
            Active<MediaPlayer>().EndPlayback();
            Until(() => PageName(FlowLayers.Content) == "Idle" && ActiveStateAnnouncer.instance.StateChanged != null);

            File.Delete(Streaming + mov);
            Commands.Click("PlayVideo");
            Until(() => PageName(FlowLayers.Content) == "Floor Video" && Active<VideoUI>().Click != null);
            // With the file gone, the page still opens and the warning names the id and the
            // missing path.
            Assert.Contains("File " + id + " had a path that did not point to a file: " + Streaming + mov, Log.ToString());
            Commands.Click("StopVideo");
            Until(() => PageName(FlowLayers.Content) == "Idle");
        }

        /// <summary>
        /// A hand-driven ISyncable: Sync, Progress and Finish set its state and raise the matching
        /// event, so the control panel's display can be stepped through. SyncFailed and SyncLog
        /// discard their handlers.
        /// </summary>
        sealed class Syncer : ISyncable
        {
            public event Action SyncStarted, SyncFinished;
            public event Action<float> SyncProgress;
            public event Action SyncFailed { add { } remove { } }
            public event Action<string> SyncLog { add { } remove { } }
            public bool IsSyncActive { get; private set; }
            public float SyncPercentComplete { get; private set; }
            public void Sync(SyncParams p) { IsSyncActive = true; SyncStarted(); }
            public void CancelSync() { }
            /// <summary>
            /// Stores the percent before raising SyncProgress with it.
            /// </summary>
            public void Progress(float percent) { SyncProgress(SyncPercentComplete = percent); }
            public void Finish() { IsSyncActive = false; SyncFinished(); }
        }

        [Fact]
        public void ControlPanel_ChosenInTheNavigationPaneShowsTheAppAndItsSyncOnModals_TabsEscapeAndQuitWork()
        {
            Boot();
            // The root pages, and the video again below the idle page (asked for with empty arguments, another request).
            Assert.Equal(new[] { "Control Panel", "Floor Video", "Floor Video", "Idle" }, Active<TreeView>().DataSource.Select(n => n.Node.Item.Name).OrderBy(n => n));
            var syncer = new Syncer();
            ((StandardRepo)CE.Data).Syncer = syncer;
            // Three hours back gives the panel a fixed text to show.
            AppLocalData.Get().LastSyncTime = DateTime.Now.AddHours(-3);
            Assert.True(Commands.Click("Control Panel"));
            Until(() => PageName(FlowLayers.Modals) == "Control Panel" && Active<ControlPanelUI>() != null);
            var panel = Active<ControlPanelUI>();
            Assert.Equal(new[] { "DefaultCompany", "AR Exhibit", "1.0" }, new[] { panel.companyName.text, panel.productName.text, panel.versionNumber.text });

            var omni = (RectTransform)panel.omniPanel.transform;
            // Escape slides the panel down by 1080 after its 0.6 s move; a second Escape brings it
            // back.
            Commands.Key(KeyCode.Escape);
            Commands.Wait(0.6);
            Near(new Vector2(0, -1080), omni.anchoredPosition);
            // The last sync time shows as relative text.
            Assert.Equal("3 hours ago", panel.lastUpdated.text);
            Commands.Key(KeyCode.Escape);
            Commands.Wait(0.6);
            Near(Vector2.zero, omni.anchoredPosition);

            // The fake ignores its params, so null is enough.
            syncer.Sync(null);
            Commands.Wait(0.3);
            Assert.Equal("Initializing...", panel.lastUpdated.text);
            // The sync image is fully opaque while syncing and transparent again once finished.
            Assert.Equal(1f, panel.syncImage.color.a);
            syncer.Progress(42.56f);
            Commands.Wait(Commands.Frame);
            // 42.56 is shown with one decimal, as 42.6%.
            Assert.Equal("Updating: 42.6%", panel.lastUpdated.text);
            syncer.Finish();
            Commands.Wait(0.3);
            Assert.Equal("Just now", panel.lastUpdated.text);
            Assert.Equal(0f, panel.syncImage.color.a);

            // The time since the last sync shows with a content repo that does not sync too.
            var repo = CE.Data;
            // CE.Data is swapped for a BasicContentEngine and put back afterwards, so the later
            // steps use the syncing repo.
            CE.Data = new BasicContentEngine();
            AppLocalData.Get().LastSyncTime = DateTime.Now.AddHours(-3);
            Commands.Key(KeyCode.Escape);
            Commands.Wait(Commands.Frame);
            Assert.Equal("3 hours ago", panel.lastUpdated.text);
            CE.Data = repo;

            Assert.True(Commands.Click("Settings"));
            // Each tab shows its own panel and hides the other.
            Assert.True(panel.settingsPanel.activeSelf && !panel.generalPanel.activeSelf);
            Assert.True(Commands.Click("General"));
            Assert.True(panel.generalPanel.activeSelf && !panel.settingsPanel.activeSelf);
            Assert.True(Commands.Click("Quit"));
            Commands.Wait(Commands.Frame);
            // Quit takes one frame to reach the host.
            Assert.True(Host.HasQuit);
        }

        [Fact]
        public void History_BackForwardAndUpThroughThePaneAndTheApp_RefreshRebindsAndResetReloadsTheApp()
        {
            Boot();
            Button back = Find<Button>("Back"), forward = Find<Button>("Forward");
            // Back is disabled while there is no history yet.
            Assert.False(back.interactable);
            Assert.True(Commands.Click("Floor Video"));
            Until(() => back.interactable);
            Assert.Equal("Floor Video", PageName(FlowLayers.Content));
            Commands.Click("Back");
            // Going back enables Forward.
            Until(() => forward.interactable);
            Assert.Equal("Idle", PageName(FlowLayers.Content));
            Commands.Click("Forward");
            Until(() => PageName(FlowLayers.Content) == "Floor Video");
            App.NavigateUp(FlowLayers.Content);
            Until(() => PageName(FlowLayers.Content) == "Idle");
            App.NavigateUp(FlowLayers.Content);
            // Back after an Up on Idle still lands on Floor Video, the page before Idle.
            App.NavigateBack();
            Until(() => PageName(FlowLayers.Content) == "Floor Video");

            var page = Page(FlowLayers.Content);
            Commands.Click("Refresh");
            // Refresh rebuilds the page as a new object with the same request.
            Assert.NotSame(page, Page(FlowLayers.Content));
            Assert.Equal(page.Request.ToString(), Page(FlowLayers.Content).Request.ToString());

            var app = App;
            var canvas = app.Renderers[Scene.RendererName];
            Commands.Click("Reset");
            Until(() => App != null && App != app && App.ActivePages.Length > 0);
            // Reset destroys the old app and its canvas, both now null by Unity's ==.
            Assert.True(app == null && canvas == null);
            Assert.Equal("Idle", PageName(FlowLayers.Content));
            // The reloaded app leaves two canvases in the container.
            Assert.Equal(2, Active<AppContainer>().GetComponentsInChildren<Canvas>().Length);

            // A pane in a container that gets its app only later sets itself up then.
            var container = new GameObject("Later").AddComponent<AppContainer>();
            // A copy of the scene's navigation pane is parented under the new container a frame
            // before the app arrives.
            var later = UnityEngine.Object.Instantiate(Active<NavigationPane>());
            later.transform.SetParent(container.transform, false);
            Commands.Wait(Commands.Frame);
            container.AttachApp(App);
            // pagesToNodes being set marks the pane as set up.
            Until(() => later.pagesToNodes != null, 1);
        }

        [Fact]
        public void History_GoingBackOrForwardToAClosedPopupClosesItAgain()
        {
            Boot();
            Commands.Click("HotspotButton0");
            Until(() => Active<HotspotDetailsUI>() != null && Active<HotspotDetailsUI>().CloseButtonClick != null);
            Commands.Click("Close");
            Until(() => Page(FlowLayers.Popups) == null);
            Commands.Click("HotspotButton1");
            // Waiting for Back as well makes sure the history entry exists before it is clicked.
            Until(() => PageName(FlowLayers.Popups) == "Hologram (Mound)" && Find<Button>("Back").interactable);
            // Back closes the mound popup, and going back again reopens the termite one closed
            // earlier; forward closes it, then forward again brings back the mound.
            Commands.Click("Back");
            Until(() => Page(FlowLayers.Popups) == null);
            App.NavigateBack();
            Until(() => PageName(FlowLayers.Popups) == "Hologram (Termite)");
            App.NavigateForward();
            Until(() => Page(FlowLayers.Popups) == null);
            App.NavigateForward();
            Until(() => PageName(FlowLayers.Popups) == "Hologram (Mound)");
        }

        [Fact]
        public void EditorSync_BringsFileInfosRemoteFilesIntoThePersistentAssetCacheRecordsTheSyncTimeAndEndsWithTheApp()
        {
            // The download waits until the app has booted, as a real one would outlast the boot.
            var booted = new ManualResetEventSlim();
            using var http = Tests.ContentEngine.FileTests.Serve(new byte[] { 1, 2, 3 }, out var remote, booted);
            // Bytes matches the three bytes served, and the FileInfo points at the served
            // remote.png.
            var info = new FileInfo { UID = Guid.NewGuid(), Revision = Guid.NewGuid(), Extension = ".png", Bytes = 3, RemoteURL = remote + "remote.png" };
            // The FileInfo is saved straight into the StreamingAssets content folder so the boot
            // copies it in.
            var store = new FileSystemJSONStore(Path.Combine(Streaming, "contentengine"));
            store.Open();
            store.Save(new IPoco[] { info });
            // The manifest line follows the store layout: a folder named after the first character
            // of the UID.
            File.AppendAllText(Path.Combine(Streaming, "manifest.txt"), "/contentengine/" + info.UID.ToString().Substring(0, 1) + "/" + info.UID + ".json\n");

            Boot(editor: true, idle: false);
            booted.Set();
            var cached = Path.Combine(Data, "contentengine/assets/png", info.UID + "__" + info.Revision + ".png");
            // The test polls until the file appears, then waits briefly before reading its bytes.
            Until(() => File.Exists(cached));
            Commands.Wait(0.3);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(cached));
            Assert.Equal(cached, CE.Files.Get(info.UID).Value.path);
            // The sync records a last sync time in the app's local data.
            Assert.NotNull(AppLocalData.Get().LastSyncTime);

            // Once the app has ended, a FileInfo added to the content engine is synced by nothing.
            Host.Quit();
            // A new UID makes the same FileInfo look like a newly added one.
            info.UID = Guid.NewGuid();
            CE.Events.Publish(new IPoco[] { info }, DataEvents.EventTypes.PocoAdded);
            // Half a second gives any listener time to act on the event.
            Thread.Sleep(500);
            Assert.False(File.Exists(Path.Combine(Data, "contentengine/assets/png", info.UID + "__" + info.Revision + ".png")));
        }

        [Fact]
        public void Quit_EndsEveryApp()
        {
            Boot(idle: false);
            Assert.NotNull(CE.Data);
            Host.Quit();
            // Quitting the host ends the app, which clears CE.Data.
            Assert.Null(CE.Data);
        }
    }
}
