namespace ContentEngine.Core.Assets.Processing
{
    /// <summary>
    /// Rotates an image 
    /// </summary>
    public class RotateVariantAction : VariantAction
    {
        public float DegreesClockwise { get; set; }
    }
}
