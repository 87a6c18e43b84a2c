namespace ContentEngine.Core.Interfaces
{
    /// <summary>
    /// An asset holding one value per language code.
    /// </summary>
    public interface ILocalizableAsset
    {
        object this[string lang] { get; set; }
    }
}
