namespace PluginAviCapture
{
    /// <summary>
    /// Settings the recording settings dialog edits; its handler (_cmdRecordingSettings_Click) has no button.
    /// </summary>
    public class RecordingSettings
    {
    }

    /// <summary>
    /// Dialog for a plugin's RecordingSettings.
    /// </summary>
    public class RecordingSettingsDialog : System.Windows.Forms.Form
    {
        readonly PluginAviCapture _plugin;
        readonly RecordingSettings _settings;

        public RecordingSettingsDialog(PluginAviCapture plugin, RecordingSettings settings)
        {
            _plugin = plugin;
            _settings = settings;
        }
    }
}
