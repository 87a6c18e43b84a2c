/*
 * Builds the content engine in a unique temp folder, pointing Unity's persistent and streaming
 * paths into it. Start then wires a JSON store, a StandardRepo and a two-source file cache into
 * the static CE fields and QueryBase's ActiveCache. Restart disposes the repo and runs Start again
 * over the same folders, and Dispose clears those statics and deletes the folder.
 */
using System;
using System.IO;
using ContentEngine.App;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Queries;
using ContentEngine.Services.Sync;

namespace Tests.ContentEngine
{
    // The content engine joined as App.InitializeContentEngine joins it, over a fresh temp folder.
    public sealed class TestEngine : IDisposable
    {
        public readonly string Root;
        public FileSystemJSONStore Store;
        public StandardRepo Repo;
        public FileSystemFileCacheHandler Files;

        public TestEngine(bool start = true)
        {
            Root = Path.Combine(Path.GetTempPath(), "ce-" + Guid.NewGuid().ToString("N"));
            UnityEngine.Application.persistentDataPath = Path.Combine(Root, "persistent");
            UnityEngine.Application.streamingAssetsPath = Path.Combine(Root, "streaming");
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
            // Passing start: false lets a test lay out files before the engine reads the folders.
            if (start) Start();
        }

        public string PersistentData => Path.Combine(UnityEngine.Application.persistentDataPath, "contentengine/");
        public string StreamingAssets => Path.Combine(UnityEngine.Application.streamingAssetsPath, "contentengine/");

        public void Start(params string[] manualPaths)
        {
            // Every start resets CurrentLang to "en", so tests that need the default language
            // clear it afterwards.
            CE.CurrentLang = "en";
            Store = new FileSystemJSONStore(new UnityFileHandler("contentengine"));
            Store.Open();
            Repo = new StandardRepo();
            // The persistent source is writable and listens for events; the streaming one is
            // read-only and also takes the manual paths.
            Files = new FileSystemFileCacheHandler(
                new FileSystemFileCacheHandler.SourceDirectory { DirectoryPath = Path.Combine(PersistentData, "assets/"), ListenForEvents = true },
                new FileSystemFileCacheHandler.SourceDirectory { DirectoryPath = Path.Combine(StreamingAssets, "assets/"), ListenForEvents = false, ReadOnly = true, ManualPaths = manualPaths });
            CE.Data = Repo;
            CE.Files = Files;
            // The cache is set before Initialize, since references resolve through ActiveCache.
            QueryBase<IPoco>.ActiveCache = new StandardCache(Repo, Store);
            Repo.Initialize(QueryBase<IPoco>.ActiveCache);
        }

        public FileSyncer AttachSyncer()
        {
            Repo.Syncer = new FileSyncer(new FileInfoHandler(CE.Data, CE.Events), Files, Path.Combine(PersistentData, "assets/active_downloads/"));
            return (FileSyncer)Repo.Syncer;
        }

        // As V3App.End then a new InitializeContentEngine over the same folders.
        public void Restart()
        {
            // Start then builds a new store and repo over the same folder.
            Repo.Dispose();
            CE.Data = null;
            Start();
        }

        public void Dispose()
        {
            Repo.Dispose();
            CE.Data = null;
            CE.Files = null;
            QueryBase<IPoco>.ActiveCache = null;
            // An IOException during cleanup doesn't fail the test.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
