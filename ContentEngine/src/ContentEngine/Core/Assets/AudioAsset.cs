/*
 * Audio asset storing a file reference per language; AudioFileInfo adds a duration and a
 * compression name to the file metadata.
 */
using ContentEngine.Core.References;

namespace ContentEngine.Core.Assets
{
    public class AudioAsset : LocalizableAsset<ScalarReference<FileInfo>>
    {

    }

    public class AudioFileInfo : FileInfo
    {
        public float Duration { get; set; }
        public string Compression { get; set; }
    }
}
