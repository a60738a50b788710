/*
 * Checks LocalizationManager against this assembly's Strings resources. UpdateControl sets the
 * texts of a form, of controls nested in it and of its fields by resource keys. SelectLanguage
 * switches between the default and German strings. UpdateFields sets the Text of keyed fields of a
 * plain object. The manager's state is static, so the language is reset afterwards.
 */
using System.Resources;
using System.Windows.Forms;
using Util;
using Xunit;

namespace Foundation.Tests
{
    public class UtilTests
    {
        /// <summary>
        /// Resources are looked up under the base name Foundation.Tests.Strings in the test
        /// assembly.
        /// </summary>
        static readonly ResourceManager Res = new ResourceManager("Foundation.Tests.Strings", typeof(UtilTests).Assembly);

        [Fact]
        public void UpdateControlSetsTextsFromFormKeysInSelectedLanguage()
        {
            var form = new TestForm { Name = "TestForm", Text = "x" };
            var panel = new Panel { Name = "panel1" };
            var ok = new Button { Name = "cmdOK", Text = "OK" };
            var cancel = new Button { Name = "cmdCancel", Text = "Cancel" };
            panel.Controls.Add(ok);
            form.Controls.Add(panel);
            form.Controls.Add(cancel);
            // The static state is reset in finally, so later tests start in the default language.
            LocalizationManager.Resource = Res;
            try
            {
                LocalizationManager.SelectLanguage("");
                LocalizationManager.UpdateControl(form);
                Assert.Equal("Settings", form.Text);
                Assert.Equal("Apply", ok.Text);
                Assert.Equal("Cancel", cancel.Text);
                // A field that is not a control still gets its text set.
                Assert.Equal("Capture", form.ribbonTabCapture.Text);
                Assert.Null(LocalizationManager.GetString("TestForm_missing"));

                LocalizationManager.SelectLanguage("de");
                LocalizationManager.UpdateControl(form);
                Assert.Equal("de", LocalizationManager.SelectedLanguage);
                Assert.Equal("Übernehmen", ok.Text);
                // Under "de" the button text changes while the form title stays "Settings".
                Assert.Equal("Settings", form.Text);
            }
            finally
            {
                LocalizationManager.SelectLanguage("");
            }
        }

        /// <summary>
        /// Item gives the fields a Text property, as a control has.
        /// </summary>
        class Item { public string Text { get; set; } = "old"; }
        class TestForm : Form { public Item ribbonTabCapture = new Item(); }
        /// <summary>
        /// _cmdStop is private and reachable only through Stop.
        /// </summary>
        class TestPlugin { public Item _cmdStart = new Item(); Item _cmdStop = new Item(); public Item Stop => _cmdStop; }

        [Fact]
        public void UpdateFieldsSetsTextOfKeyedFields()
        {
            LocalizationManager.Resource = Res;
            LocalizationManager.SelectLanguage("");
            var plugin = new TestPlugin();
            LocalizationManager.UpdateFields("TestPlugin", plugin);
            Assert.Equal("Start recording", plugin._cmdStart.Text);
            // The private field keeps its "old" text.
            Assert.Equal("old", plugin.Stop.Text);
        }
    }
}
