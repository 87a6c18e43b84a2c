/*
 * Asset bundle asset storing a file reference per language, with a file-metadata subclass that
 * adds no fields.
 */
using ContentEngine.Core.References;
using ContentEngine.Core.Assets;

namespace ContentEngine.Core.Assets
{
    public class UnityAssetBundleAsset : LocalizableAsset<ScalarReference<FileInfo>>
    {
    }

    public class UnityAssetBundleFileInfo : FileInfo
    {
    }
}
