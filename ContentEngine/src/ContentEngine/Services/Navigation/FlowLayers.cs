namespace ContentEngine.Services.Navigation
{
    /// <summary>
    /// The layers pages are shown on (PageContext.FlowLayer as a number). Any is no layer of its own:
    /// it stands for every layer where history is asked about.
    /// </summary>
    public enum FlowLayers
    {
        Any,
        Content = 1,
        Popups = 2,
        Modals = 3
    }
}
