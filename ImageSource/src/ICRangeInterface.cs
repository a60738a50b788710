/*
 * Wraps a VCD range property, caching its value, minimum, maximum and default, and writes changes
 * through to the device with cancellable change events.
 */
using CameraInfo;
using System.Runtime.ExceptionServices;
using ImageSource.COM;

using BRARERIX.Imaging;
using BRARERIX.Imaging.Interfaces;




namespace ImageSource
{
    // --------------------------------------------------------------------
    /// <summary>
    /// Implementation of an Enhanced VCDRangeProperty
    /// </summary>
    public class ICRangeInterface : ICVCDPropertyInterface, RangeInterface
	{
        private int _value;
        private int _min;
        private int _max;
        private int _default;

        //---------------------------------------------------------------------
	    public ICRangeInterface(PropertyElement element, PropertyInterfaceID id, BRARERIX.Imaging.VCDRangeProperty vccdRangeItf)
            : base(element, id, vccdRangeItf)
		{
			VCDRangeInterface = vccdRangeItf;
		    // Fills the cache at construction.
		    Update();
		}

        #region RangeInterface
        //---------------------------------------------------------------------
		public BRARERIX.Imaging.VCDRangeProperty VCDRangeInterface { get; private set; }
		//---------------------------------------------------------------------
		public override void Update()
		{
			base.Update();
			// Read failures are swallowed, leaving the previous cached values, which are zero on
			// the first call.
			try
			{
				_value = VCDRangeInterface.Value;
				_min = VCDRangeInterface.RangeMin;
				_max = VCDRangeInterface.RangeMax;
				_default = VCDRangeInterface.Default;
			}
			catch { }
		}
        //---------------------------------------------------------------------
		public override void Reset() { Value = Default; }
        //---------------------------------------------------------------------
		public int Value
		{
			// Returns the cached value; call Update to pick up changes made on the device.
			get { return _value; }
			set
			{
				// Equal values skip both the device write and the events. A cancelled
				// OnPropertyChange leaves cache and device unchanged; otherwise the cache and then
				// the device are updated before PropertyChanged is raised.
				if (_value != value)
				{
				    if (OnPropertyChange(value).Cancel)
				    {
				        return;
				    }
					_value = value;
					VCDRangeInterface.Value = value;
				    OnPropertyChanged();
				}
			}
		}
        //---------------------------------------------------------------------
		public int Minimum { get { return _min; } }
        //---------------------------------------------------------------------
		public int Maximum { get { return _max; } }
        //---------------------------------------------------------------------
		public int Default { get { return _default; } }
        //---------------------------------------------------------------------
      
		#endregion
    }
}
