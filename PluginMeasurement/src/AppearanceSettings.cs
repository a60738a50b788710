/*
 * Holds the drawing defaults and round-trips them through a flat XML file. Save writes one child
 * element per setting under an Appearance root. Colours are stored as the signed 32-bit ARGB
 * integer from ToArgb, floats in invariant culture so a comma locale still writes a dot, and the
 * font as family name, size and style flags. Load reads the same element names back into a new
 * instance with no fallback. A missing element or an unparsable value therefore makes it throw
 * instead of keeping a default.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Xml.Linq;

namespace PluginMeasurement
{
    /// <summary>
    /// Colours, line width and annotation font given to new measurement objects.
    /// </summary>
    public class AppearanceSettings
    {
        public Color LineColor { get; set; } = Color.White;
        public Color EdgeColor { get; set; } = Color.Green;
        public Color EdgeOverColor { get; set; } = Color.Red;
        public float EdgeSize { get; set; } = 10f;
        public float LineWidth { get; set; } = 2f;
        public Font AnnotationFont { get; set; } = new Font("Arial", 10f);
        public Color AnnotationBackColor { get; set; } = Color.FromArgb(150, 50, 50, 50);
        public Color AnnotationTextColor { get; set; } = Color.White;
        public bool AnnotationBorderEnabled { get; set; } = true;
        public Color AnnotationBorderColor { get; set; } = Color.FromArgb(150, 225, 225, 225);

        public void Save(string file)
        {
            var c = CultureInfo.InvariantCulture;
            new XDocument(new XElement("Appearance",
                new XElement("LineColor", LineColor.ToArgb()),
                new XElement("EdgeColor", EdgeColor.ToArgb()),
                new XElement("EdgeOverColor", EdgeOverColor.ToArgb()),
                new XElement("EdgeSize", EdgeSize.ToString(c)),
                new XElement("LineWidth", LineWidth.ToString(c)),
                new XElement("FontName", AnnotationFont.FontFamily.Name),
                new XElement("FontSize", AnnotationFont.Size.ToString(c)),
                new XElement("FontStyle", (int)AnnotationFont.Style),
                new XElement("AnnotationBackColor", AnnotationBackColor.ToArgb()),
                new XElement("AnnotationTextColor", AnnotationTextColor.ToArgb()),
                new XElement("AnnotationBorderEnabled", AnnotationBorderEnabled),
                new XElement("AnnotationBorderColor", AnnotationBorderColor.ToArgb()))).Save(file);
        }

        public static AppearanceSettings Load(string file)
        {
            var c = CultureInfo.InvariantCulture;
            XElement e = XDocument.Load(file).Root;
            // Color.FromArgb(int) restores alpha as well, so the alpha of 150 in the annotation
            // defaults survives a save and load.
            Func<string, Color> color = n => Color.FromArgb(int.Parse(e.Element(n).Value, c));
            // XElement writes AnnotationBorderEnabled as lowercase true or false, which bool.Parse
            // accepts because it ignores case.
            return new AppearanceSettings()
            {
                LineColor = color("LineColor"),
                EdgeColor = color("EdgeColor"),
                EdgeOverColor = color("EdgeOverColor"),
                EdgeSize = float.Parse(e.Element("EdgeSize").Value, c),
                LineWidth = float.Parse(e.Element("LineWidth").Value, c),
                AnnotationFont = new Font(e.Element("FontName").Value, float.Parse(e.Element("FontSize").Value, c), (FontStyle)int.Parse(e.Element("FontStyle").Value, c)),
                AnnotationBackColor = color("AnnotationBackColor"),
                AnnotationTextColor = color("AnnotationTextColor"),
                AnnotationBorderEnabled = bool.Parse(e.Element("AnnotationBorderEnabled").Value),
                AnnotationBorderColor = color("AnnotationBorderColor"),
            };
        }
    }
}
