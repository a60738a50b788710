using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace Util
{
    /// <summary>
    /// Looks texts up in the current ResourceManager (each part sets its own before use) in the
    /// selected language. Controls are keyed "&lt;Form&gt;_&lt;control name&gt;" (the form's own
    /// title "&lt;Form&gt;_&lt;Form&gt;"), plugin fields "&lt;Type&gt;_&lt;field name&gt;".
    /// </summary>
    public static class LocalizationManager
    {
        public static ResourceManager Resource { get; set; }

        public static string SelectedLanguage { get; private set; } = CultureInfo.CurrentUICulture.Name;

        private static CultureInfo _culture = CultureInfo.CurrentUICulture;

        /// <summary>Selects the language by culture name ("de", "en-US"; "" for the neutral texts).</summary>
        public static void SelectLanguage(string name)
        {
            var culture = string.IsNullOrEmpty(name) ? CultureInfo.InvariantCulture : new CultureInfo(name);
            _culture = culture;
            SelectedLanguage = culture.Name;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        /// <summary>The text for key, or null when there is none.</summary>
        public static string GetString(string key)
        {
            var res = Resource;
            if (res == null || key == null)
                return null;
            try
            {
                return res.GetString(key, _culture);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }

        /// <summary>
        /// Sets the Text of control and of all controls inside it from "&lt;root&gt;_&lt;name&gt;",
        /// root being control's Name; controls without a text keep theirs. Items the control holds
        /// in fields that are not child controls (ribbon tabs and buttons) are keyed by field name.
        /// </summary>
        public static void UpdateControl(Control control)
        {
            UpdateControl(control.Name, control);
            UpdateFields(control.Name, control);
        }

        private static void UpdateControl(string root, Control control)
        {
            if (!string.IsNullOrEmpty(control.Name))
            {
                var text = GetString(root + "_" + control.Name);
                if (!string.IsNullOrEmpty(text))
                    control.Text = text;
            }
            foreach (Control child in control.Controls)
                UpdateControl(root, child);
        }

        /// <summary>
        /// For each field of obj (of any visibility, up its base types short of the framework's) with a text for
        /// "&lt;typeName&gt;_&lt;field name&gt;": a string field takes the text, any other the text
        /// into its writable Text property.
        /// </summary>
        public static void UpdateFields(string typeName, object obj)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = obj.GetType(); type != null && !(type.Namespace ?? "").StartsWith("System"); type = type.BaseType)
            {
                foreach (var field in type.GetFields(flags))
                {
                    var text = GetString(typeName + "_" + field.Name);
                    if (string.IsNullOrEmpty(text))
                        continue;
                    if (field.FieldType == typeof(string))
                    {
                        field.SetValue(obj, text);
                        continue;
                    }
                    var value = field.GetValue(obj);
                    // The most derived Text wins (item types may hide a base Text with new).
                    for (var t = value?.GetType(); t != null; t = t.BaseType)
                    {
                        var prop = t.GetProperty("Text", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                        if (prop != null && prop.PropertyType == typeof(string) && prop.CanWrite)
                        {
                            prop.SetValue(value, text, null);
                            break;
                        }
                    }
                }
            }
        }
    }
}
