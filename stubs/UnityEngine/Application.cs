// Stand-in for UnityEngine.Application: the paths and flags are set by the host (player/ or a test).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "persistent");
        public static string streamingAssetsPath { get; set; } = Path.Combine(Path.GetTempPath(), "StreamingAssets");
        public static string dataPath { get; set; } = Path.GetTempPath();
        public static bool isEditor { get; set; }
        public static bool isPlaying { get; set; } = true;
        public static string companyName { get; set; } = "";
        public static string productName { get; set; } = "";
        public static string version { get; set; } = "";
    }
}
