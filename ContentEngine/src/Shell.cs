/*
 * Boots the application: a single Shell reads the StreamingAssets manifest, copies bundled files
 * into local storage, then creates and initializes one app per AppContainer in the scene.
 * DoLoadShell compares the shipped manifest with a local manifest.txt and, when they differ,
 * replaces the config file, optionally clears old content data, and copies each listed file.
 * RefreshContainers collects containers, creating a default one if the scene has none, and ends
 * apps whose containers are gone. LoadApp then instantiates each container's app prefab and waits
 * for its init. The first app loaded becomes DefaultApp, and the default config is loaded or
 * created lazily from a JSON file.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Newtonsoft.Json;


using FullInspector;

using PELVENIX.Async;

public class Shell : BaseBehavior {
	public GoogleAnalyticsV4 googleAnalytics;
	/// <summary>
	/// One app per container; filled by DoLoadApp and searched by ResetApp to find an app's
	/// container.
	/// </summary>
	Dictionary<AppContainer, V3App> Apps;
	public string[] StreamingAssetsManifest;

	/// <summary>
	/// Held weakly, so this static does not keep the app object reachable; the getter gives null
	/// once the target has been collected.
	/// </summary>
	static System.WeakReference _defaultApp;
	public static V3App DefaultApp {
		get {
			return (_defaultApp != null && _defaultApp.Target != null) ? (V3App)_defaultApp.Target : null;
		}
		private set {
			// Only takes effect when no live default app is held, so the first app set stays until
			// it is collected.
			if(_defaultApp == null || _defaultApp.Target == null) {
				_defaultApp = new System.WeakReference(value);
			}
		}
	}

	static GameObject _defaultAppPrefab;
	static GameObject DefaultAppPrefab {
		get {
			// Loaded from Resources once and cached; Unity's null check also treats a destroyed
			// prefab as missing.
			if(_defaultAppPrefab == null) {
				_defaultAppPrefab = (GameObject)Resources.Load("App", typeof(GameObject));
			}
			return _defaultAppPrefab;
		}
	}
	static AppConfigBase _defaultAppConfig;
	[InspectorSkipInheritance]
	[ShowInInspector]
	[InspectorOrder(50)]
	static AppConfigBase DefaultAppConfig {
		get {
			if(_defaultAppConfig == null) {
				// The config type comes from the app prefab, so the JSON is read into the type
				// that app expects.
				System.Type configType = DefaultAppPrefab.GetComponent<V3App>().GetConfigType();
				string path = "/config/App_config.json";
				if(UnifiedIO.File.Exists(path)) { //load file
					_defaultAppConfig = (AppConfigBase)JsonConvert.DeserializeObject(UnifiedIO.File.ReadText(path), configType);
				} else { //create config from prefab
					_defaultAppConfig = (AppConfigBase)System.Activator.CreateInstance(configType);
					// A fresh default instance is written to the same path, creating the config
					// directory first, so the next read loads it from disk.
					if(!UnifiedIO.Directory.Exists("config")) UnifiedIO.Directory.Create("config");
					UnifiedIO.File.WriteText(path, JsonConvert.SerializeObject(_defaultAppConfig));
				}
			}
			return _defaultAppConfig;
		}
		set {
			string configPath = "/config/App_config.json";
			// Serialized now on the caller's thread, so the scheduled write stores the value as it
			// was when set; a null value deletes the file instead.
			string json = value != null ? JsonConvert.SerializeObject(value) : null;
			// Scheduled under a fixed name with a half-second delay, while the in-memory value
			// below changes at once, before the file is written.
			RunOnMainThread.Instance.Schedule(delegate() {
				if(json != null) {
					UnifiedIO.File.WriteText(configPath, json);
				} else {
					UnifiedIO.File.Delete(configPath);
				}
			}, "saveDefaultAppConfig", 0.5f); //Minimize save writes, but always save
			_defaultAppConfig = value;
		}
	}

	void RefreshContainers() {
		if(Apps == null) {
			Apps = new Dictionary<AppContainer, V3App>();
		}
		// With no containers in the scene, a full-screen 2D container using the default app prefab
		// is created so at least one app loads.
		appContainers = FindObjectsOfType<AppContainer>();
		if(appContainers.Length == 0) {
			//create one
			GameObject g = new GameObject();
			g.name = "Default App Container";
			AppContainer c = g.AddComponent<AppContainer>();
			c.Is3D = false;
			c.UseFixedResolution = false;
			c.ScreenViewPort = new Rect(0,0,1,1);
			c.V3AppPrefab = DefaultAppPrefab;
			appContainers = new AppContainer[] { c };
		}

		//remove dead containers
		AppContainer[] toRemove = Apps.Where(kvp => !appContainers.Contains(kvp.Key)).Select(kvp => kvp.Key).ToArray();
		for (int i = 0; i < toRemove.Length; i++) {
			EndApp(Apps[toRemove[i]]);
			Apps.Remove(toRemove[i]);
		}
	}

	private void LoadApp(AppContainer c) {
		StartCoroutine(DoLoadApp(c));
	}

	private IEnumerator DoLoadApp(AppContainer c) {
		// A container without a prefab gets no app.
		GameObject appPrefab = c.V3AppPrefab;
		if(appPrefab != null) {
			GameObject appGO = GameObject.Instantiate(appPrefab);
			V3App app = appGO.GetComponent <V3App>();
			app.googleAnalytics = googleAnalytics;
			// Registered before init so ResetApp and RefreshContainers can find the app while it
			// is still initializing.
			Apps[c] = app; //id by container
			c.AttachApp(app);
			app.transform.parent = this.transform;
			appGO.name = appPrefab.name + " (attached to "+c.name+")";

			// A container's own config takes precedence over the shared default.
			AppConfigBase config = c.UseCustomConfig ? c.CustomConfig : DefaultAppConfig;

			// The prefab must contain this child, since its active state is set from the config
			// after init without a null check.
			Transform devControls = appGO.transform.FindChild("DevelopmentControls");

			// Waits for the app's own init before the debug panel is shown or hidden and before
			// the app can become the default.
			yield return StartCoroutine(app.DoShellInit(this, c, config));

			devControls.gameObject.SetActive(config.ShowDebugPanel);

			if (DefaultApp == null) {
				DefaultApp = app;
			}
		}
	}

	public void ResetApp(V3App app) {
		//find container
		AppContainer theContainer = null;
		foreach(KeyValuePair<AppContainer, V3App> kvp in Apps) {
			if(kvp.Value == app) {
				theContainer = kvp.Key;
				break;
			}
		}

		if(theContainer != null) {
			EndApp(app);
			// LoadApp overwrites the container's entry in Apps with the new instance.
			LoadApp(theContainer);
		}
	}

	void EndApp(V3App app) {
		app.End();
		// The app's canvases were moved into its container at init, so they are destroyed with it.
		if(app.Renderers != null) foreach(Behaviour r in app.Renderers.Values) DestroyImmediate(r.gameObject);
		DestroyImmediate(app.gameObject);
	}

	private IEnumerator DoLoadShell() {
		string path = Application.streamingAssetsPath;
		string base_url = path;
		Debug.Log ("Checking streaming assets manifest "+path+"/manifest.txt");
		WWW manifestWWW = new WWW(base_url +"/manifest.txt");
		yield return manifestWWW;
		// One path per line, with blank lines dropped and surrounding whitespace trimmed.
		StreamingAssetsManifest = manifestWWW.text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();

		//Check if files have changed
		if(string.IsNullOrEmpty(manifestWWW.error)) {
			// Compares the raw text, not the trimmed list, with the saved manifest.txt; any
			// difference, including a missing local copy, triggers the full copy below.
			bool manifestMatches = false;
			if(UnifiedIO.File.Exists("manifest.txt")) {
				string manifestString = UnifiedIO.File.ReadText("manifest.txt");
				if(manifestString == manifestWWW.text) {
					manifestMatches = true;
				}
			}

			if(!manifestMatches) {
				//Save app config:
				WWW configWWW = new WWW(base_url +"/config/App_config.json");
				yield return configWWW;
				if(string.IsNullOrEmpty(configWWW.error)) {
					if(!UnifiedIO.Directory.Exists("config")) {
						UnifiedIO.Directory.Create("config");
					}
					UnifiedIO.File.WriteText("config/App_config.json", configWWW.text);
				}

				// Read after the config file is replaced above, so unless the config was already
				// cached, this flag comes from the shipped file.
				if(DefaultAppConfig.ReplaceDataOnAppUpdate) {
					Debug.Log("StreamingAssets manifest doesn't match. Resetting contentengine data (besides assets).");
					string ceDir = "contentengine";
					string assetsDir = "contentengine/assets";
					UnityFileHandler ufh = new UnityFileHandler(ceDir);
					string[] existing = ufh.GetExistingPaths();
					foreach(string e in existing) {
						// Deletes every content file except those under contentengine/assets and
						// any App_config.json.
						if(!e.StartsWith(assetsDir) && !e.EndsWith("App_config.json")) {
							UnifiedIO.File.Delete(e);
						}
					}
				}

				Debug.Log ("Copying streaming assets files over.");
				string[] pagesToCopy = StreamingAssetsManifest;
				Debug.Log(pagesToCopy.Length+" files to copy.");
				foreach(string page in pagesToCopy) {
					string pageLwr = page.ToLower();
					if(pageLwr.EndsWith(".avi") || pageLwr.EndsWith(".mov") || pageLwr.EndsWith(".pdf")) {
						//these are huge files and are skipped
						continue;
					}
					string toLoad = path + page;
					string loadTo = page;
					// Strips one leading separator so the path is relative to local storage, then
					// turns all backslashes into forward slashes.
					if (loadTo.StartsWith ("/") || page.StartsWith ("\\")) {
						loadTo = page.Substring (1);
					}
					toLoad = toLoad.Replace ("\\", "/");
					loadTo = loadTo.Replace ("\\", "/");
					WWW pageWWW = new WWW (toLoad);
					yield return pageWWW;
					if(string.IsNullOrEmpty(pageWWW.error)) {

						// The downloaded bytes are written out in 32 KB chunks after the parent
						// directory has been created.
						Stream memStream = new MemoryStream(pageWWW.bytes);

						string parentDir = Path.GetDirectoryName(loadTo);
						if(!UnifiedIO.Directory.Exists(parentDir)) { //make sure it exists
							UnifiedIO.Directory.Create(parentDir);
						}

						using(Stream file = UnifiedIO.File.GetWriteStream(loadTo)) {
							byte[] buffer = new byte[32768];
							int read;
							while( (read = memStream.Read(buffer, 0, buffer.Length)) > 0 ) {
								 file.Write(buffer, 0, read);
							}
							file.Flush();
						}
					} else {
						// A failed file is logged and skipped, and the remaining files are still
						// copied.
						Debug.Log("File copy error: "+pageWWW.error);
					}
				}
			}
		} else {
			Debug.Log("Could not load StreamingAssets manifest: "+manifestWWW.error);
		}

		// Apps load whether or not the manifest was found or the copy succeeded.
		RefreshContainers();
		for(int i = 0; i < appContainers.Length; i++) {
			LoadApp(appContainers[i]);
		}
		yield break;

	}

	void EndAllApps() {
		foreach(KeyValuePair<AppContainer, V3App> kvp in Apps) {
			EndApp(kvp.Value);
		}
	}

    /// <summary>
    /// Scheduling in PageController and NavigationPane goes through this single main-thread
    /// scheduler.
    /// </summary>
    public static PELVENIX.Async.ISingleThreadScheduler ThreadScheduler { get { return RunOnMainThread.Instance; } }

	void OnApplicationQuit() {
		EndAllApps();
	}

	private static Shell _instance;
	public static Shell Instance {
		get {
			// Falls back to searching the scene when Start has not yet cached an instance.
			if (_instance == null) {
				_instance = FindObjectOfType<Shell>();
			}
			return _instance;
		}
	}
	AppContainer[] appContainers;
	// Use this for initialization
	protected void Start () {
		Debug.Log("Starting shell");
		// Continues only when no other instance is cached, and otherwise destroys this object.
		if(_instance == null || _instance == this) {
			_instance = this;
			StartCoroutine(DoLoadShell());
		} else {
			DestroyImmediate(gameObject);
		}
	}
}
