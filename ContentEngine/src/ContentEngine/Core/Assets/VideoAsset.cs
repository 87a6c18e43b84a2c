/*
 * Video asset with a file reference per language and a preview image reference; VideoFileInfo adds
 * duration, width, height and codec fields.
 */
using ContentEngine.Core.References;

namespace ContentEngine.Core.Assets
{
    public class VideoAsset : LocalizableAsset<ScalarReference<FileInfo>>
    {
        public ScalarReference<ImageAsset> PreviewImage { get; set; }
    }

    public class VideoFileInfo : FileInfo
    {
        public float Duration { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public float Codec { get; set; }
    }

}
