/*
 * Checks how the shell treats StreamingAssets at start. With the same manifest nothing is
 * recopied; a changed manifest recopies the content and clears stray content data but not cached
 * assets, unless ReplaceDataOnAppUpdate is false. Without a config, the first start writes
 * defaults, and files listed but not copied are registered at their streaming path.
 */
using System;
using System.IO;
using ContentEngine.App;
using ContentEngine.Services.Navigation;
using Newtonsoft.Json;
using Xunit;

namespace Tests.Player
{
    // What the shell does with StreamingAssets at each start.
    public class BootTests : PlayerTest
    {
        [Fact]
        public void AnUnchangedManifestCopiesNothing_AChangedOneRecopiesAndResetsContentDataUnlessConfiguredNotTo()
        {
            Boot(idle: false);
            string copied = Path.Combine(Data, "contentengine/b/bb5ca241-1be2-47c1-8d13-0f4dfd66afc3.json");
            string stray = Path.Combine(Data, "contentengine/f/stray.json"), asset = Path.Combine(Data, "contentengine/assets/png/a__b.png");
            string manifest = Path.Combine(Streaming, "manifest.txt");
            // The file is deleted so that a recopy would bring it back.
            File.Delete(copied);
            foreach (var file in new[] { stray, asset }) { Directory.CreateDirectory(Path.GetDirectoryName(file)); File.WriteAllText(file, "{}"); }

            Restart(idle: false);
            Assert.False(File.Exists(copied));
            Assert.True(File.Exists(stray));

            // Any change to the manifest text counts as an update, here one added line.
            File.AppendAllText(manifest, "/config/App_config.json\n");
            Restart(idle: false);
            Assert.True(File.Exists(copied));
            Assert.False(File.Exists(stray));
            Assert.True(File.Exists(asset));
            // The manifest is copied into Data, and the next start compares against that copy.
            Assert.Equal(File.ReadAllText(manifest), File.ReadAllText(Path.Combine(Data, "manifest.txt")));

            File.WriteAllText(stray, "{}");
            File.WriteAllText(Path.Combine(Streaming, "config/App_config.json"), "{\"ReplaceDataOnAppUpdate\":false}");
            // A bare newline is enough to change the manifest again.
            File.AppendAllText(manifest, "\n");
            Restart(idle: false);
            Assert.True(File.Exists(stray));
            // The new config, copied because the manifest changed, gives no ShowDebugPanel, so it
            // reads false.
            Assert.False(App.Config.ShowDebugPanel);
        }

        [Fact]
        public void AFirstStartWithoutAConfigWritesTheDefaults_UncopiedFilesAreRegisteredWhereTheyAre()
        {
            File.Delete(Path.Combine(Streaming, "config/App_config.json"));
            Guid id = Guid.NewGuid();
            string pdf = "/contentengine/assets/pdf/" + id + "__" + Guid.NewGuid() + ".pdf";
            Directory.CreateDirectory(Path.GetDirectoryName(Streaming + pdf));
            File.WriteAllText(Streaming + pdf, "%PDF");
            File.AppendAllText(Path.Combine(Streaming, "manifest.txt"), pdf + "\n");

            Boot(idle: false);
            var config = JsonConvert.DeserializeObject<AppConfig>(File.ReadAllText(Path.Combine(Data, "config/App_config.json")));
            // The defaults are to replace data on update and to hide the debug panel.
            Assert.True(config.ReplaceDataOnAppUpdate && !config.ShowDebugPanel);
            Assert.Equal("Idle", PageName(FlowLayers.Content));
            Assert.False(File.Exists(Data + pdf));
            // The file cache points at the streaming copy.
            Assert.Equal(Streaming + pdf, CE.Files.Get(id).Value.path);
        }
    }
}
