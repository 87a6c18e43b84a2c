namespace ContentEngine.Core.Assets.Processing
{
    public class ResizeVariantAction : VariantAction
    {
        public enum ResizeMode
        {
            Stretch,
            AspectFit,
            AspectFill
        }

        public ResizeMode Mode { get; set; }

        public float Height { get; set; }

        public float Width { get; set; }

        /// <summary>
        /// If true, ImageVariantAction.Width and ImageVariantAction.Height contain percents of the original image to scale by (0-1) 
        /// </summary>
        public bool ScaleByPercent { get; set; }

        /// <summary>
        /// If true, allows the image to increase in size
        /// </summary>
        public bool AllowScaleUp { get; set; }
    }
}
