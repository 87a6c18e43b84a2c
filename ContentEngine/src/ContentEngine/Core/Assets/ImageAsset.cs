/*
 * Image and picture assets, each storing a file reference per language; ImageAssetFileInfo extends
 * file metadata with width, height and a compression name.
 */
using ContentEngine.Core.Assets;
using ContentEngine.Core.References;

namespace ContentEngine.Core.Assets
{
    public class ImageAsset : LocalizableAsset<ScalarReference<FileInfo>>
    {

    }

    public class PictureAsset :  LocalizableAsset<ScalarReference<FileInfo>>
    {

    }


    public class ImageAssetFileInfo : FileInfo
    {
        public float Width { get; set; }
        public float Height { get; set; }

        public string Compression { get; set; }
    }
}
