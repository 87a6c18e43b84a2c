/*
 * Integration tests that start the content engine the way the app does, against the shared local
 * S3 server, and check that importing files creates records, keeps local bytes and puts public
 * objects in the bucket. Each test builds a TestEngine without starting it, then calls StartApp so
 * the engine is configured from AppConfig S3 settings, and hands the app's repository to the
 * engine. Uploads finish asynchronously, so the tests step frames through Uploaded or Await before
 * looking at the bucket. The last test never creates its bucket, so every upload fails and the
 * import must remove what it recorded.
 */
using System.IO;
using System.Linq;
using ContentEngine.App;
using ContentEngine.Core.Assets;
using ContentEngine.Core.Interfaces;
using ContentEngine.Unity;
using Amazon.S3;
using Amazon.S3.Model;
using UnityEngine;
using Tests.ContentEngine;
using Velverix.AWS;
using Xunit;
using FileInfo = ContentEngine.Core.Assets.FileInfo;

namespace Tests.S3
{
    /// <summary>
    /// Joins the collection that shares the single Moto fixture; xunit runs the classes of one
    /// collection one after another, so they never use the server or the static S3 service at the
    /// same time.
    /// </summary>
    [Collection("moto")]
    public class ImportTests : S3TestBase
    {
        static readonly byte[] Png = { 137, 80, 78, 71, 1, 2, 3 };

        // Starts the content engine as the app does, with these S3 settings.
        static void StartApp(TestEngine e, string bucket)
        {
            new GameObject("Shell").AddComponent<Shell>();
            var go = new GameObject("App");
            go.SetActive(false);
            go.AddComponent<global::App>().InitializeContentEngine(new AppConfig { S3Bucket = bucket, S3AccessKey = "test-key", S3SecretKey = "test-secret" });
            // The cast throws if the app installed any other kind of repository as CE.Data.
            e.Repo = (StandardRepo)CE.Data;
        }

        // Runs frames until no upload is in progress.
        static void Uploaded() { Until(() => !AmazonS3Wrapper.Service.FileUploadsInProgress.Any()); }

        [Fact]
        public void Uploader_StartsWithTheAppsSettingsAndUploadsPublicFiles()
        {
            using var e = new TestEngine(start: false);
            StartApp(e, Bucket);
            S3Uploader uploader = S3Uploader.Instance;
            // The uploader is ready as soon as StartApp returns, before any frame is stepped.
            Assert.True(uploader.IsReady);
            // Each test has a fresh bucket name, so the bucket must exist before uploading; this
            // result is not asserted.
            Await<bool>(done => AmazonS3Wrapper.Service.CreateBucket(Bucket, (ok, b) => done(ok)));
            string path = Path.Combine(e.Root, "a.txt");
            File.WriteAllText(path, "a");

            Assert.True(Await<bool>(done => uploader.UploadFile(path, "docs/a.txt", (ok, k) => done(ok))));
            Assert.True(Await<bool>(done => uploader.UploadBytes(new byte[] { 1 }, "b.bin", (ok, k) => done(ok))));
            // No ACL was passed to either upload, yet both objects must carry a read grant for the
            // all-users group, so the uploader itself applies a public ACL.
            foreach (string key in new[] { "docs/a.txt", "b.bin" })
                Assert.Contains(AmazonS3Wrapper.Service.Client.GetACLAsync(new GetACLRequest { BucketName = Bucket, Key = key }).Result.AccessControlList.Grants,
                    g => g.Grantee.URI == "http://acs.amazonaws.com/groups/global/AllUsers" && g.Permission == S3Permission.READ);
        }

        [Fact]
        public void Import_CreatesTheAssetAndItsFileKeepsALocalCopyAndPutsTheObjectInTheBucket()
        {
            using var e = new TestEngine(start: false);
            StartApp(e, Bucket);
            Await<bool>(done => AmazonS3Wrapper.Service.CreateBucket(Bucket, (ok, b) => done(ok)));
            string png = Path.Combine(e.Root, "photo.png");
            File.WriteAllBytes(png, Png);

            // Importing a file yields an ImageAsset whose "en" entry holds the FileInfo record of
            // the stored file.
            var asset = (ImageAsset)AssetExtensions.CreateFromFile(png);
            FileInfo file = asset["en"].Get();
            // Waiting for uploads before the checks also shows the records survive a successful
            // upload, unlike in the failure test.
            Uploaded();
            Assert.Same(file, CE.Data.Get<FileInfo>(file.UID));
            Assert.Equal(Png, CE.Files.GetBytes(file.UID));
            // Keys are the FileInfo UID with the source extension under contentengine/; for UID X
            // and photo.png the key is contentengine/X.png.
            string key = "contentengine/" + file.UID + ".png";
            Assert.Equal("https://s3.amazonaws.com/" + Bucket + "/" + key, file.RemoteURL);
            // Importing the same file again returns the existing asset, while different bytes
            // below give a different file UID.
            Assert.Equal(asset.UID, AssetExtensions.CreateFromFile(png).UID);
            string other = Path.Combine(e.Root, "other.png");
            File.WriteAllBytes(other, new byte[] { 137, 80, 78, 71, 3, 2, 1 });
            FileInfo otherFile = ((ImageAsset)AssetExtensions.CreateFromFile(other))["en"].Get();
            Assert.NotEqual(file.UID, otherFile.UID);

            // Stores raw bytes as a FileInfo with no asset; the given extension ends its key.
            FileInfo notes = AssetExtensions.UploadFile(new byte[] { 7, 7 }, "notes.txt", ".txt");
            Uploaded();
            Assert.Equal(new byte[] { 7, 7 }, CE.Files.GetBytes(notes.UID));
            // Exactly three objects exist, so the repeated import uploaded nothing; both sides are
            // sorted because listing order is not relied on.
            Assert.Equal(new[] { key, "contentengine/" + otherFile.UID + ".png", "contentengine/" + notes.UID + ".txt" }.OrderBy(k => k), Keys(AmazonS3Wrapper.Service).OrderBy(k => k));
        }

        [Fact]
        public void Import_DeletesWhatItCreatedWhenTheUploadFails()
        {
            using var e = new TestEngine(start: false);
            // No bucket is created here, so uploads to this test's fresh name fail.
            StartApp(e, Bucket);
            string png = Path.Combine(e.Root, "photo.png");
            File.WriteAllBytes(png, Png);

            IPoco asset = AssetExtensions.CreateFromFile(png);
            FileInfo file = ((ImageAsset)asset)["en"].Get();
            FileInfo notes = AssetExtensions.UploadFile(new byte[] { 7 }, "notes.txt", ".txt");
            // The asset is recorded before its upload has ended.
            Assert.NotNull(CE.Data.Get<IPoco>(asset.UID));
            Uploaded();
            // Once uploads end, the asset, its file and the separately uploaded notes are all gone
            // from the repository.
            Assert.Null(CE.Data.Get<IPoco>(asset.UID));
            Assert.Null(CE.Data.Get<IPoco>(file.UID));
            Assert.Null(CE.Data.Get<IPoco>(notes.UID));
        }
    }
}
