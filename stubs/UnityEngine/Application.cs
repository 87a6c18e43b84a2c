// Stand-in for UnityEngine.Application: the paths and flags are set by the host (player/ or a test).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get; set; }
        public static string streamingAssetsPath { get; set; }
        public static string dataPath { get; set; }
        public static bool isEditor { get; set; }
        public static bool isPlaying { get; set; }
        public static string companyName { get; set; }
        public static string productName { get; set; }
        public static string version { get; set; }

        static Application() { Reset(); }
        internal static void Reset()
        {
            persistentDataPath = Path.Combine(Path.GetTempPath(), "persistent");
            streamingAssetsPath = Path.Combine(Path.GetTempPath(), "StreamingAssets");
            dataPath = Path.GetTempPath();
            isEditor = false;
            isPlaying = true;
            companyName = productName = version = "";
        }

        // The player quits at the end of the frame (Host.HasQuit then holds).
        public static void Quit() { Host.s_QuitRequested = true; }

        // Nothing is rendered, so the screenshot is a black PNG of the screen's size times superSize.
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int w = Screen.width * Math.Max(1, superSize), h = Screen.height * Math.Max(1, superSize);
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + w * 3];
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            // Unlike Unity, which captures at the end of the frame and saves asynchronously, this
            // stub writes the file at once, so it exists when the call returns.
            using (var file = File.Create(filename))
            {
                file.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
                WriteChunk(file, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 2, 0, 0, 0 });
                WriteChunk(file, "IDAT", raw.ToArray());
                WriteChunk(file, "IEND", new byte[0]);
            }
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            crc ^= 0xFFFFFFFF;
            s.Write(new byte[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
            s.Write(body);
            s.Write(new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
        }
    }
}
