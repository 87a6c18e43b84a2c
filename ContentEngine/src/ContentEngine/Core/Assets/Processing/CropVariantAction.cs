/*
 * Variant action parameters for cropping: a target aspect ratio, normalized X and Y offsets, a
 * constrained scale, and a minimum width and height.
 */
namespace ContentEngine.Core.Assets.Processing
{
    public class CropVariantAction : VariantAction
    {
        public float AspectRatio { get; set; }

        public float NormalizedOffsetX { get; set; }

        public float NormalizedOffsetY { get; set; }

        public float ConstrainedScale { get; set; }

        public float MinWidth { get; set; }

        public float MinHeight { get; set; }
    }
}
