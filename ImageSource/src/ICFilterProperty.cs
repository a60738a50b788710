using System;

namespace ImageSource
{
    /// <summary>
    /// Interfaces of properties that exist only in this program, not on the device.
    /// </summary>
    public static class ICFilterProperty
    {
        /// <summary>
        /// A switch kept in memory; the value given at construction is its start value and default.
        /// </summary>
        public class CustomSwitchInterface : ICPropertyInterface, SwitchInterface
        {
            private bool _value;
            private bool _default;

            public CustomSwitchInterface(PropertyElement element, bool value) : base(element, PropertyInterfaceID.Switch)
            {
                _value = value;
                _default = value;
            }

            public override bool Available { get { return true; } }
            public override bool ReadOnly { get { return false; } }

            public bool Switch
            {
                get { return _value; }
                set
                {
                    if (_value == value)
                    {
                        return;
                    }
                    if (OnPropertyChange(value).Cancel)
                    {
                        return;
                    }
                    _value = value;
                    OnPropertyChanged();
                }
            }

            public bool Default { get { return _default; } }

            public override void Reset() { Switch = Default; }
        }
    }
}
