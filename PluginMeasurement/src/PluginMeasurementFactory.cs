/*
 * Exports, marked as a user-interface plugin, the PluginFactory for PluginMeasurement named
 * Measurement.
 */
using PluginInterface;

namespace PluginMeasurement
{
    [PluginExport(PluginType.UserInterface)]
    public class PluginMeasurementFactory : PluginFactory<PluginMeasurement>
    {
        public PluginMeasurementFactory() : base("Measurement")
        {
        }
    }
}
