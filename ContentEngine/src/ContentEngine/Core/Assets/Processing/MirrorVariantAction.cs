/*
 * Variant action parameters; IsHorizontal selects the mirror axis.
 */
namespace ContentEngine.Core.Assets.Processing
{
    public class MirrorVariantAction : VariantAction
    {
        public bool IsHorizontal { get; set; }
    }
}
