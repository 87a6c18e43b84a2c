/*
 * Tests for the file cache, for the sync that brings remote files into it and for a group of
 * syncables. The cache test places a bundled file in streaming assets before the engine starts,
 * then puts, replaces, restarts and removes files while watching the cache's events and paths. The
 * sync tests serve bytes from a local HttpListener made by Serve, add FileInfo records to the
 * repository and block in SyncAndWait until the sync finishes. Syncer is an ISyncable that
 * finishes or fails as soon as it runs, used to check how SyncableGroup handles a failing child.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ContentEngine.App;
using ContentEngine.Core.Interfaces;
using ContentEngine.Services.Sync;
using Xunit;
using FileInfo = ContentEngine.Core.Assets.FileInfo;

namespace Tests.ContentEngine
{
    public class FileTests
    {
        [Fact]
        public void FileCache_PutsGetsReplacesAndRemovesFilesOverAWritableAndAReadOnlyRoot()
        {
            // Created unstarted so that the bundled file, named by UID and revision, is on disk
            // before Start.
            using var e = new TestEngine(start: false);
            Guid bundled = Guid.NewGuid(), photo = Guid.NewGuid(), rev1 = Guid.NewGuid(), rev2 = Guid.NewGuid();
            var bundledPath = Path.Combine(e.StreamingAssets, "assets", "mp4", bundled + "__" + rev1 + ".mp4");
            Directory.CreateDirectory(Path.GetDirectoryName(bundledPath));
            File.WriteAllBytes(bundledPath, new byte[] { 9, 9 });
            var source = Path.Combine(e.Root, "photo.png");
            File.WriteAllBytes(source, new byte[] { 1, 2, 3 });
            e.Start(bundledPath);
            var events = new ConcurrentQueue<string>();
            e.Files.Changed += r => events.Enqueue("Changed");
            e.Files.Removed += r => events.Enqueue("Removed");
            int added = 0;
            e.Files.Added += r => Interlocked.Increment(ref added);

            Assert.Equal(".mp4", e.Files.Get(bundled).Value.extension);
            Assert.Equal(new byte[] { 9, 9 }, e.Files.GetBytes(bundled));
            bool done = false;
            // The callback has already reported success when Put returns, but Added arrives later,
            // hence the sleep.
            e.Files.Put(source, photo, rev1, ok => done = ok);
            Assert.True(done);
            Thread.Sleep(500);
            Assert.Equal(1, added);
            Assert.Equal(new byte[] { 1, 2, 3 }, e.Files.GetBytes(photo));
            var first = e.Files.Get(photo).Value;
            // Put files go under persistent data in assets/png, not under the read-only streaming
            // assets.
            Assert.StartsWith(Path.Combine(e.PersistentData, "assets", "png"), first.path);
            // A new revision replaces the old one: the earlier file is deleted, and the cache
            // still holds two entries.
            e.Files.PutBytes(new byte[] { 4 }, ".png", photo, rev2, null);
            Assert.False(File.Exists(first.path));
            Assert.Equal(rev2, e.Files.Get(photo).Value.revID);
            Assert.Equal(2, e.Files.GetAll().Count);

            // The put file survives the restart, while the bundled file is no longer found.
            e.Restart();
            Assert.Equal(new byte[] { 4 }, e.Files.GetBytes(photo));
            Assert.Null(e.Files.Get(bundled));
            e.Files.Removed += r => events.Enqueue("Removed");
            // Remove reports true only for an entry that exists, so the second call gives false.
            Assert.True(e.Files.Remove(photo));
            Assert.False(e.Files.Remove(photo));
            Assert.Null(e.Files.GetBytes(photo));
            // Distinct makes the check independent of how many handlers fired.
            Assert.Equal(new[] { "Changed", "Removed" }, events.Distinct());

            // A handler given only a directory path stores files in a folder named after the
            // extension; a read-only source whose directory is missing throws at once.
            var bare = new FileSystemFileCacheHandler(new FileSystemFileCacheHandler.SourceDirectory { DirectoryPath = Path.Combine(e.Root, "bare") });
            bare.PutBytes(new byte[] { 5 }, ".png", photo, rev1, null);
            Assert.StartsWith(Path.Combine(e.Root, "bare", "png"), bare.Get(photo).Value.path);
            Assert.Throws<DirectoryNotFoundException>(() => new FileSystemFileCacheHandler(new FileSystemFileCacheHandler.SourceDirectory { DirectoryPath = Path.Combine(e.Root, "none/"), ReadOnly = true }));
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        // Serves body at url; with a gate, each answer waits until the gate is set.
        internal static HttpListener Serve(byte[] body, out string url, ManualResetEventSlim gate = null)
        {
            // Port 0 lets the OS pick a free port; the probe is stopped so the HttpListener can
            // bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            // Every request gets the same body. When the listener is disposed, GetContextAsync
            // throws and the loop ends.
            Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        var c = await http.GetContextAsync();
                        gate?.Wait();
                        c.Response.OutputStream.Write(body, 0, body.Length);
                        c.Response.Close();
                    }
                }
                catch (Exception) { }
            });
            url = "http://127.0.0.1:" + port + "/";
            return http;
        }

        static FileInfo AddFileInfo(TestEngine e, string url, long bytes)
        {
            // The extension comes from the URL, so "b.mp4" gives ".mp4"; a null URL gives a null
            // extension.
            var info = new FileInfo { UID = Guid.NewGuid(), Revision = Guid.NewGuid(), RemoteURL = url, Bytes = bytes, Extension = Path.GetExtension(url) };
            e.Repo.Add(info);
            return info;
        }

        static void SyncAndWait(TestEngine e, ConcurrentQueue<float> progress)
        {
            var finished = new ManualResetEventSlim();
            // Both handlers are hooked before Sync starts; if the sync does not finish within 20
            // s, the test fails.
            e.Repo.SyncProgress += progress.Enqueue;
            e.Repo.SyncFinished += finished.Set;
            e.Repo.Sync(new SyncParams());
            Assert.True(finished.Wait(20000));
        }

        [Fact]
        public void FileSync_BringsRemoteFilesIntoTheFileCache()
        {
            using var e = new TestEngine();
            using var http = Serve(new byte[] { 4, 5, 6, 7 }, out var url);
            var localSource = Path.Combine(e.Root, "a.png");
            File.WriteAllBytes(localSource, new byte[] { 1, 2, 3 });
            var local = AddFileInfo(e, localSource, 3);
            var remote = AddFileInfo(e, url + "b.mp4", 4);
            e.AttachSyncer();
            var progress = new ConcurrentQueue<float>();

            SyncAndWait(e, progress);

            // The local path is copied into the cache and the URL is downloaded, with progress
            // reaching 100.
            Assert.Equal(new byte[] { 1, 2, 3 }, e.Files.GetBytes(local.UID));
            Assert.Equal(new byte[] { 4, 5, 6, 7 }, e.Files.GetBytes(remote.UID));
            Assert.Equal(remote.Revision, e.Files.Get(remote.UID).Value.revID);
            Assert.Equal(100f, progress.Max());
            Assert.False(e.Repo.IsSyncActive);
        }

        [Fact]
        public void FileSync_KeepsCurrentFilesDropsOrphansRejectsShortDownloadsAndSkipsFilesWithNoURL()
        {
            using var e = new TestEngine();
            using var http = Serve(new byte[] { 1, 2 }, out var url);
            var current = AddFileInfo(e, url + "current.png", 2);
            // Already cached at its current revision, so sync keeps the byte 7 and does not fetch
            // the served 1 and 2.
            e.Files.PutBytes(new byte[] { 7 }, ".png", current.UID, current.Revision, null);
            var orphan = Guid.NewGuid();
            e.Files.PutBytes(new byte[] { 8 }, ".png", orphan, Guid.NewGuid(), null);
            // The server sends 2 bytes but the record declares 5, so the download is rejected.
            var wrongSize = AddFileInfo(e, url + "big.png", 5);
            // With no URL the record is skipped and nothing is cached.
            var notUploaded = AddFileInfo(e, null, 3);
            using var cut = new TcpListener(IPAddress.Loopback, 0);
            cut.Start();
            // Reads the request once, then declares 9 bytes, sends only "ab" and closes, so the
            // download comes up short.
            Task.Run(() => { using var c = cut.AcceptTcpClient(); c.GetStream().Read(new byte[4096]); c.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 9\r\n\r\nab")); });
            var dropped = AddFileInfo(e, "http://127.0.0.1:" + ((IPEndPoint)cut.LocalEndpoint).Port + "/cut.png", 9);
            e.AttachSyncer();

            SyncAndWait(e, new ConcurrentQueue<float>());

            Assert.Equal(new byte[] { 7 }, e.Files.GetBytes(current.UID));
            // The orphan has no FileInfo in the repository, so sync removes it from the cache.
            Assert.Null(e.Files.Get(orphan));
            Assert.Null(e.Files.Get(wrongSize.UID));
            Assert.Null(e.Files.Get(notUploaded.UID));
            Assert.Null(e.Files.Get(dropped.UID));
        }

        sealed class Syncer : ISyncable
        {
            public event Action SyncStarted, SyncFailed, SyncFinished;
            /// <summary>
            /// Progress and log events ignore subscribers; Sync raises its other events
            /// synchronously and counts each run.
            /// </summary>
            public event Action<float> SyncProgress { add { } remove { } }
            public event Action<string> SyncLog { add { } remove { } }
            public bool IsSyncActive => false;
            public float SyncPercentComplete => 0;
            public bool Fails;
            public int Runs;
            public void Sync(SyncParams p) { Runs++; SyncStarted(); if (Fails) SyncFailed(); else SyncFinished(); }
            public void CancelSync() { }
        }

        [Fact]
        public void SyncGroup_AChildsFailureEndsTheGroupAsFailed()
        {
            var failing = new Syncer { Fails = true };
            var next = new Syncer();
            // The failing child ends the group with only "failed", and the next child never runs.
            var group = new SyncableGroup(false, failing, next);
            var ends = new List<string>();
            group.SyncFinished += () => ends.Add("finished");
            group.SyncFailed += () => ends.Add("failed");

            group.Sync(new SyncParams());

            Assert.Equal(new[] { "failed" }, ends);
            Assert.Equal(0, next.Runs);
        }
    }
}
