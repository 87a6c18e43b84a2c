using System;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

namespace Tests.App
{
    public class ContentTests : AppTest
    {
        [Fact]
        public void RichTextConverter_TurnsHtmlIntoTextMeshProRichText()
        {
            // strong becomes b and em becomes i, while sup passes through. A ul indents 5em and
            // each li indents 10em after a bullet. Each item ends with a newline.
            Assert.Equal("Termites <b>eat</b> <i>wood</i><sup>2</sup>:<indent=5em type=\"ul\">•<indent=10em type=\"li\">fast</indent type=\"/li\">\n"
                + "•<indent=10em type=\"li\">slow</indent type=\"/li\"></indent type=\"/ul\">\n",
                RichTextConverter.HTMLToTextMeshPro("Termites <strong>eat</strong> <em>wood</em><sup>2</sup>:<ul><li>fast</li><li>slow</li></ul>"));
        }

        [Fact]
        public void RichTextConverter_NumbersOrderedItemsNestsListsAndKeepsPlainText()
        {
            // Text without tags comes back unchanged.
            Assert.Equal("no tags", RichTextConverter.HTMLToTextMeshPro("no tags"));
            // A p becomes a 0.01em indent block. Ordered items are numbered "1.", "2.". A list
            // nested in an li indents 5em more than its parent: the ul at 10em, its items at 15em.
            Assert.Equal("<indent=0.01em type=\"p\">Steps\n<indent=5em type=\"ol\">1.<indent=10em type=\"li\">one</indent type=\"/li\">\n"
                + "2.<indent=10em type=\"li\">two\n<indent=10em type=\"ul\">•<indent=15em type=\"li\">sub</indent type=\"/li\"></indent type=\"/ul\">\n"
                + "</indent type=\"/li\"></indent type=\"/ol\">\n</indent type=\"/p\">\n",
                RichTextConverter.HTMLToTextMeshPro("<p>Steps<ol><li>one</li><li>two<ul><li>sub</li></ul></li></ol></p>"));
            // Text between blocks is kept in place, and a lone "<" that opens no tag stays as
            // text.
            Assert.Equal("<indent=0.01em type=\"p\">One</indent type=\"/p\">\nTwo<indent=5em type=\"ul\">•<indent=10em type=\"li\">a</indent type=\"/li\">"
                + "</indent type=\"/ul\">\nThree<i>x</i> if 1 < 2",
                RichTextConverter.HTMLToTextMeshPro("<p>One</p>Two<ul><li>a</li></ul>Three<em>x</em> if 1 < 2"));
        }

        [Fact]
        public void V3FileLoader_PrefersPersistentDataThenStreamingAssetsThenResources()
        {
            // A unique folder name keeps leftovers from other runs out of the lookup.
            var name = "v3fl-" + Guid.NewGuid().ToString("N");
            var persistent = V3FileLoader.GetLocalPersistentPathForFolder(name);
            var shipped = Path.Combine(Application.streamingAssetsPath, name);
            Directory.CreateDirectory(shipped);
            File.WriteAllText(Path.Combine(shipped, "notes.txt"), "shipped");
            Host.AddResource(name + "/notes", new TextAsset("built in"));
            try
            {
                // A leading slash and a dotted extension resolve to the same file as the plain
                // form.
                Assert.Equal("shipped", V3FileLoader.LoadText("/" + name + "/notes", ".txt"));
                V3FileLoader.SaveFile(name + "/notes", "txt", "edited");
                Assert.Equal("edited", V3FileLoader.LoadText(name + "/notes", "txt"));
                // The first call deletes the persistent copy, so the shipped streaming assets copy
                // shows again.
                V3FileLoader.DeleteOrRevertFile(name + "/notes", "txt");
                Assert.Equal("shipped", V3FileLoader.LoadText(name + "/notes", "txt"));
                // The second call goes one level further. Only the Resources asset is left, and it
                // has no file path.
                V3FileLoader.DeleteOrRevertFile(name + "/notes", "txt");
                Assert.Equal("built in", V3FileLoader.LoadText(name + "/notes", "txt"));
                Assert.Null(V3FileLoader.GetPathToFile(name + "/notes", "txt"));

                // Saving creates the missing a/b folders under persistent data.
                V3FileLoader.SaveFile(name + "/a/b/data", "bin", new byte[] { 1, 2 });
                // With the recursive flag, the b subfolder and its file are copied too.
                V3FileLoader.CopyDirectory(Path.Combine(persistent, "a"), Path.Combine(persistent, "copy"), true);
                Assert.Equal(new byte[] { 1, 2 }, V3FileLoader.LoadData(name + "/copy/b/data", "bin"));
                V3FileLoader.DeleteOrRevertPersistentDataFolder(name);
                Assert.False(Directory.Exists(persistent));
            }
            finally { Directory.Delete(shipped, true); }
        }

        [Fact]
        public void V3FileLoader_ReadsXmlFromResourcesSavesItAndFindsNothingWithoutAnExtension()
        {
            var name = "v3fl-" + Guid.NewGuid().ToString("N");
            Host.AddResource(name, new TextAsset("<hotspots count=\"2\"/>"));
            // With no file on disk, the XML comes from the Resources text asset.
            Assert.Equal("2", V3FileLoader.LoadXml(name).DocumentElement.GetAttribute("count"));
            var doc = new XmlDocument();
            doc.LoadXml("<hotspots title=\"Café\"/>");
            // Non-ASCII text survives a save and a reload.
            V3FileLoader.SaveXml(name, doc);
            Assert.Equal("Café", V3FileLoader.LoadXml(name).DocumentElement.GetAttribute("title"));
            doc.LoadXml("<?xml version=\"1.0\"?><list><hotspots title=\"Termitière\"/></list>");
            // Saving a single node makes that node the root element of the file.
            V3FileLoader.SaveXml(name, doc.DocumentElement.FirstChild);
            Assert.Equal("Termitière", V3FileLoader.LoadXml(name).DocumentElement.GetAttribute("title"));
            V3FileLoader.DeleteOrRevertFile(name, "xml");
            // With a null extension nothing is found, even though an .xml resource of that name
            // exists.
            Assert.Null(V3FileLoader.LoadText(name, null));
            // Only the last extension is stripped: "a/b.c.xml" gives "a/b.c".
            Assert.Equal("a/b.c", V3FileLoader.GetResourcePathFromFilePath("a/b.c.xml"));
            // A name with no dot comes back whole.
            Assert.Equal("readme", V3FileLoader.GetFileExtensionFromFilePath("readme"));
        }

        [Fact]
        public void AudioManager_PlaysClipsByNameOnPooledSources()
        {
            var audio = NewAudioManager("beep", "hum");
            // Arguments are clip name, volume, loop and pitch.
            var hum = audio.Play("hum", 0.3f, true, 1.5f);
            Assert.True(hum.isPlaying && hum.loop);
            Assert.Equal(0.3f, hum.volume);
            Assert.Equal(1.5f, hum.pitch);
            var beep = audio.Play("beep");
            Assert.NotSame(hum, beep);
            Assert.Equal("beep", beep.clip.name);

            // By now the one-shot beep's source is free and is handed out again. The looping hum
            // keeps playing.
            Host.Run(1.1f);
            Assert.True(hum.isPlaying);
            Assert.Same(beep, audio.Play("beep", 0.5f));
            // An unknown clip name gives null rather than a source.
            Assert.Null(audio.Play("missing"));
            audio.StopAllSounds();
            Assert.False(hum.isPlaying || beep.isPlaying);
        }

        [Fact]
        public void AudioManager_DropsASoundPastMaxSourcesAndAddsEachClipOnce()
        {
            var audio = NewAudioManager("hum");
            // With a cap of one source, the looping hum holds it. The next Play gets null rather
            // than taking that source.
            Set(audio, "maxSources", 1);
            Assert.NotNull(audio.Play("hum", 1, true));
            Assert.Null(audio.Play("hum"));

            Host.AddResource("Audio/click", AudioClip.Create("click", 100, 1, 44100, false));
            // A clip is added once. A second add by path or by the same clip object returns false,
            // and so does a path with no resource.
            Assert.True(audio.AddClip("Audio/click"));
            Assert.False(audio.AddClip("Audio/click"));
            Assert.False(audio.AddClip(Resources.Load<AudioClip>("Audio/click")));
            Assert.False(audio.AddClip("Audio/missing"));
        }

        [Fact]
        public void ObjectUtility_ReflectsAnObjectWithAnIndexerToItsOtherProperties()
        {
            // A List has an indexer, which needs arguments to read. Reflection must pass over it
            // and still list Count.
            Assert.Contains("Count: 2", PELVENIX.ObjectUtility.ReflectToString(new System.Collections.Generic.List<int> { 1, 2 }));
        }
    }
}
