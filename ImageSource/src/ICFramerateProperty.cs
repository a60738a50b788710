/*
 * Exposes a camera's frame rate as a list property whose entries are texts with a point as the
 * decimal separator. Its single element's interface reads the current rate from the device and
 * lists the rates the device offers, highest first. A chosen text is written back as a float only
 * after it is found in the list and the listeners have not cancelled. The list is rebuilt only in
 * Update, which the video format property calls after a format change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ImageSource
{
    /// <summary>
    /// The frame rate of a camera as a list of numbers in text, e.g. "15" or "7.5"; the list
    /// follows the current video format.
    /// </summary>
    public class ICFramerateProperty : ICProperty
    {
        private static Guid FramerateItemGuid = Guid.Parse("{EEF737AF-D7ED-46E2-AD34-7790FB095458}");
        private static Guid FramerateElementGuid = Guid.Parse("{27F458CC-15FD-4FD7-B968-9CABB71FC457}");
        private static Guid FramerateItfGuid = Guid.Parse("{2073909F-C0FC-4BAB-9724-078EFE771580}");

        private class FramerateListInterface : ICPropertyInterface, ListValueInterface
        {
            private ICImageSource _source;
            private List<string> _values = new List<string>();

            public override bool Available { get { return true; } }

            public override bool ReadOnly { get { return false; } }

            public FramerateListInterface(ICPropertyElement element)
              : base(element, PropertyInterfaceID.MapStrings)
            {
                Guid = FramerateItfGuid;
                element.Name = "Framerate";
                // Update runs at once so the list is filled before first use; with no valid device
                // the list stays empty and Default is null.
                _source = (element.Property as ICProperty).Source as ICImageSource;
                Update();
            }

            // Written the way the virtual frame rate property writes it: a point as the decimal separator.
            private static string ToText(float fps)
            {
                // ToString uses the current culture, so a comma decimal is turned into a point,
                // e.g. "7,5" becomes "7.5".
                return fps.ToString().Replace(",", ".");
            }

            public string Value
            {
                get
                {
                    try
                    {
                        return ToText(_source.IC.DeviceFrameRate);
                    }
                    catch
                    {
                        return string.Empty;
                    }
                }
                set
                {
                    try
                    {
                        // With no valid device, or when asking for one throws, the set is ignored
                        // without error.
                        if (!_source.DeviceValid)
                        {
                            return;
                        }
                    }
                    catch
                    {
                        return;
                    }
                    // The text must equal a listed value exactly, so "7.5" matches but "7.50"
                    // throws.
                    if (!_values.Contains(value))
                    {
                        throw new Exception("Frame rate does not Exist");
                    }
                    // Setting the current rate again does nothing and raises no events.
                    if (value == Value)
                    {
                        return;
                    }
                    if (OnPropertyChange(value).Cancel)
                    {
                        return;
                    }
                    _source.IC.DeviceFrameRate = float.Parse(value.Replace(",", "."), NumberFormatInfo.InvariantInfo);
                    OnPropertyChanging();
                    OnPropertyChanged();
                }
            }

            /// <summary>The highest rate the current format offers.</summary>
            public string Default
            {
                // The list is sorted highest first, so the first entry is the highest rate; null
                // when the list is empty.
                get { return _values.FirstOrDefault(); }
            }

            public IEnumerable<string> Values
            {
                // Returns a copy, so callers cannot change the stored list.
                get { return _values.ToList(); }
            }

            public override void Update()
            {
                if (_source.DeviceValid)
                {
                    // With no valid device the previous list is kept.
                    _values = _source.IC.DeviceFrameRates.OrderByDescending(r => r).Select(r => ToText(r)).ToList();
                }
            }

            public override void Reset()
            {
                Value = Default;
            }
        }

        public ICFramerateProperty(ICImageSource source) : base(source, PropertyID.Framerate, FramerateItemGuid, "Virtual")
        {
            var interfaces = new List<PropertyInterface>();

            Elements = new List<ICPropertyElement>() {
                new ICPropertyElement(this, PropertyElementID.Value, interfaces, FramerateElementGuid),
            };

            interfaces.Add(new FramerateListInterface(Elements.First() as ICPropertyElement));
        }
    }
}
