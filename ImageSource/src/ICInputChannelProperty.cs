/*
 * Exposes a device's input channel selection as a virtual property with one value element, backed
 * by a string-list interface. The constructor builds the element first and then adds the interface
 * to the list handed to that element, because the interface's constructor reads the element to
 * find its source. The interface loads channel names from the source's IC object in Update, takes
 * the first as the default and resets to it. Setting a value validates it, lets listeners cancel,
 * and switches the channel with live video paused.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ImageSource
{
    public class ICInputChannelProperty : ICProperty
    {
        private class InputChannelListInterface : ICPropertyInterface, ListValueInterface, PropertyInterface
        {
            private ICImageSource _source;
            private string _value;
            private string _default;
            private List<string> _values;

            public override bool Available
            {
                get
                {
                    return true;
                }
            }

            public override bool ReadOnly
            {
                get
                {
                    return false;
                }
            }

            public InputChannelListInterface(ICPropertyElement element)
              : base(element, PropertyInterfaceID.MapStrings)
            {
                Guid = Guid.Parse("{21239306-21e9-44c8-89d9-84d9c552d511}");
                element.Name = "InputChannel";
                // The source comes from the element's owning property. The `as` casts give null if
                // either the property or its source is of another type.
                _source = (element.Property as ICProperty).Source as ICImageSource;
                // The values are filled and the default applied at once, but only when the device
                // is valid and reports input channels. Otherwise _values stays null.
                Update();

            }

            public string Value
            {
                get
                {
                    return _value;
                }
                set
                {
                    try
                    {
                        // The setter returns silently, with no events, when the device is invalid
                        // or when checking DeviceValid throws.
                        if (!_source.DeviceValid)
                        {
                            return;
                        }
                    }
                    catch
                    {
                        // Presumably device is invalid in which case return.
                        return;
                    }
                    // A name that is not in the list from the last Update throws. A null value is
                    // rejected the same way.
                    if (!_values.Contains(value))
                    {
                        throw new Exception("Input Channel does not Exist");
                    }
                    if (OnPropertyChange().Cancel)
                    {
                        return;
                    }
                    // Live video is stopped around the channel switch and restarted only if it was
                    // running before.
                    bool isRunning = _source.LiveVideoRunning;
                    if (isRunning)
                    {
                        _source.StopLive();
                    }

                    _value = value;
                    _source.IC.InputChannel = _value;

                    if (isRunning)
                    {
                        _source.StartLive();
                    }
                    // This is reached only after a real change. The cancel and invalid-device
                    // paths return without raising it.
                    OnPropertyChanged();
                }
            }

            public string Default
            {
                get
                {
                    return _default;
                }
            }

            public IEnumerable<string> Values
            {
                get
                {
                    // A copy is returned, so callers cannot alter the stored list. Before any
                    // successful Update, the result is empty.
                    return _values == null ? new List<string>() : _values.ToList();
                }
            }

            public override void Update()
            {
                if ((_source.DeviceValid) && (_source.IC.InputChannelAvailable))
                {
                    _values = _source.IC.InputChannels.Select(inputChannel => inputChannel.Name).ToList();
                    _default = _source.IC.InputChannels[0].Name;
                    Reset();
                }
            }

            public override void Reset()
            {
                // Reset goes through the Value setter, so it gets the same checks, cancellation
                // and live-video restart.
                Value = Default;
            }
        }



        public ICInputChannelProperty(ICImageSource source) : base(source, PropertyID.InputChannel, Guid.Parse("{71bf9495-76fe-4a3f-a54e-ad8847995c1e}"), "Virtual")
        {
            var interfaces = new List<PropertyInterface>();

            Elements = new List<ICPropertyElement>() {

                new ICPropertyElement(this,
                    PropertyElementID.Value,
                    interfaces,
                    Guid.Parse("{360838e9-e480-43ef-abd3-10aef592b44e}")),
              };

            interfaces.Add(new InputChannelListInterface(Elements.First() as ICPropertyElement));


        }


    }
}
