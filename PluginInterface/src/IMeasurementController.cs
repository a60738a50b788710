namespace PluginInterface
{
    /// <summary>
    /// The measurement plugin as the host sees it (the sequence file name takes its zoom factor).
    /// </summary>
    public interface IMeasurementController
    {
        string SelectedZoomFactor { get; }
    }
}
