using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnitsNet.Units;

namespace PluginMeasurement
{
    /// <summary>
    /// The measurement configurations (calibrations), saved as XML. One of them is selected.
    /// </summary>
    public class Configuration
    {
        private Config _selected;
        private int _selectedIndex;

        public List<Config> Configurations { get; set; } = new List<Config>();

        /// <summary>
        /// Raised when the measured values change: another configuration, zoom factor or calibration.
        /// </summary>
        public static event EventHandler ValuesChanged;

        private static void OnValuesChanged()
        {
            if (ValuesChanged != null) ValuesChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// Index of the selected configuration; only used for the XML file.
        /// </summary>
        public int SelectedIndex
        {
            get { return Configurations.IndexOf(SelectedConfiguration); }
            set { _selectedIndex = value; _selected = null; }
        }

        [XmlIgnore]
        public Config SelectedConfiguration
        {
            get
            {
                if (_selected == null || Configurations.Contains(_selected) == false)
                {
                    _selected = Configurations.ElementAtOrDefault(_selectedIndex) ?? Configurations.FirstOrDefault();
                }
                return _selected;
            }
            set { _selected = value; OnValuesChanged(); }
        }

        /// <summary>
        /// Makes sure there is a configuration and every configuration has a zoom value.
        /// </summary>
        public void Complete()
        {
            if (Configurations.Count == 0)
            {
                Configurations.Add(new Config() { Name = "Default", Unit = LengthUnit.Inch });
            }
            foreach (var c in Configurations)
            {
                if (c.ZoomValues.Count == 0)
                {
                    c.ZoomValues.Add(new ConfigValues() { Name = "1x", Factor = 1f });
                }
            }
        }

        public class Config
        {
            private ConfigValues _selectedZoom;
            private int _selectedZoomIndex;

            public string Name { get; set; }

            public LengthUnit Unit { get; set; } = LengthUnit.Millimeter;

            /// <summary>
            /// Dots per unit at zoom factor 1; 0 while not calibrated.
            /// </summary>
            public float BaseDotsPerUnit { get; set; }

            public List<ConfigValues> ZoomValues { get; set; } = new List<ConfigValues>();

            public int SelectedZoomIndex
            {
                get { return ZoomValues.IndexOf(SelectedZoomFactor); }
                set { _selectedZoomIndex = value; _selectedZoom = null; }
            }

            [XmlIgnore]
            public ConfigValues SelectedZoomFactor
            {
                get
                {
                    if (_selectedZoom == null || ZoomValues.Contains(_selectedZoom) == false)
                    {
                        _selectedZoom = ZoomValues.ElementAtOrDefault(_selectedZoomIndex) ?? ZoomValues.FirstOrDefault();
                    }
                    return _selectedZoom;
                }
                set { _selectedZoom = value; OnValuesChanged(); }
            }

            /// <summary>
            /// Dots per unit at the selected zoom factor; a calibration at any zoom is stored for factor 1.
            /// </summary>
            [XmlIgnore]
            public float DotsPerUnit
            {
                get { return BaseDotsPerUnit * ZoomFactor; }
                set { BaseDotsPerUnit = value / ZoomFactor; OnValuesChanged(); }
            }

            private float ZoomFactor
            {
                get { return SelectedZoomFactor != null && SelectedZoomFactor.Factor > 0f ? SelectedZoomFactor.Factor : 1f; }
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// A zoom (magnification) step of a configuration.
        /// </summary>
        public class ConfigValues
        {
            public string Name { get; set; }
            public float Factor { get; set; } = 1f;

            public override string ToString()
            {
                return Name;
            }
        }
    }
}
