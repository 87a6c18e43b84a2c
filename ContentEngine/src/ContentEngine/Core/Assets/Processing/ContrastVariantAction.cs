/*
 * Variant action parameters carrying the percentage to change contrast by.
 */
namespace ContentEngine.Core.Assets.Processing
{
    public class ContrastVariantAction : VariantAction
    {
        public float PercentToChangeBy { get; set; }
    }
}
