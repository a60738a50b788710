/*
 * Holds the options of a timed image sequence; it is round-tripped through XmlSerializer and can
 * be deep-copied from another instance. The image format is stored by name so it survives
 * serialization, and the attribute list is polymorphic, which the XmlInclude list supports. The
 * constructor sets defaults first, and deserialized values then replace them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ICCapture.Net
{
    /// <summary>
    /// Each concrete type stored in Attributes must be listed here, or XmlSerializer fails on it.
    /// </summary>
    [XmlInclude(typeof(SequenceSettingsTimeStampAttribute))]
    [XmlInclude(typeof(SequenceSettingsIndexAttribute))]
    [XmlInclude(typeof(SequenceSettingsMeasureAttribute))]
    public class SequenceSettings
    {
        public const string SETTINGS_VERSION = "1.3";

        public string Version
        {
            get;
            set;
        }
        public string TargetDir
        {
            get;
            set;
        }
        public string FilenamePrefix
        {
            get;
            set;
        }
        /// <summary>
        /// Not serialized directly; ImageFormatString carries it instead.
        /// </summary>
        [XmlIgnore]
        public ImageFormat ImageFormat
        {
            get;
            set;
        }
        /// <summary>
        /// For built-in formats ToString yields the property name, so Png gives "Png", which
        /// GetFormat maps back.
        /// </summary>
        public string ImageFormatString
        {
            get
            {
                return this.ImageFormat.ToString();
            }
            set
            {
                ImageFormat = GetFormat(value);
            }
        }
        public long JpegQuality
        {
            get;
            set;
        }

        /// <summary>
        /// The interval is split into minutes and seconds, with defaults of 0 and 20.
        /// </summary>
        public int IntervallMinutes
        {
            get;
            set;
        }
        public int IntervallSeconds
        {
            get;
            set;
        }

        public bool EndAfterIntervallEnabled
        {
            get;
            set;
        }
        public int EndAfterMinutes
        {
            get;
            set;
        }

        public int EndAfterSeconds
        {
            get;
            set;
        }
        public bool EndAfterFramesEnabled
        {
            get;
            set;
        }
        public int EndAfterFrames
        {
            get;
            set;
        }

        public Keys HotKey { get; set; }
        /// <summary>
        /// A public field, so XmlSerializer writes it; its elements are the subclasses named in the
        /// XmlInclude list.
        /// </summary>
        public List<SequenceSettingsAttribute> Attributes = new List<SequenceSettingsAttribute>();

        public SequenceSettings()
        {
            this.TargetDir = System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            // The prefix comes from a localized resource string, so it depends on the current UI
            // culture.
            this.FilenamePrefix = ICCapture.Net.Localization.ResourceManager.GetString("SequenceSettingsDialog_StrImage");

            this.ImageFormat = ImageFormat.Png;
            this.JpegQuality = 100;

            this.IntervallMinutes = 0;
            this.IntervallSeconds = 20;

            this.EndAfterIntervallEnabled = false;
            this.EndAfterMinutes = 1;
            this.EndAfterSeconds = 0;

            this.EndAfterFramesEnabled = false;
            this.EndAfterFrames = 10;
            this.HotKey = Keys.Space;
        }

        /// <summary>
        /// Reads the static ImageFormat property named by value through reflection, so "Jpeg" gives
        /// ImageFormat.Jpeg; an unknown name, null or any other failure falls back to Png.
        /// </summary>
        private ImageFormat GetFormat(string value)
        {
            try
            {
                Type type = typeof(System.Drawing.Imaging.ImageFormat);
                return (ImageFormat)type.InvokeMember(value, System.Reflection.BindingFlags.GetProperty, null, type, null);
            }
            catch
            {
                return ImageFormat.Png;
            }
        }
        public void Override(SequenceSettings settings)
        {
            this.Version = settings.Version;
            this.TargetDir = settings.TargetDir;
            this.FilenamePrefix = settings.FilenamePrefix;

            // Each attribute is rebuilt as a new object of the same runtime type through its
            // parameterless constructor and then filled by Overwrite, so the new list holds no
            // source elements.
            SequenceSettingsAttribute[] arr = new SequenceSettingsAttribute[settings.Attributes.Count];
            for (int i = 0; i < settings.Attributes.Count; i++)
            {
                arr[i] = (SequenceSettingsAttribute)System.Activator.CreateInstance(settings.Attributes[i].GetType());
                arr[i].Overwrite(settings.Attributes[i]);
            }

            // Replaces the list instead of clearing it, so earlier references to the old list are
            // left untouched.
            this.Attributes = arr.ToList();


            this.ImageFormat = settings.ImageFormat;
            this.JpegQuality = settings.JpegQuality;

            this.IntervallMinutes = settings.IntervallMinutes;
            this.IntervallSeconds = settings.IntervallSeconds;

            this.EndAfterIntervallEnabled = settings.EndAfterIntervallEnabled;
            this.EndAfterMinutes = settings.EndAfterMinutes;
            this.EndAfterSeconds = settings.EndAfterSeconds;

            this.EndAfterFramesEnabled = settings.EndAfterFramesEnabled;
            this.EndAfterFrames = settings.EndAfterFrames;

            this.HotKey = settings.HotKey;
        }
    }
}
