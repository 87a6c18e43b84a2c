/*
 * Variant action parameters carrying the percentage to change brightness by.
 */
namespace ContentEngine.Core.Assets.Processing
{
    public class BrightnessVariantAction : VariantAction
    {
        public float PercentToChangeBy { get; set; }
    }
}
