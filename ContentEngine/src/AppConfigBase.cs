using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// The AppConfigBase class is used as a JSON container to allow certain
/// aspects of how the AppContainer should behave to be user configurable
/// per app build.
/// </summary>
[JsonObject]
public class AppConfigBase {
    /// <summary>
    /// Per-build settings read from JSON. Fields left out of the JSON keep these defaults.
    /// </summary>
    public string AppName = "App";

    public int MaxHistoryItems = 20;

    public bool ReplaceDataOnAppUpdate = true;

    public Dictionary<string, int> PrefabsToPoolInitially; 

    public bool ShowDebugPanel = false;

    /// <summary>
    /// JsonIgnore keeps these values out of serialized config.
    /// </summary>
    [JsonIgnore] public string S3Bucket = "V3TestBucket";
    [JsonIgnore] public string S3AccessKey = "YOUR_S3_ACCESS_KEY";
    [JsonIgnore] public string S3SecretKey = "YOUR_S3_SECRET_KEY";

}
