/*
 * Variant action parameters carrying a blur radius.
 */
namespace ContentEngine.Core.Assets.Processing
{
    public class BlurVariantAction : VariantAction
    {
        public float Radius { get; set; }
    }
}
