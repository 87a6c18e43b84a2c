/*
 * Checks that scalar and collection references resolve their ids through the active cache of a
 * TestEngine, both before and after a restart over the same folders. It also checks that live list
 * and single queries follow repo adds, changes and deletes through the shared CE.Events hub. Each
 * live query is unsubscribed in a finally block because that hub outlives the engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ContentEngine.App;
using ContentEngine.Core;
using ContentEngine.Core.Assets;
using ContentEngine.Core.References;
using ContentEngine.Services.Events;
using Xunit;

namespace Tests.ContentEngine
{
    public class QueryTests
    {
        [Fact]
        public void References_ResolveThroughTheActiveCacheAcrossARestart()
        {
            using var e = new TestEngine();
            var a = new TagGroup { Name = "a" };
            var b = new TagGroup { Name = "b" };
            e.Repo.Add(a);
            e.Repo.Add(b);
            var file = new FileInfo { Name = "file", Asset = ScalarReference<Asset>.Set(new TextAsset { UID = Guid.NewGuid() }) };
            // The title takes the id of the throwaway TextAsset handed to the reference, so the
            // later Get must go through the repo and land on title rather than on the instance
            // given to Set.
            var title = new TextAsset { UID = file.Asset.CID, Roles = CollectionReference<AssetRole>.Set(new List<Guid>()) };
            e.Repo.Add(title);
            e.Repo.Add(file);

            Assert.Same(a, ScalarReference<TagGroup>.Set(a).Value);
            // The id belongs to a TagGroup, so a TextAsset reference to it yields null.
            Assert.Null(new ScalarReference<TextAsset>(a.UID).Value);
            // Results keep the order of the id list, b before a.
            Assert.Equal(new[] { b, a }, CollectionReference<TagGroup>.Set(new List<Guid> { b.UID, a.UID }).Results);
            Assert.Same(title, file.Asset.Get());

            e.Restart();
            // After Restart the repo holds freshly loaded instances, so comparisons are made
            // against repo lookups, not against the objects added above.
            var reloaded = e.Repo.Get<FileInfo>(file.UID);
            Assert.Same(e.Repo.Get<TextAsset>(title.UID), reloaded.Asset.Get());
            Assert.Equal("b", ScalarReference<TagGroup>.Set(b.UID).Value.Name);
        }

        [Fact]
        public void LiveQuery_FollowsAddsChangesAndDeletes()
        {
            using var e = new TestEngine();
            var a = new TagGroup { Name = "a1" };
            e.Repo.Add(a);
            var live = new LiveListQuery<TagGroup>(new CustomListQuery<TagGroup>(g => g.Name != null && g.Name.StartsWith("a")), e.Repo, CE.Events);
            try
            {
                Assert.Equal(new[] { a }, live.Get());
                var changes = new List<string>();
                live.ResultsChanged += (t, p) => changes.Add(t + ":" + p[0].Name);

                var a2 = new TagGroup { Name = "a2" };
                e.Repo.Add(a2);
                e.Repo.Add(new TagGroup { Name = "b" });
                e.Repo.Update(new TagGroup { UID = a2.UID, Name = "a2" });
                Assert.Equal(new[] { a, a2 }, live.Get());
                a.Name = "z";
                e.Repo.Update(a);
                e.Repo.Delete(a2);
                Assert.Empty(live.Get());
                // There is no entry for "b", which never matched, while renaming a to "z" still
                // reports the change that takes it out of the results.
                Assert.Equal(new[] { "PocoAdded:a2", "PocoChanged:a2", "PocoChanged:z", "PocoDeleted:a2" }, changes);
            }
            finally
            {
                CE.Events.Unsubscribe(live);
            }
        }

        [Fact]
        public void LiveQuery_TakesPocosAddedBeforeItsFirstRead()
        {
            using var e = new TestEngine();
            var live = new LiveSingleQuery<TagGroup>(new CustomSingleQuery<TagGroup>(g => g.Name == "late"), e.Repo, CE.Events);
            try
            {
                var late = new TagGroup { Name = "late" };
                e.Repo.Add(late);
                Assert.Same(late, live.Get());
            }
            finally
            {
                CE.Events.Unsubscribe(live);
            }
        }
    }
}
