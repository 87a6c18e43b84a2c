/*
 * Document asset with a file reference per language and a preview image reference;
 * DocumentFileInfo adds a page count.
 */
using ContentEngine.Core.References;

namespace ContentEngine.Core.Assets
{
    public class DocumentAsset : LocalizableAsset<ScalarReference<FileInfo>>
    {
        public ScalarReference<ImageAsset> PreviewImage { get; set; }
    }

    public class DocumentFileInfo : FileInfo
    {
        public int PageCount;
    }
}
