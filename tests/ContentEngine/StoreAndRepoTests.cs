/*
 * Tests the JSON file store, the hash cache that commits into it and the StandardRepo on top of a
 * TestEngine. Stores are reopened over the same folder to check what was really written, and repo
 * tests restart the engine for the same reason. Repo events are watched through a subscription on
 * the shared CE.Events, which is removed again in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ContentEngine.App;
using ContentEngine.Core;
using ContentEngine.Core.Assets;
using ContentEngine.Core.Assets.Processing;
using ContentEngine.Core.Caches;
using ContentEngine.Core.Interfaces;
using ContentEngine.Services.Events;
using Xunit;
using Helpers = ContentEngine.Core.Helpers.StaticExtensions;

namespace Tests.ContentEngine
{
    public class StoreAndRepoTests
    {
        /// <summary>
        /// Opens a store over the store folder under the engine's temp root, either through a
        /// UnityFileHandler or through a plain directory path. Each call gives a fresh store, so a
        /// second call reads back what the first one wrote.
        /// </summary>
        FileSystemJSONStore OpenStore(TestEngine e, bool unityHandler)
        {
            var root = Path.Combine(e.Root, "persistent", "store");
            Directory.CreateDirectory(root);
            var store = unityHandler ? new FileSystemJSONStore(new UnityFileHandler("store")) : new FileSystemJSONStore(root);
            store.Open();
            return store;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Store_SavesFindsDeletesAndReloadsPocos(bool unityHandler)
        {
            using var e = new TestEngine();
            var variant = new Variant { UID = Guid.NewGuid(), Name = "thumb", Actions = new List<VariantAction> {
                new CropVariantAction { AspectRatio = 1.5f },
                new ResizeVariantAction { Width = 64, Mode = ResizeVariantAction.ResizeMode.AspectFit } } };
            var title = new TextAsset { UID = Guid.NewGuid(), Name = "title" };
            title["en"] = "Hello";
            var gone = new TagGroup { UID = Guid.NewGuid(), Name = "gone" };

            var store = OpenStore(e, unityHandler);
            store.Save(new IPoco[] { variant, title, gone });
            // An unknown id in the list is skipped rather than failing the lookup.
            Assert.Equal("thumb", Assert.Single(store.Find(new[] { variant.UID, Guid.NewGuid() })).Name);
            store.Delete(new[] { gone.UID });

            // A fresh store loads from disk, so the deleted gone is absent and 2 of the 3 saved
            // pocos remain.
            var loaded = OpenStore(e, unityHandler).Load().ToDictionary(p => p.UID);
            Assert.Equal(2, loaded.Count);
            Assert.Equal("Hello", ((TextAsset)loaded[title.UID])["en"]);
            var actions = ((Variant)loaded[variant.UID]).Actions;
            // The action list keeps each concrete type and its fields through the round trip.
            Assert.Equal(1.5f, Assert.IsType<CropVariantAction>(actions[0]).AspectRatio);
            Assert.Equal(ResizeVariantAction.ResizeMode.AspectFit, Assert.IsType<ResizeVariantAction>(actions[1]).Mode);
        }

        [Fact]
        public void Store_LoadSkipsFilesThatAreNotPocos()
        {
            using var e = new TestEngine();
            var good = new TagGroup { UID = Guid.NewGuid(), Name = "good" };
            var store = OpenStore(e, true);
            store.Save(new IPoco[] { good });
            // Store files sit in a folder named after the first character of the UID, so these ids
            // land in "0".
            var dir = Path.Combine(e.Root, "persistent", "store", "0");
            Directory.CreateDirectory(dir);
            // The four files hold an array, an unknown $type, cut-off JSON, and a name that isn't
            // a Guid; Load is expected to skip all four and return only good.
            File.WriteAllText(Path.Combine(dir, "00000000-0000-0000-0000-000000000001.json"), "[1]");
            File.WriteAllText(Path.Combine(dir, "00000000-0000-0000-0000-000000000002.json"), "{\"$type\":\"No.Such.Type, ContentEngine\"}");
            File.WriteAllText(Path.Combine(dir, "00000000-0000-0000-0000-000000000003.json"), "{\"$type\":");
            File.WriteAllText(Path.Combine(dir, "notes.json"), "{}");

            Assert.Equal("good", Assert.Single(OpenStore(e, true).Load()).Name);
        }

        [Fact]
        public void HashCache_CommitSavesWhatWasSetOrPassedAndNotWhatWasRemoved()
        {
            using var e = new TestEngine();
            var cache = new HashCache(e.Repo, OpenStore(e, true));
            TagGroup set = new TagGroup { UID = Guid.NewGuid() }, passed = new TagGroup { UID = Guid.NewGuid() }, removed = new TagGroup { UID = Guid.NewGuid() };
            cache[set.UID] = set;
            cache.Add(removed.UID, removed);
            // The poco is removed before any commit, so it never reaches the store.
            cache.Remove(removed.UID);
            // Commit also saves a poco it is handed, even though that poco was never put in the
            // cache.
            cache.Commit(passed);
            Assert.Equal(new[] { set.UID, passed.UID }.OrderBy(g => g), OpenStore(e, true).Load().Select(p => p.UID).OrderBy(g => g));
        }

        [Fact]
        public void Repo_AddsUpdatesGetsDeletesAndAnnouncesPocos()
        {
            using var e = new TestEngine();
            var events = new List<string>();
            // The filter keeps only TagGroup events, so the TextAsset added below is not recorded.
            CE.Events.Subscribe(this, new DataEvents.Subscription((t, p) => events.Add(t + ":" + p[0].Name), p => p is TagGroup));
            try
            {
                var red = new TagGroup { Name = "a", ContentTags = new List<string> { "red" } };
                e.Repo.Add(red);
                e.Repo.Add(new TextAsset { Name = "text", SysTags = new List<string> { "blue" } });
                // Add fills in UID and CreateDate.
                Assert.NotEqual(Guid.Empty, red.UID);
                Assert.NotEqual(DateTime.MinValue, red.CreateDate);
                Assert.Same(red, e.Repo.Get<TagGroup>(red.UID));
                // A lookup under the wrong type gives null.
                Assert.Null(e.Repo.Get<TextAsset>(red.UID));
                Assert.Same(red, Assert.Single(e.Repo.GetAllOfType<TagGroup>()));
                Assert.Same(red, Assert.Single(e.Repo.GetAllWithTag<TagGroup>("red")));
                // GetAllWithTag matches SysTags as well as ContentTags.
                Assert.Equal("text", Assert.Single(e.Repo.GetAllWithTag<TextAsset>("blue")).Name);
                Assert.Empty(e.Repo.GetAllWithTag<TagGroup>("blue"));

                red.Name = "b";
                e.Repo.Update(red);
                // Restart reloads from disk, so the rename must have been saved; the subscription
                // lasts because Start does not replace CE.Events.
                e.Restart();
                Assert.Equal("b", e.Repo.Get<TagGroup>(red.UID).Name);
                e.Repo.Delete(e.Repo.Get<TagGroup>(red.UID));
                e.Restart();
                Assert.Null(e.Repo.Get<TagGroup>(red.UID));
                Assert.Equal(new[] { "PocoAdded:a", "PocoChanged:b", "PocoDeleted:b" }, events);
            }
            finally
            {
                CE.Events.Unsubscribe(this);
            }
        }

        [Fact]
        public void Repo_TemporaryPocosAreTaggedAndTheirEditsNotSaved()
        {
            using var e = new TestEngine();
            var temp = Helpers.GetTemporary<TagGroup>(e.Repo);
            // Both ways of making a temporary poco add the sys_temporary tag.
            var block = (TagGroup)e.Repo.CreatePoco(typeof(TagGroup), true, false);

            Assert.Contains("sys_temporary", temp.SysTags);
            Assert.Contains("sys_temporary", block.SysTags);
            Assert.Same(temp, e.Repo.Get<TagGroup>(temp.UID));
            temp.Name = "edited";
            e.Repo.Update(temp);
            e.Restart();
            // After a restart the temp poco may be missing or unedited, and the null-conditional
            // covers the missing case.
            Assert.NotEqual("edited", e.Repo.Get<TagGroup>(temp.UID)?.Name);
        }

        [Fact]
        public void Repo_DataBlocksAreFoundOrCreatedUnderTheirId()
        {
            using var e = new TestEngine();
            var id = Guid.NewGuid();
            var made = e.Repo.GetDataBlock<TagGroup>(id, true);
            Assert.Equal(id, made.UID);
            // The data block is created on demand under the given id, with a default name.
            Assert.Equal("New TagGroup", made.Name);
            Assert.Same(made, e.Repo.GetDataBlock<TagGroup>(id));
            // The id already holds a TagGroup, so asking for a TextAsset gives null even with
            // create set.
            Assert.Null(e.Repo.GetDataBlock<TextAsset>(id, true));
            var local = Guid.NewGuid();
            Assert.Same(e.Repo.GetLocalDataBlock<TagGroup>(local, true), e.Repo.GetLocalDataBlock<TagGroup>(local, true));
        }

        [Fact]
        public void Repo_SyncNeedsInitializeAndASyncer()
        {
            // An uninitialized repo refuses to sync.
            Assert.Throws<Exception>(() => new StandardRepo().Sync(new SyncParams()));
            using var e = new TestEngine();
            Assert.False(e.Repo.IsSyncActive);
            // Once initialized but with no Syncer attached, Sync throws with this message.
            Assert.Equal("Syncer is not configured for this Repo", Assert.Throws<Exception>(() => e.Repo.Sync(new SyncParams())).Message);
        }
    }
}
