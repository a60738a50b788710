/*
 * Exposes a camera's video norm as a property with one element and one string-list interface.
 * Reading asks the device for its current norm. Writing checks the value against the list, lets
 * listeners cancel, pauses live video around the change and then reports it. Update refreshes the
 * list from the device and keeps the first norm it read as the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ImageSource
{
    /// <summary>
    /// The video norm of a device that offers norms (e.g. "NTSC_M", "PAL_B").
    /// </summary>
    public class ICVideonormProperty : ICProperty
    {
        private class VideoNormListInterface : ICPropertyInterface, ListValueInterface
        {
            private ICImageSource _source;
            private string _default;
            private List<string> _values = new List<string>();

            public override bool Available { get { return true; } }

            public override bool ReadOnly { get { return false; } }

            public VideoNormListInterface(ICPropertyElement element)
              : base(element, PropertyInterfaceID.MapStrings)
            {
                Guid = Guid.Parse("{0b3c4f7e-5d1a-4f63-9a0e-2c8d6b1f7e45}");
                element.Name = "VideoNorm";
                // The source is taken from the element's owning property, so the element must
                // already belong to this property.
                _source = (element.Property as ICProperty).Source as ICImageSource;
                Update();
            }

            public string Value
            {
                get
                {
                    try
                    {
                        return _source.IC.VideoNorm;
                    }
                    catch
                    {
                        // A failing device read shows as an empty string instead of an exception.
                        return string.Empty;
                    }
                }
                set
                {
                    try
                    {
                        // An invalid device, or a failing validity check, makes the assignment a
                        // silent no-op.
                        if (!_source.DeviceValid)
                        {
                            return;
                        }
                    }
                    catch
                    {
                        return;
                    }
                    // The check uses the list from the last Update, so it only accepts norms read
                    // while the device was valid.
                    if (!_values.Contains(value))
                    {
                        throw new Exception("Video norm does not Exist");
                    }
                    // Listeners can veto here, before the device or live state is touched.
                    if (OnPropertyChange(value).Cancel)
                    {
                        return;
                    }
                    // Live video is stopped around the change and restarted only if it was running.
                    bool isRunning = _source.LiveVideoRunning;
                    if (isRunning)
                    {
                        _source.StopLive();
                    }

                    _source.IC.VideoNorm = value;

                    if (isRunning)
                    {
                        _source.StartLive();
                    }
                    OnPropertyChanged();
                }
            }

            public string Default
            {
                get { return _default; }
            }

            public IEnumerable<string> Values
            {
                // Callers get a new list, so they cannot alter the stored values.
                get { return _values.ToList(); }
            }

            /// <summary>The norm the device had when the list was first read is the default.</summary>
            public override void Update()
            {
                if ((_source.DeviceValid) && (_source.IC.VideoNormAvailable))
                {
                    _values = _source.IC.VideoNorms.ToList();
                    // Later Updates keep the first norm read, so Reset returns to the norm the
                    // device had when it was first read.
                    if (_default == null)
                    {
                        _default = _source.IC.VideoNorm;
                    }
                }
            }

            public override void Reset()
            {
                // Reset goes through the setter, with its list check, veto, live restart and
                // change event.
                Value = Default;
            }
        }

        public ICVideonormProperty(ICImageSource source) : base(source, PropertyID.VideoNorm, Guid.Parse("{6d3e2a91-8c47-4b0f-b2d5-93e7c1a4f826}"), "Virtual")
        {
            var interfaces = new List<PropertyInterface>();

            Elements = new List<ICPropertyElement>() {
                new ICPropertyElement(this, PropertyElementID.Value, interfaces, Guid.Parse("{c5a8f1d2-3e4b-4a79-8f60-1d2b7e9c4a13}")),
            };

            // The interface is built after the element because its constructor reads the element's
            // property and source.
            interfaces.Add(new VideoNormListInterface(Elements.First() as ICPropertyElement));
        }
    }
}
