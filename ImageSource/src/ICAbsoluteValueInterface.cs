/*
 * Wraps an absolute-valued device property and caches its value, range and default, so reads come
 * from the cache and not from the device. The constructor and each Update call refresh those
 * cached fields after the base refresh. A write through Value first asks the base change hook. A
 * cancel leaves everything untouched; otherwise the cache takes the requested number and the
 * device receives it clamped to its live range.
 */
using System;

namespace ImageSource
{
    public class ICAbsoluteValueInterface : ICVCDPropertyInterface, AbsoluetValueInterface
    {
        public BRARERIX.Imaging.VCDAbsoluteValueProperty VCDRAbsInterface { get; private set; }
        private double _value;
        private double _min;
        private double _max;
        private double _default;
        public ICAbsoluteValueInterface(PropertyElement element, PropertyInterfaceID id, BRARERIX.Imaging.VCDAbsoluteValueProperty vcdAbsValItf)
            : base(element, id, vcdAbsValItf)
        {
            VCDRAbsInterface = vcdAbsValItf;
            Update();
        }

        public override void Update()
        {
            base.Update();

            // If any read throws, the exception is swallowed and the fields read before it keep
            // their new values; on construction the remaining fields stay at zero.
            try
            {
                _value = VCDRAbsInterface.Value;
                _min = VCDRAbsInterface.RangeMin;
                _max = VCDRAbsInterface.RangeMax;
                _default = VCDRAbsInterface.Default;
            }
            catch
            {
            }
        }

        public override void Reset()
        {
            // Goes through the Value setter, so a cancelled change hook can stop the reset.
            Value = Default;
        }

        public string Unit { get { return VCDRAbsInterface.DimType; } }
        public AbsoluteValueDimFunction DimFunction 
        {
            get 
            {
                // Linear and Log map one to one; any other dimension function reports Other.
                switch (VCDRAbsInterface.DimFunction)
                {
                    case BRARERIX.Imaging.AbsDimFunction.Linear:
                        return AbsoluteValueDimFunction.Linear;
                    case BRARERIX.Imaging.AbsDimFunction.Log:
                        return AbsoluteValueDimFunction.Log;
                    default:
                        return AbsoluteValueDimFunction.Other;
                }
            }
        }

        public double Value 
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

                        _value = value;
                        // The clamp uses the device's current range, not the cached one. With a
                        // range of 0 to 100, setting 150 stores 150 in the cache but sends 100 to
                        // the device.
                        VCDRAbsInterface.Value = Math.Min(VCDRAbsInterface.RangeMax, Math.Max(VCDRAbsInterface.RangeMin, value));
                        OnPropertyChanged();
                    }
                }
                catch(Exception e)
                {
                    Util.Log.WriteException(e);
                }
            }
        }
        public double Minimum { get { return _min; } }
        public double Maximum { get { return _max; } }
        public double Default { get { return _default; } }

    }
}
