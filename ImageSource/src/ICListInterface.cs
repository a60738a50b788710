/*
 * Presents a device property that maps to a fixed set of strings as a list choice, caching the
 * allowed strings, the default string and the current one. Update refreshes the cache from the
 * device. The Value setter asks the base change hook, then writes the device before the cache, so
 * a throwing write leaves the cached value as it was.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace ImageSource
{
    public class ICListInterface : ICVCDPropertyInterface, ListValueInterface
    {
        public BRARERIX.Imaging.VCDMapStringsProperty VCDMapStringsProperty { get; private set; }        

        private string _value;
        private string _default;
        private List<string> _values;

        public ICListInterface(PropertyElement element, PropertyInterfaceID id, BRARERIX.Imaging.VCDMapStringsProperty vcdmapStrItf)
            : base(element, id, vcdmapStrItf)
        {
            VCDMapStringsProperty = vcdmapStrItf;
            Update();
        }

        public override void Update()
        {
            base.Update();

            try
            {
                _values = VCDMapStringsProperty.Strings.ToList();
                // Default is an index into Strings, read through the range-property view of the
                // same object.
                _default = VCDMapStringsProperty.Strings[((BRARERIX.Imaging.VCDRangeProperty)VCDMapStringsProperty).Default];
                _value = VCDMapStringsProperty.String;                              
            }
            catch(Exception e)
            {
                // On failure the current value falls back to the default read on this pass, or to
                // the previous default if that read did not complete.
                _value = _default;
                Console.WriteLine(e.ToString());
            }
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
                    if (_value != value)
                    {
                        var ret = OnPropertyChange(value);
                        if (ret.Cancel) return;

                        VCDMapStringsProperty.String = value;
                        _value = value;
                        OnPropertyChanged();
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
            Value = _default;
        }
        public string Default { get { return _default; } }

        /// <summary>
        /// Returns the cached list built by the last successful Update.
        /// </summary>
        public IEnumerable<string> Values { get { return _values; } }
    }
}
