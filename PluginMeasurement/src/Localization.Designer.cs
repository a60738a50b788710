namespace PluginMeasurement
{
    /// <summary>
    /// Resource accessor for the plugin's strings (Localization.resx).
    /// </summary>
    internal class Localization
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Localization()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("PluginMeasurement.Localization", typeof(Localization).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>Looks up a string similar to: Calibration: move the line onto a known distance, then enter its length.</summary>
        internal static string PluginMeasurement_Calib { get { return ResourceManager.GetString("PluginMeasurement_Calib", resourceCulture); } }

        /// <summary>Looks up a string similar to: There are no objects to export.</summary>
        internal static string PluginMeasurement_ExportFailed { get { return ResourceManager.GetString("PluginMeasurement_ExportFailed", resourceCulture); } }

        /// <summary>Looks up a string similar to: The file could not be saved.</summary>
        internal static string PluginMeasurement_FailedToSave { get { return ResourceManager.GetString("PluginMeasurement_FailedToSave", resourceCulture); } }

        /// <summary>Looks up a string similar to: Edit.</summary>
        internal static string PluginMeasurement_GroupEdit { get { return ResourceManager.GetString("PluginMeasurement_GroupEdit", resourceCulture); } }

        /// <summary>Looks up a string similar to: Tools.</summary>
        internal static string PluginMeasurement_GroupTools { get { return ResourceManager.GetString("PluginMeasurement_GroupTools", resourceCulture); } }

        /// <summary>Looks up a string similar to: View.</summary>
        internal static string PluginMeasurement_GroupView { get { return ResourceManager.GetString("PluginMeasurement_GroupView", resourceCulture); } }

        /// <summary>Looks up a string similar to: Measurement.</summary>
        internal static string PluginMeasurement_Tab { get { return ResourceManager.GetString("PluginMeasurement_Tab", resourceCulture); } }

        /// <summary>Looks up a string similar to: Configuration.</summary>
        internal static string PluginMeasurement_TabConfig { get { return ResourceManager.GetString("PluginMeasurement_TabConfig", resourceCulture); } }
    }
}
