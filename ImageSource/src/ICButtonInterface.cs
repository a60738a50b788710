/*
 * Exposes a push-button device property and announces each push through the base change hooks. A
 * one-shot polling timer then repeats the change notification for a few seconds, so listeners can
 * re-read a state the device may still be settling into. At the end, every other interface of the
 * owning property is refreshed.
 */
using System;
using System.Threading;

namespace ImageSource
{
    public class ICButtonInterface : ICVCDPropertyInterface, ButtonInterface
    {
        public BRARERIX.Imaging.VCDButtonProperty VCDButtonProperty { get; private set; }
        private Timer _updateTimer;
        private int _updateCount;


        public ICButtonInterface(PropertyElement element, PropertyInterfaceID id, BRARERIX.Imaging.VCDButtonProperty vcdButtonItf)
            : base(element, id, vcdButtonItf)
        {
            VCDButtonProperty = vcdButtonItf;
        }



        public void Push()
        {
            try
            {
                var ret = OnPropertyChange();
                if (ret.Cancel) return;

                VCDButtonProperty.Push();
                OnPropertyChanged();

                _updateCount = 0;

                // The callback reschedules itself. The first tick comes at 1000 ms, and ticks 1 to
                // 9 each reschedule 500 ms later. On the tenth tick, about 5500 ms after the push,
                // the sibling interfaces are refreshed and no notification repeats.
                _updateTimer = new Timer(delegate (object o) {

                    OnPropertyChanged();

                    ++_updateCount;
                    if (_updateCount < 10)
                    {
                        _updateTimer.Change(500, Timeout. Infinite);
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
            catch(Exception e)
            {
                Util.Log.WriteException(e);
            }
        }

        public override void Reset()
        {
        }
    }
}
