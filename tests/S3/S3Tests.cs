/*
 * Integration tests for the S3 utility used directly against the shared local server: service
 * state, buckets, objects, uploads with ACLs, downloads, ACL editing and URLs. Most tests take
 * AmazonS3Wrapper.Service through Ready, create this test's bucket with CreateBucket and await
 * callbacks by stepping frames. Some steps bypass the utility through its Client to seed or
 * inspect the server, such as bulk puts, size sums and ACL reads. Handlers are checked on both the
 * success flag and the echoed bucket, key or folder, so an operation passes only if it reports the
 * item it was given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Model;
using UnityEngine;
using Velverix.AWS;
using Xunit;

namespace Tests.S3
{
    [Collection("moto")]
    public class S3Tests : S3TestBase
    {
        static readonly byte[] Data = Encoding.UTF8.GetBytes("hello s3");

        void CreateBucket(AmazonS3Utility s3)
        {
            // Passes only if creation succeeds and the callback names this test's bucket.
            Assert.True(Await<bool>(done => s3.CreateBucket(Bucket, (ok, name) => done(ok && name == Bucket))));
        }

        bool Upload(AmazonS3Utility s3, string key, S3CannedACL acl)
        {
            // Uploads Data with the given canned ACL; false on failure or if the callback reports
            // another key, and some callers ignore it.
            return Await<bool>(done => s3.UploadBytes(Bucket, Data, key, acl, (ok, k) => done(ok && k == key)));
        }

        static bool IsPublic(S3AccessControlList acl)
        {
            return acl.Grants.Any(g => g.Grantee.URI == "http://acs.amazonaws.com/groups/global/AllUsers" && g.Permission == S3Permission.READ);
        }

        [Fact]
        public void Utility_InitializesAndClosesButNotWhileATransferRuns()
        {
            AmazonS3Utility s3 = AmazonS3Wrapper.Service;
            Assert.Equal(EAmazonS3State.Dormant, s3.CurrentState);
            var refused = new List<string>();
            s3.ListBuckets((ok, names) => refused.Add(ok + "/" + (names == null)));
            s3.UploadBytes(Bucket, Data, "k", (ok, key) => refused.Add(ok + "/" + key));
            // While Dormant, calls are refused synchronously: both handlers have already run with
            // ok false, a null list and the requested key.
            Assert.Equal(new[] { "False/True", "False/k" }, refused);

            Ready();
            Assert.True(s3.IsInitialized);
            CreateBucket(s3);
            bool? uploaded = null;
            s3.UploadBytes(Bucket, Data, "k", (ok, key) => uploaded = ok);
            // The key is listed as in progress as soon as the upload starts.
            Assert.Contains("k", s3.FileUploadsInProgress);
            // Close is refused while a transfer runs: the state stays ReadyToUse and the upload
            // still completes.
            s3.Close();
            Assert.Equal(EAmazonS3State.ReadyToUse, s3.CurrentState);
            Until(() => uploaded.HasValue);
            Assert.True(uploaded);
            // With nothing in flight, Close returns to Dormant and clears initialization; Ready
            // then shows the service can start again.
            s3.Close();
            Assert.Equal(EAmazonS3State.Dormant, s3.CurrentState);
            Assert.False(s3.IsInitialized);
            Ready();
        }

        [Fact]
        public void Failures_AreReportedToTheHandlersAndEndTheTransfer()
        {
            AmazonS3Utility s3 = Ready();
            // Uploading to a bucket not yet created fails, and the failed key leaves the
            // in-progress set.
            Assert.False(Await<bool>(done => s3.UploadBytes(Bucket, Data, "k", (ok, k) => done(ok))));
            Assert.Empty(s3.FileUploadsInProgress);
            Assert.False(Await<bool>(done => s3.DeleteBucket(Bucket, (ok, b) => done(ok))));
            CreateBucket(s3);
            // A missing key is reported with a null stream.
            Assert.Null(Await<Stream>(done => s3.DownloadStream(Bucket, "missing", (k, stream) => done(stream))));
            // Close succeeds because every failed transfer has ended.
            s3.Close();
            Assert.Equal(EAmazonS3State.Dormant, s3.CurrentState);
        }

        [Fact]
        public void Buckets_AreListedCreatedAndDeletedWithTheirObjects()
        {
            AmazonS3Utility s3 = Ready();
            CreateBucket(s3);
            Assert.True(Upload(s3, "inside", S3CannedACL.Private));
            // More objects than one listing returns.
            Parallel.For(0, 1000, new ParallelOptions { MaxDegreeOfParallelism = 8 }, i => s3.Client.PutObjectAsync(new PutObjectRequest { BucketName = Bucket, Key = "k" + i, ContentBody = "x" }).Wait());
            Assert.Contains(Bucket, Buckets(s3));

            // S3 deletes only empty buckets, so DeleteBucket must first remove all 1001 objects,
            // more than one listing returns; the bucket listing then confirms it is gone.
            Assert.True(Await<bool>(done => s3.DeleteBucket(Bucket, (ok, name) => done(ok && name == Bucket))));
            Assert.DoesNotContain(Bucket, Buckets(s3));
        }

        [Fact]
        public void Objects_AreListedByPrefixAndDeleted()
        {
            AmazonS3Utility s3 = Ready();
            CreateBucket(s3);
            Assert.Empty(Keys(s3));
            Upload(s3, "img/a.png", S3CannedACL.Private);
            Upload(s3, "doc/b.pdf", S3CannedACL.Private);
            // The prefix filter keeps only keys under img/.
            Assert.Equal(new[] { "img/a.png" }, Keys(s3, "img/"));

            Assert.True(Await<bool>(done => s3.DeleteFile(Bucket, "img/a.png", (ok, name) => done(ok && name == "img/a.png"))));
            Assert.Equal(new[] { "doc/b.pdf" }, Keys(s3));
        }

        [Fact]
        public void Upload_BytesStreamFileAndDirectoryWithTheChosenAcl()
        {
            AmazonS3Utility s3 = Ready();
            CreateBucket(s3);
            string file = Path.Combine(Dir, "f.txt"), folder = Path.Combine(Dir, "up");
            File.WriteAllBytes(file, Data);
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "top.txt"), "top");
            File.WriteAllText(Path.Combine(folder, "sub", "deep.txt"), "deep");

            Assert.True(Upload(s3, "bytes", S3CannedACL.PublicRead));
            Assert.True(Await<bool>(done => s3.UploadStream(Bucket, new MemoryStream(Data), "stream", (ok, k) => done(ok && k == "stream"))));
            Assert.True(Await<bool>(done => s3.UploadFile(Bucket, file, "file", S3CannedACL.PublicRead, (ok, k) => done(ok && k == "file"))));
            // Passing true brings subfolders along, so deep.txt lands at dir/sub/deep.txt; the
            // callback echoes the local folder.
            Assert.True(Await<bool>(done => s3.UploadDirectory(Bucket, "dir", folder, true, null, S3CannedACL.PublicRead, (ok, d) => done(ok && d == folder))));
            // Polls the listing until all five objects appear before comparing names.
            Until(() => Keys(s3).Count == 5);
            Assert.Equal(new[] { "bytes", "dir/sub/deep.txt", "dir/top.txt", "file", "stream" }, Keys(s3).OrderBy(k => k));

            Assert.True(IsPublic(s3.Client.GetACLAsync(new GetACLRequest { BucketName = Bucket, Key = "file" }).Result.AccessControlList));
            Assert.True(IsPublic(s3.Client.GetACLAsync(new GetACLRequest { BucketName = Bucket, Key = "dir/top.txt" }).Result.AccessControlList));
            // The stream upload got no ACL and stays private, unlike the two uploaded with
            // PublicRead.
            Assert.False(IsPublic(s3.Client.GetACLAsync(new GetACLRequest { BucketName = Bucket, Key = "stream" }).Result.AccessControlList));
        }

        [Fact]
        public void Download_ToAStream()
        {
            AmazonS3Utility s3 = Ready();
            CreateBucket(s3);
            Upload(s3, "dir/a.txt", S3CannedACL.Private);

            Stream stream = null;
            Await<string>(done => s3.DownloadStream(Bucket, "dir/a.txt", (key, s) => { stream = s; done(key); }));
            Assert.Equal("hello s3", new StreamReader(stream).ReadToEnd());
        }

        static long Size(string path)
        {
            // A missing file gives -1, which never matches an expected size.
            return File.Exists(path) ? new System.IO.FileInfo(path).Length : -1;
        }

        [Fact]
        public void Transfers_CallTheirHandlerOnTheMainThreadOnceEveryFileIsWhole()
        {
            AmazonS3Utility s3 = Ready();
            CreateBucket(s3);
            int main = Thread.CurrentThread.ManagedThreadId;
            int[] sizes = { 83, 70000, 300000 };
            string up = Path.Combine(Dir, "up"), down = Path.Combine(Dir, "down"), tree = Path.Combine(Dir, "tree");
            Directory.CreateDirectory(up);
            foreach (int size in sizes)
            {
                File.WriteAllBytes(Path.Combine(up, size + ".bin"), new byte[size]);
            }
            Func<bool> onMain = () => Thread.CurrentThread.ManagedThreadId == main;
            // True only when the stored sizes add up to the local total, 83 + 70000 + 300000 =
            // 370083, so every file is whole on the server.
            Func<bool> onServer = () => s3.Client.ListObjectsV2Async(new ListObjectsV2Request { BucketName = Bucket }).Result.S3Objects.Sum(o => o.Size) == sizes.Sum();

            // A second start of a running transfer is refused and leaves the first to report its end.
            int refused = 0;
            S3UploadEventHandler refuse = (ok, k) => refused += ok ? 0 : 1;
            // The second call repeats the same transfer while the first runs; it must be refused,
            // counted by refuse, and the first still reports success.
            Assert.True(Await<bool>(done => { s3.UploadDirectory(Bucket, "dir", up, false, null, (ok, d) => done(ok && onMain() && onServer())); s3.UploadDirectory(Bucket, "dir", up, false, null, (ok, d) => refuse(ok, d)); }));
            string one = Path.Combine(up, "83.bin");
            Assert.True(Await<bool>(done => { s3.UploadFile(Bucket, one, "one", (ok, k) => done(ok)); s3.UploadFile(Bucket, one, "one", refuse); }));
            foreach (int size in sizes)
            {
                string file = Path.Combine(down, size + ".bin");
                // Each download is paired with an identical refused one, and the first must report
                // only after the file has its full size.
                Assert.True(Await<bool>(done => { s3.DownloadFile(Bucket, "dir/" + size + ".bin", file, (ok, key) => done(ok && onMain() && Size(file) == size)); s3.DownloadFile(Bucket, "dir/" + size + ".bin", file, (ok, key) => refuse(ok, key)); }));
            }
            // One directory upload, one file upload and three downloads were each refused once: 1
            // + 1 + 3 = 5.
            Assert.Equal(5, refused);
            // Keys under dir are written straight into tree, so dir/83.bin lands at tree/83.bin.
            Assert.True(Await<bool>(done => s3.DownloadDirectory(Bucket, "dir", tree, true, (ok, d) => done(ok && onMain() && sizes.All(size => Size(Path.Combine(tree, size + ".bin")) == size)))));
            Assert.False(Await<bool>(done => s3.DownloadFile(Bucket, "missing", Path.Combine(Dir, "missing"), (ok, key) => done(ok))));
            // The failed download of a missing key also leaves the in-progress set.
            Assert.Empty(s3.FileDownloadsInProgress);
        }

        [Fact]
        public void Acl_IsSetAndRead()
        {
            AmazonS3Utility s3 = Ready();
            CreateBucket(s3);
            Upload(s3, "k", S3CannedACL.Private);
            S3AccessControlList acl = null;
            // Fetches the ACL and reports whether it grants public read; a failed GetACL gives
            // false.
            Func<bool> read = () => Await<bool>(done => s3.GetACL(Bucket, "k", (ok, key, list) => { acl = list; done(ok); })) && IsPublic(acl);
            Assert.False(read());

            Assert.True(Await<bool>(done => s3.SetACL(Bucket, "k", S3CannedACL.PublicRead, (ok, key) => done(ok && key == "k"))));
            Assert.True(read());
            // Grants to the all-users group carry a URI while owner grants do not, so this strips
            // the public grant and keeps the owner's.
            acl.Grants.RemoveAll(g => g.Grantee.URI != null);
            // Writing the edited list back makes the object private again.
            Assert.True(Await<bool>(done => s3.SetFileACL(Bucket, "k", acl, (ok, key) => done(ok))));
            Assert.False(read());
        }

        [Fact]
        public void Urls_PresignedOneFetchesTheObjectUnsignedOneIsBuiltFromBucketAndKey()
        {
            AmazonS3Utility s3 = Ready();
            CreateBucket(s3);
            Upload(s3, "page.html", S3CannedACL.Private);
            // A failed call or a different key yields a null URL, which fails the Contains check
            // below.
            string url = Await<string>(done => s3.GetPreSignedURL(Bucket, "page.html", 15, (ok, key, u) => done(ok && key == "page.html" ? u : null)));

            // The presigned URL is path style: bucket, then key, then the query holding the
            // signature.
            Assert.Contains("/" + Bucket + "/page.html?", url);
            // The local server has no TLS: the same signed URL over plain http.
            var fetched = new HttpClient().GetByteArrayAsync(url.Replace("https://", "http://")).Result;
            Assert.Equal(Data, fetched);
            // The unsigned URL is built from bucket and key alone in virtual-hosted form, ignoring
            // the local endpoint.
            Assert.Equal("https://" + Bucket + ".s3.amazonaws.com/page.html", s3.GetUnsignedUrl(Bucket, "page.html"));
        }
    }
}
