using System.IO;
using System.Resources;
using System.Windows.Forms;
using Util;
using Xunit;

namespace Foundation.Tests
{
    public class Settings
    {
        public string Version { get; set; }
        public int Interval { get; set; }
        public System.Collections.Generic.List<string> Names { get; set; } = new System.Collections.Generic.List<string>();
    }

    public class UtilTests
    {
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
            LocalizationManager.Resource = Res;
            try
            {
                LocalizationManager.SelectLanguage("");
                LocalizationManager.UpdateControl(form);
                Assert.Equal("Settings", form.Text);
                Assert.Equal("Apply", ok.Text);
                Assert.Equal("Cancel", cancel.Text);
                Assert.Equal("Capture", form.ribbonTabCapture.Text);
                Assert.Null(LocalizationManager.GetString("TestForm_missing"));

                LocalizationManager.SelectLanguage("de");
                LocalizationManager.UpdateControl(form);
                Assert.Equal("de", LocalizationManager.SelectedLanguage);
                Assert.Equal("Übernehmen", ok.Text);
                Assert.Equal("Settings", form.Text);
            }
            finally
            {
                LocalizationManager.SelectLanguage("");
            }
        }

        class Item { public string Text { get; set; } = "old"; }
        class TestForm : Form { public Item ribbonTabCapture = new Item(); }
        class TestPlugin { public Item _cmdStart = new Item(); Item _cmdStop = new Item(); public Item Stop => _cmdStop; }

        [Fact]
        public void UpdateFieldsSetsTextOfKeyedFields()
        {
            LocalizationManager.Resource = Res;
            LocalizationManager.SelectLanguage("");
            var plugin = new TestPlugin();
            LocalizationManager.UpdateFields("TestPlugin", plugin);
            Assert.Equal("Start recording", plugin._cmdStart.Text);
            Assert.Equal("old", plugin.Stop.Text);
        }

        [Fact]
        public void SettingsRoundTripThroughXmlAndFreeFileName()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, "sequence.xml");
            var s = new Settings { Version = "1.3", Interval = 250 };
            s.Names.Add("a");
            Serialization.SerializeToXML(s.GetType(), s, path);
            var back = Serialization.DeserializeFromXML(typeof(Settings), path) as Settings;
            Assert.Equal("1.3", back.Version);
            Assert.Equal(250, back.Interval);
            Assert.Equal(new[] { "a" }, back.Names);

            Assert.Equal(Path.Combine(dir, "new.lua"), Serialization.UpdateFilename(Path.Combine(dir, "new.lua")));
            Assert.Equal(Path.Combine(dir, "sequence (1).xml"), Serialization.UpdateFilename(path));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void LogWritesIntoFolderGivenToInit()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Log.Init(dir);
            Log.WriteLine("started");
            Log.WriteException(new IOException("disk gone"));
            var text = File.ReadAllText(Directory.GetFiles(dir)[0]);
            Assert.Contains("started", text);
            Assert.Contains("disk gone", text);
            Directory.Delete(dir, true);
        }
    }
}
