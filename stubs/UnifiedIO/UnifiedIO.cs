// Stand-in for the UnifiedIO library: File and Directory calls on paths relative to Application.persistentDataPath,
// or, read-only, on full paths into Application.streamingAssetsPath.
using System.IO;
using System.Linq;

namespace UnifiedIO
{
    static class Paths
    {
        // "/config/a.json" and "config/a.json" name the same file under persistent data.
        public static string Full(string path, bool write = false)
        {
            string streaming = UnityEngine.Application.streamingAssetsPath;
            if (!string.IsNullOrEmpty(streaming) && path.StartsWith(streaming))
            {
                if (write) throw new System.UnauthorizedAccessException("StreamingAssets is read-only: " + path);
                return path;
            }
            return Path.Combine(UnityEngine.Application.persistentDataPath, path.TrimStart('/', '\\'));
        }
    }

    public static class File
    {
        public static bool Exists(string path) { return System.IO.File.Exists(Paths.Full(path)); }
        public static string ReadText(string path) { return System.IO.File.ReadAllText(Paths.Full(path)); }
        public static void WriteText(string path, string text) { System.IO.File.WriteAllText(Paths.Full(path, true), text); }
        public static void Delete(string path) { System.IO.File.Delete(Paths.Full(path, true)); }
        public static Stream GetReadStream(string path) { return System.IO.File.OpenRead(Paths.Full(path)); }
        // The parent folder must exist already.
        public static Stream GetWriteStream(string path) { return System.IO.File.Create(Paths.Full(path, true)); }
    }

    public static class Directory
    {
        public static bool Exists(string path) { return System.IO.Directory.Exists(Paths.Full(path)); }
        public static void Create(string path) { System.IO.Directory.CreateDirectory(Paths.Full(path, true)); }
        // Names only, not paths.
        public static string[] EnumerateFiles(string path) { return System.IO.Directory.GetFiles(Paths.Full(path)).Select(Path.GetFileName).ToArray(); }
        public static string[] EnumerateDirectories(string path) { return System.IO.Directory.GetDirectories(Paths.Full(path)).Select(Path.GetFileName).ToArray(); }
    }
}
