/*
 * Exposes an on/off device property whose cached state is refreshed by Update and written through
 * the Switch setter. A write asks the base change hook, sets the device, updates the cache and
 * notifies listeners. It then starts a one-shot timer that, after about 5.5 seconds, refreshes
 * every other interface of the owning property, so values the device adjusts in response are
 * picked up. Reset turns the switch on for automatic elements and a few listed properties, and off
 * otherwise.
 */
using System;
using System.Threading;

namespace ImageSource
{
    public class ICSwitchInterface : ICVCDPropertyInterface, SwitchInterface
    {
        public BRARERIX.Imaging.VCDSwitchProperty VCDSwitchProperty { get; private set; }
        private Timer _updateTimer;
        private int _updateCount;


        public ICSwitchInterface(PropertyElement element, PropertyInterfaceID id, BRARERIX.Imaging.VCDSwitchProperty vcdSwitchItf)
            : base(element, id, vcdSwitchItf)
        {
            VCDSwitchProperty = vcdSwitchItf;
            Update();
        }

        /// <summary>
        /// Only Update and the setter change this cached state, so reads never reach the device.
        /// </summary>
        public bool _value;


        public override void Update()
        {
            base.Update();

            try
            {
                _value = VCDSwitchProperty.Switch;
            }
            catch
            {
            }
        }

        public bool Switch
        {
            get
            {
                return _value;
            }
            set
            {
                try
                {
                    if (_value != value)
                    {
                        var ret = OnPropertyChange(value);
                        if (ret.Cancel) return;

                        VCDSwitchProperty.Switch = value;
                        _value = value;
                        OnPropertyChanged();

                        _updateCount = 0;
                        // Unlike the button, these ticks send no notification and the count only
                        // adds delay. The first tick comes at 1000 ms and ticks 1 to 9 each
                        // reschedule 500 ms later. The tenth tick triggers the sibling refresh.
                        _updateTimer = new Timer(delegate (object o) {

                            ++_updateCount;
                            if (_updateCount < 10)
                            {
                                _updateTimer.Change(500, Timeout.Infinite);
                            }
                            else
                            {
                                foreach (var ele1 in Element.Property.Elements)
                                {
                                    foreach (var itf1 in ele1.Interfaces)
                                    {
                                        if (itf1 != this)
                                        {
                                            itf1.Update();
                                        }
                                    }
                                }
                            }

                        });
                        _updateTimer.Change(1000, Timeout.Infinite);
                    }
                }
                catch (Exception e)
                {
                    Util.Log.WriteException(e);
                }
            }
        }

        public override void Reset()
        {
            // An element with ID Auto resets to true even though Default is false. Any other
            // element resets to false unless its property is Highlightreduction or
            // PartialScanOffset.
            Switch = (Element.ID == PropertyElementID.Auto ||
                      Element.ID == PropertyElementID.AutoMaxValueAuto ||
                      Element.Property.ID == PropertyID.Highlightreduction ||
                      Element.Property.ID == PropertyID.PartialScanOffset ||
                      Default);
        }

        public bool Default { get { return false; } }
    }
}
