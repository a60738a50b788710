/*
 * Builds the program's own plugin context by reflection over a MainView and a MainViewModel, then
 * runs PluginManager's Init and OnLoad. It checks which plugins were enabled, that the measurement
 * plugin publishes typed values through the context, and that DestroyInstances empties the list
 * again.
 */
using System;
using System.Linq;
using ICCapture.Net;
using PluginInterface;
using Xunit;

namespace PluginInterface.Tests
{
    public class PluginManagerTests
    {
        [Fact]
        public void FindsThePluginsBesideTheProgramLoadsThemAndPublishesTheirExternalValues()
        {
            using (var view = new MainView())
            {
                // The program's own context over its main window, as MainViewController makes it.
                var context = (IPluginContext)Activator.CreateInstance(typeof(MainView).Assembly.GetType("ICCapture.Net.PluginContext"), view, new MainViewModel());
                PluginManager.Init("en");
                PluginManager.OnLoad(context);

                // Assert.Equal compares the sequences in order, so the plugins must be enabled in
                // exactly this order.
                Assert.Equal(new[] { "PluginAviCapture", "PluginDrawing", "PluginMeasurement" }, PluginManager.EnabledPlugins.Select(p => p.GetType().Name));
                // External values are looked up by the key "PluginName.ValueName".
                Assert.IsType<float>(context.GetExternalValue("PluginMeasurement.CurrentDPI"));
                Assert.IsType<string>(context.GetExternalValue("PluginMeasurement.CurrentUnit"));

                PluginManager.DestroyInstances();
                Assert.Empty(PluginManager.EnabledPlugins);
            }
        }
    }
}
