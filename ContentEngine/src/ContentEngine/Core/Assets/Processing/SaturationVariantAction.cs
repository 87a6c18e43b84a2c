/*
 * Variant action parameters carrying the percentage to change saturation by.
 */
namespace ContentEngine.Core.Assets.Processing
{
    public class SaturationVariantAction : VariantAction
    {
        public float PercentToChangeBy { get; set; }
    }
}
