/*
 * Sets up the content engine for a Unity app and opens its first page. InitializeContentEngine
 * builds everything once: it loads stored pocos from a JSON file store, creates a shared repo and
 * a two-directory file cache, publishes them as CE singletons, installs the static query cache and
 * initializes the repo with it. In the editor only, it also starts a continuous file sync over
 * every channel from GetChannelsToPull and GetChannelsToPush. Navigation starts on the idle page.
 */
using ContentEngine.App;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Queries;
using ContentEngine.Services.Navigation;
using ContentEngine.Services.Sync;
using System;
using System.IO;
using UnityEngine;
using PELVENIX;

public class App : V3App
{
    #region Properties

    /// <summary>
    /// Typed view over the base Config; the getter throws InvalidCastException if base.Config holds
    /// an AppConfigBase of another type.
    /// </summary>
    public new AppConfig Config
    {
        get { return (AppConfig)base.Config; }
        private set { base.Config = value; }
    }

    #endregion

    #region V3App Implementation

    public override Type GetConfigType()
    {
        return typeof(AppConfig);
    }

    public override INavigationMap CreateMap(IRepo<IPoco, Guid> repo)
    {
        return new Client.Navigation.NavigationMap(repo);
    }

	public override void InitializeContentEngine(AppConfigBase c)
	{
		// Only the first call builds anything; once CE.Data is set, later calls return without
		// touching the existing stores.
		if (CE.Data == null)
		{
			AppConfig config = (AppConfig)c;

			string streamingAssets = Path.Combine(Application.streamingAssetsPath, "contentengine/");
			string persistentData = Path.Combine(Application.persistentDataPath, "contentengine/");
			
			Debug.Log("Initializing ContentEngine on " + persistentData);

			CE.CurrentLang = "en";

			// setup a user data store
			var fileStore = new FileSystemJSONStore(new UnityFileHandler("contentengine"));
			fileStore.Open();
			var pocos = fileStore.Load();
			Debug.Log("Found " + pocos.Count + " pocos.");

			// setup a general shared repo
			var repo = new StandardRepo();

			// setup some file caches
			FileSystemFileCacheHandler fileSystemCache = null;
			// The persistent assets directory is writable and watched for changes. The streaming
			// assets directory is read-only and listed from the shell manifest. Each manifest
			// entry is joined to streamingAssetsPath by plain concatenation, so the entry must
			// carry its own leading separator.
			fileSystemCache = new FileSystemFileCacheHandler(
				new FileSystemFileCacheHandler.SourceDirectory
				{
					DirectoryPath = Path.Combine(persistentData, "assets/"),
					ListenForEvents = true
				},
				new FileSystemFileCacheHandler.SourceDirectory
				{
					DirectoryPath = Path.Combine(streamingAssets, "assets/"),
					ListenForEvents = false,
					ReadOnly = true,
					ManualPaths = Array.ConvertAll(Shell.Instance.StreamingAssetsManifest, p => Application.streamingAssetsPath + p)
				}
			);



			// set out singletons
			CE.Data = repo;
			// CE.Data must be set before the syncer below, which reads it. ActiveCache must be
			// assigned before repo.Initialize, which is handed that static value.
			CE.Files = fileSystemCache;
			// imported assets (AssetExtensions) are uploaded with the app's S3 settings
			ContentEngine.Unity.S3Uploader.Init(config.S3Bucket, config.S3AccessKey, config.S3SecretKey);

			// setup the static "active cache"
			ContentEngine.Core.Queries.QueryBase<ContentEngine.Core.Interfaces.IPoco>.ActiveCache = new StandardCache(repo, fileStore);

			// initialize our new cache	with our repo and our data store
			repo.Initialize(QueryBase<IPoco>.ActiveCache);

			// enable the syncer (only in the editor)
			if (UnityEngine.Application.isEditor)
			{
				bool isContinuous = true;
				// Downloads in progress are staged inside the writable assets directory that the
				// file cache reads.
				repo.Syncer = new FileSyncer(new FileInfoHandler(CE.Data, CE.Events), fileSystemCache, Path.Combine(persistentData, "assets/active_downloads/"));
				repo.Syncer.SyncLog += Syncer_SyncLog;
				repo.Syncer.Sync(new SyncParams()
				{
					IsContinuous = isContinuous,
					SyncGatewayURL = string.Empty,
					LoginUser = string.Empty,
					LoginPass = string.Empty,
					TagsToPull = GetChannelsToPull(),
					TagsToPush = GetChannelsToPush()
				});
			}
		}
	}

    protected void GenerateInitialData()
    {
    }

	protected override void LoadInitialPages()
	{
		Navigate(new PageRequest("IdlePage", null));
	}

	private void Syncer_SyncLog(string obj)
    {
        Debug.Log("App sync: " + obj);
    }

	#endregion

	#region Channels

	public override string[] GetChannelsToPull()
	{
		return new string[] { "*" };
	}

	public override string[] GetChannelsToPush()
	{
		return new string[] { "*" };
	}

	#endregion

	#region IApp

	public override void Init()
	{
	}

	#endregion
}
