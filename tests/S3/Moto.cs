/*
 * Provides the local S3 endpoint and the per-test setup that every S3 test class shares. Moto
 * starts moto_server once for the collection, waits until its port accepts connections and points
 * the SDK at it through an environment variable, which Dispose clears before stopping the process.
 * S3TestBase resets Host before and after each test, gives each test its own bucket name and data
 * folder, and offers helpers that step frames until asynchronous callbacks have run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Velverix.AWS;
using Xunit;

namespace Tests.S3
{
    // A local S3 server (moto_server) on a free port of 127.0.0.1; the SDK reaches it through AWS_ENDPOINT_URL_S3.
    public sealed class Moto : IDisposable
    {
        readonly Process m_Server;

        public Moto()
        {
            // Binding port 0 makes the OS choose a free port; the listener is stopped at once so
            // moto_server can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_Server = Process.Start(new ProcessStartInfo("moto_server", "-H 127.0.0.1 -p " + port) { RedirectStandardOutput = true, RedirectStandardError = true });
            // The handlers discard every line; together with the Begin…ReadLine calls they keep
            // both redirected pipes drained so the server cannot block on a full buffer.
            m_Server.OutputDataReceived += (s, e) => { };
            m_Server.ErrorDataReceived += (s, e) => { };
            m_Server.BeginOutputReadLine();
            m_Server.BeginErrorReadLine();
            // Polls every 100 ms for up to 30 seconds; a refused connection throws SocketException
            // and is retried unless the deadline has passed or the process has exited.
            for (var end = DateTime.UtcNow.AddSeconds(30); ; Thread.Sleep(100))
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { if (DateTime.UtcNow > end || m_Server.HasExited) throw new Exception("moto_server did not start"); }
            }
            // Set only after the server answers, so no client is pointed at a port nobody listens
            // on yet.
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", "http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            // Cleared first so clients created later are not aimed at the stopped server.
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", null);
            if (!m_Server.HasExited) m_Server.Kill();
            m_Server.WaitForExit(5000);
        }
    }

    /// <summary>
    /// Binds the name used by [Collection("moto")] to the Moto fixture, so xunit creates one server
    /// for all classes in that collection and disposes it after the last.
    /// </summary>
    [CollectionDefinition("moto")]
    public class MotoCollection : ICollectionFixture<Moto> { }

    // Each test starts on a fresh engine with its own bucket name and data folder.
    public abstract class S3TestBase : IDisposable
    {
        /// <summary>
        /// A "b" plus 12 hex digits gives a lowercase 13-character name starting with a letter,
        /// valid as an S3 bucket name.
        /// </summary>
        protected readonly string Bucket = "b" + Guid.NewGuid().ToString("N").Substring(0, 12);
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "s3-" + Guid.NewGuid().ToString("N"));

        protected S3TestBase()
        {
            Host.Reset();
            Directory.CreateDirectory(Dir);
            // Redirects the engine's persistent files into this test's temporary folder.
            Application.persistentDataPath = Dir;
        }

        /// <summary>
        /// Initializes the shared service with fixed test credentials and fails here, not at a
        /// later call, if it did not reach ReadyToUse.
        /// </summary>
        protected static AmazonS3Utility Ready()
        {
            AmazonS3Utility s3 = AmazonS3Wrapper.Service;
            s3.Initialize("test-key", "test-secret", EAWSRegion.USEast1);
            Assert.Equal(EAmazonS3State.ReadyToUse, s3.CurrentState);
            return s3;
        }

        // Runs frames (callbacks arrive on the main thread) until done holds.
        protected static void Until(Func<bool> done)
        {
            // Sleeps 5 ms between frames, advances Host by 1/30 s per frame and fails with "timed
            // out" after 30 seconds.
            for (var end = DateTime.UtcNow.AddSeconds(30); !done(); Thread.Sleep(5))
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Host.Step(1f / 30);
            }
        }

        // Runs frames until the callback handed to start has been called; returns its argument.
        protected static T Await<T>(Action<Action<T>> start)
        {
            bool called = false;
            T result = default;
            // The callback only records its argument; if start calls it synchronously, Until
            // returns without stepping a frame.
            start(r => { result = r; called = true; });
            Until(() => called);
            return result;
        }

        protected System.Collections.Generic.List<string> Keys(AmazonS3Utility s3, string prefix = null)
        {
            System.Collections.Generic.List<string> keys = null;
            // A null prefix lists every key; the ok flag is discarded, so a failed listing yields
            // whatever the callback passed.
            Await<bool>(done => s3.ListObjectsInBucket(Bucket, prefix, (ok, b, list) => { keys = list; done(ok); }));
            return keys;
        }

        protected static System.Collections.Generic.List<string> Buckets(AmazonS3Utility s3)
        {
            System.Collections.Generic.List<string> names = null;
            Await<bool>(done => s3.ListBuckets((ok, list) => { names = list; done(ok); }));
            return names;
        }

        public void Dispose()
        {
            Host.Reset();
            // An IOException while deleting the folder is ignored so cleanup cannot fail the test.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
