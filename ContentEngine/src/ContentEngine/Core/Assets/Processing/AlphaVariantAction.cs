/*
 * Variant action parameters carrying an alpha percentage.
 */
namespace ContentEngine.Core.Assets.Processing
{
    public class AlphaVariantAction : VariantAction
    {
        public float Percent { get; set; }  
    }
}
