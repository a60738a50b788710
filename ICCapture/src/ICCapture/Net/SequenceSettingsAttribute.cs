/*
 * Defines settings attributes whose Update turns stored Content plus an input value into a piece
 * of text. The index attribute adds the input to a start number. The timestamp attribute formats
 * the current time in the selected TimestampMode. The measure attribute returns the zoom factor
 * from the first enabled IMeasurementController plugin. Each attribute keeps a localized name, a
 * content type and a list of choices; Init rebuilds the choices, and Overwrite copies user-set
 * values from another instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using PluginInterface; 

namespace ICCapture.Net
{
    public abstract class SequenceSettingsAttribute
    {
        public SequenceSettingsAttribute()
        {
            // The base Available can only be set here, so it stays true for every subclass that
            // does not hide it.
            Available = true;
        }
        protected string _name;
        
        public bool Enabled { get; set; }

        public bool Editable { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// The setter ignores its value, so Name always comes from _name, which subclass
        /// constructors or Init fill from localized resources.
        /// </summary>
        public string Name { get { return _name; } set { } }

        public AttibuteContentType Contenttype { get; set; }

        public List<string> Values { get; set; }
        
        /// <summary>
        /// Available is left out of XML serialization, so only the other public properties are
        /// written and read.
        /// </summary>
        [XmlIgnore]
        public virtual bool Available { get; private set; }
        
        public abstract void Init();
        public abstract string Update(string val);

        /// <summary>
        /// Values is copied by reference, so afterwards both instances share the same list. Name is
        /// unchanged because its setter does nothing.
        /// </summary>
        public void Overwrite(SequenceSettingsAttribute v)
        {
            Enabled = v.Enabled;
            Editable = v.Editable;
            Contenttype = v.Contenttype;
            Content = v.Content;
            Name = v.Name;
            Values = v.Values;
        }
    }

    public class SequenceSettingsIndexAttribute : SequenceSettingsAttribute
    {
        public SequenceSettingsIndexAttribute()
            : base()
        {
            _name = ICCapture.Net.Localization.ResourceManager.GetString("SequenceSettingsDialog_Index");
            Editable = true;
            // The index starts at 1 unless the user edits Content.
            Content = (1).ToString();
            Contenttype = AttibuteContentType.IntegerValue;
            Values = new List<string>();
        }


        public override void Init()
        {
            Values = new List<string>();
        }

        public override string Update(string val)
        {
            // Adds the input to the start number, for example Content "1" and val "4" give "5".
            // Non-numeric text in either throws FormatException.
            return (int.Parse(Content) + int.Parse(val)).ToString();
        }
    }

    public class SequenceSettingsTimeStampAttribute : SequenceSettingsAttribute
    {
        public SequenceSettingsTimeStampAttribute():base()
        {
            _name = ICCapture.Net.Localization.ResourceManager.GetString("SequenceSettingsDialog_TimeStamp0");
            Editable = true;
            Content = TimestampMode.HH_MM_SS.ToString();
            Values = new List<string>();
            Contenttype = AttibuteContentType.StringList;
        }

        public override void Init()
        {
            // Offers every TimestampMode member name as a choice, which matches the StringList
            // content type set in the constructor.
            Values = Enum.GetValues(typeof(TimestampMode)).OfType<TimestampMode>().ToList().Select(v => v.ToString()).ToList();
        }

        public override string Update(string val)
        {
            // Enum.Parse throws if Content does not name a TimestampMode member. HH_MM_SS yields
            // time only as "HH-mm-ss"; every other mode yields "yy-MM-dd_HH-mm-ss".
            switch ((TimestampMode)Enum.Parse(typeof(TimestampMode), Content))
            {
                case TimestampMode.HH_MM_SS:
                    return string.Format("{0}", DateTime.Now.ToString("HH-mm-ss"));
                default:
                    return string.Format("{0}_{1}", DateTime.Now.ToString("yy-MM-dd"), DateTime.Now.ToString("HH-mm-ss"));
            }
        }
    }

    public class SequenceSettingsMeasureAttribute : SequenceSettingsAttribute
    {
        /// <summary>
        /// True only when some enabled plugin implements IMeasurementController. Because this
        /// member is declared new, it applies only when accessed through this type, not through a
        /// SequenceSettingsAttribute reference.
        /// </summary>
        public new virtual bool Available
        {
            get
            {
                if (PluginManager.EnabledPlugins != null)
                    return PluginManager.EnabledPlugins.FirstOrDefault(plugin => typeof(IMeasurementController).IsAssignableFrom(plugin.GetType())) == null ? false : true;
                return false;
            }
        }

        public SequenceSettingsMeasureAttribute():base()
        {
            // The constructor sets its defaults through Init, so a later Init call resets this
            // attribute completely: name, content and choices.
            Init();
        }

        public override void Init()
        {
            _name = ICCapture.Net.Localization.ResourceManager.GetString("SequenceSettingsDialog_MicroscopeZoom");
            Editable = false;
            Content = string.Empty;
            Values = new List<string>();
        }

        public override string Update(string val)
        {
            if (PluginManager.EnabledPlugins != null)
            {
                // Uses the first enabled plugin that implements IMeasurementController. With no
                // plugins or no match, Update returns an empty string.
                var control = PluginManager.EnabledPlugins.FirstOrDefault(plugin => typeof(IMeasurementController).IsAssignableFrom(plugin.GetType())) as IMeasurementController;
                if (control != null)
                {
                    return (control.SelectedZoomFactor);
                }
            }
            return string.Empty;
        }
    }


}
