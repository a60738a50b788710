/*
 * Opens a named capture device through the BRARERIX imaging control, attaches a frame sink whose
 * filter chain runs the WDR filter, and forwards device, property and image events to an
 * ImageSourceEventContext. The constructor's order matters: the WDR filter must exist before the
 * sink wraps it, and the property list, which creates VCDUtil, must be built before WDR setup
 * reads the multi-frame output settings. Property callbacks rebuild the sink when the video format
 * changes and keep the WDR filter in step with the camera's multi-frame output (MFO) mode. AutoWDR
 * drives both together and saves and restores exposure, gain, reference and white balance around
 * it. ICProperty, ICPropertyElement and the interface classes wrap the VCD property tree, so each
 * interface can be gated by an availability constraint and can veto changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CameraInfo;
using ImageSource.COM;
using BRARERIX.Imaging;
using BRARERIX.Imaging.Interfaces;
using Util;

namespace ImageSource
{
    // --------------------------------------------------------------------
    /// <summary>
    /// This class represents a capture device.
    /// </summary>
    public class ICImageSource : ImageSource, IDisposable
    {
        #region WDR
        /// <summary>
        /// Processes frames inside the sink's filter chain. Its Enabled, AutoExposure, Stacking and
        /// BufferCount follow the device's multi-frame output settings.
        /// </summary>
        private WdrFilter _wdrFilter;
        private bool _autoWDR;
        /// <summary>
        /// True only while the AutoWDR setter runs. During that time itf_PropertyChanged and
        /// RemapMultiFrameOutputModeproperty skip their work, so the setter's own device writes
        /// don't re-enter them.
        /// </summary>
        private bool _blockMfoRemap;
        /// <summary>
        /// Tonemapping state saved when AutoWDR turns on and written back when it turns off.
        /// </summary>
        private bool _tonemappingWasEnabled;

        /// <summary>
        /// Automatic gain and exposure switch states, saved by PrepareWDRSpecificProperties and
        /// restored by ResetWDRSpecificProperties.
        /// </summary>
        private bool gainAuto;
        private bool exposureAuto;
        private float lastGainValue;
        private int lastReferenceValue;
        /// <summary>
        /// Static, so it is shared by all instances: whichever device last ran
        /// PrepareWDRSpecificProperties decides what any Reset restores.
        /// </summary>
        private static bool lastWbSwitch;
        /// <summary>
        /// Created in InitPorperties. Every WDR method reads and writes device settings through it,
        /// so it must exist before InitWDR runs.
        /// </summary>
        private VCDUtil VCDUtil;

        /// <summary>
        /// A list of <see cref="Property"/>s that are available for display.
        /// </summary>
        public List<Property> PropertyList { get; private set; }

        /// <summary>
        /// Set from the driver's device subclass when the device opens.
        /// ICPropertyInterface.OnPropertyInvalid checks format changes only when this is true.
        /// </summary>
        public bool IsSony13MP { get; private set; }
        public bool IsUSBConverter { get; private set; }
        /// <summary>
        /// Taken from the device when it reports one; otherwise derived from the device name by
        /// ICImageSourceFactory.
        /// </summary>
        public String SerialNumber { get; private set; }
        #endregion
        private string _deviceName = String.Empty;
        private bool _disposed;
        private BRARERIX.Imaging.ICImagingControl _ic;
        private IEnumerable<Property> _properties;
        private ImageSourceEventContext _eventContext;
        /// <summary>
        /// Volatile because StartLive and StopLive write it while the image handler, which runs in
        /// multithreaded mode, reads it to decide whether to forward frames.
        /// </summary>
        private volatile bool _liveVideoRunning;

        // --------------------------------------------------------------------

        public ICImageSource(string name, ImageSourceEventContext eventContext)
        {
            _eventContext = eventContext;
            // The Prepare and Prepared events bracket the whole open sequence.
            _eventContext.OnDevicePrepare();

            // Must exist before SetInternalDevice runs, because its CreateSink call wraps this
            // filter in the frame filter container.
            _wdrFilter = new WdrFilter(this);
            SetInternalDevice(name);
            InitPorperties();

            // Needs VCDUtil, which InitPorperties creates.
            InitWDR();
            _eventContext.OnDevicePrepared();

        }


        #region Implementation

        public BRARERIX.Imaging.ICImagingControl IC
        {
            get { return _ic; }
        }

        // --------------------------------------------------------------------
        private void ValidateDevice()
        {
            // Guards the public members: after Dispose, _ic is null, so callers get
            // ObjectDisposedException.
            if (_disposed || _ic == null)
                throw new ObjectDisposedException("Object disposed");
        }

        // --------------------------------------------------------------------
        public override string ToString()
        {
            return _ic.Device;
        }


        private void SetInternalDevice(string name)
        {
            Log.WriteLine("SetInternalDevice");
            // Null or empty names are rejected before any control is created.
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("Invalid device name.");
            _deviceName = name;

            // Create and open capture device
            _ic = new BRARERIX.Imaging.ICImagingControl();
            _ic.OverlayBitmapPosition = PathPositions.None;

            // Checked outside the try below, so an unknown name surfaces as this exception rather
            // than as the generic open failure.
            if (!_ic.Devices.Any(device => device.Name == name))
                throw new Exception("Device does not exist.");
            _ic.Device = name;
            // Any failure from here on, including sink or event setup, is replaced by a single
            // generic exception.
            try {
                if (_ic.DeviceValid) {
                    string serialNumber = String.Empty;
                    if (_ic.DeviceCurrent.GetSerialNumber(out serialNumber)) {
                        SerialNumber = serialNumber;
                    }
                    else
                    {
                        SerialNumber = ICImageSourceFactory.SerialFromName(name);
                    }
                    // The sink type is chosen from the video format currently selected on the
                    // device.
                    CreateSink();
     
                    // Frames reach the application only through the sink and ImageAvailable, not
                    // through a built-in display.
                    _ic.LiveDisplay = false;
                    _ic.OverlayBitmapPosition = PathPositions.None;
                    
                    _ic.DeviceLost += _ic_DeviceLost;
                    // Image and device-lost events are raised on worker threads, not the UI
                    // thread.
                    _ic.ImageAvailableExecutionMode = EventExecutionMode.MultiThreaded;
                    _ic.DeviceLostExecutionMode = EventExecutionMode.MultiThreaded;

                    // Driver and camera info are optional. If reading them fails, the device still
                    // opens as RGGB and not Sony 13MP, and IsUSBConverter keeps its default of
                    // false.
                    try
                    {
                        BRARERIXDriverInfoPropertySet driverInfoPropery = new BRARERIXDriverInfoPropertySet(_ic.DeviceCurrent.GetInternalInterface<IKSPropertySet>());

                        //CameraInformation
                        ICameraInformation cameraInfo = CameraInformation.Get(_ic.DeviceCurrent.GetInternalInterface<Object>());

                        LogDeviceInfo(driverInfoPropery, cameraInfo);

                        IsUSBConverter = (DeviceClass.USBCONVERTER_CONEXANT == driverInfoPropery.DeviceClass);

                        // True when the subclass is one of the three listed values.
                        IsSony13MP = (driverInfoPropery.DeviceSubClass == 0x8457) ||
                            (driverInfoPropery.DeviceSubClass == 0x8407) ||
                            (driverInfoPropery.DeviceSubClass == 0x8447);

                        UpdateBayerFormat(driverInfoPropery, cameraInfo);
 
                    }
                    catch
                    {
                        IsSony13MP = false;
                        BayerFormat = BayerFormat.RGGB;
                    }
                }
            }
            catch {
                throw new Exception("Failed to open video capture device.");
            }
        }

        /// <summary>
        /// A mono camera is always MONO. Otherwise the driver's colour-enhance value picks the
        /// pattern: 0 to 3 give BGGR, GBRG, GRBG and RGGB (for example, 2 gives GRBG); -2 falls
        /// back to a lookup by device name, sensor type and subclass; any other value gives MONO.
        /// </summary>
        private void UpdateBayerFormat(BRARERIXDriverInfoPropertySet driverInfo, ICameraInformation camInfo)
        {

            if (camInfo.DeviceType == CameraInfo.DeviceType.MONO)
            {
                BayerFormat = BayerFormat.MONO;
            }
            else
            { 
                switch (driverInfo.ColorEnhancePropValue)
                {
                    case -2: //Not available - so we have Conexant -> Figure Out !!!
                        BayerFormat = BayerPatternInfo.GetBayerFormat(_ic.Device, camInfo.SensorType, driverInfo.DeviceSubClass);
                        break;
                    case 0: //BGGR
                        BayerFormat = BayerFormat.BGGR;
                        break;
                    case 1: //GBRG
                        BayerFormat = BayerFormat.GBRG;
                        break;
                    case 2: //GRBG
                        BayerFormat = BayerFormat.GRBG;
                        break;
                    case 3: //RGGB
                        BayerFormat = BayerFormat.RGGB;
                        break;
                    default: 
                        BayerFormat = BayerFormat.MONO;
                        break;
                }
            }
        }

        private void LogDeviceInfo(BRARERIXDriverInfoPropertySet driverInfo, ICameraInformation camInfo)
        {

            int bayer = driverInfo.ColorEnhancePropValue;
            // Names are offset by two, so -2 maps to "Not Supported", -1 to "MONO" and 0 to 3 to
            // the four patterns; a value of 3 indexes 5, "RGGB".
            string[] bayerFormatStr = { "Not Supported", "MONO", "BGGR", "GBRG", "GRBG", "RGGB"};

            //driverinfo
            Log.WriteLine("ModelName: " + driverInfo.ModelName);
            Log.WriteLine("DeviceClass: " + driverInfo.DeviceClass);
            Log.WriteLine("DeviceSubClass: " + driverInfo.DeviceSubClass);
            Log.WriteLine("Driver Version: " + driverInfo.DriverVersion.ToString());

            //camera info
            Log.WriteLine("Sensor: " + bayerFormatStr[2 + bayer] + $"({camInfo.DeviceType.ToString()})");

            Log.WriteLine("-------------------------------------------------------------");

        }

 
        /// <summary>
        /// Replaces the control's sink with one matching the current format. Y16 and Y800 keep
        /// their own subtype, RGB6 keeps RGB6, and every other format is delivered as RGB32.
        /// </summary>
        private void CreateSink()
        {
            FrameHandlerSink internalSink = null;

            var videoFormatDescr = _ic.VideoFormat;

            if (_ic.VideoFormatCurrent.FrameType.Subtype == MediaSubtypes.Y16 || _ic.VideoFormatCurrent.FrameType.Subtype == MediaSubtypes.Y800)
            {
                // Create a Sink using the Y16 or Y800 Type:
                internalSink = new BRARERIX.Imaging.FrameHandlerSink(false, 0, new BRARERIX.Imaging.FrameType(_ic.VideoFormatCurrent.FrameType.Subtype));
                _ic.Sink = internalSink;
            }
            else if (_ic.VideoFormatCurrent.FrameType.FourCC == "RGB6") //special sink for HDR image
            {
                internalSink = new BRARERIX.Imaging.FrameHandlerSink(false, 0, new BRARERIX.Imaging.FrameType("RGB6"));
                _ic.Sink = internalSink;
            }
            else
            {
                // Use default RGB Type:
                internalSink = new BRARERIX.Imaging.FrameHandlerSink(false, 0, new BRARERIX.Imaging.FrameType("RGB32"));
                _ic.Sink = internalSink;
            }
      
            // The container wraps the WDR filter, and its ImageAvailable drives
            // _ic_ImageAvailable, so every frame passes the WDR filter before reaching the event
            // context.
            var filterImpl = new FrameFilterContainer(_wdrFilter, _ic.Device);
            filterImpl.ImageAvailable += _ic_ImageAvailable;
            internalSink.FrameFilters.Add(_ic.FrameFilterCreate(filterImpl));


        }

        /// <summary>
        /// Subscribes to every interface of the factory-built properties, then exposes the list and
        /// prepends the binning/skipping property. That property is added after the loop, so its
        /// interfaces are not wired to these handlers.
        /// </summary>
        private void InitPorperties()
        {
            var properties = ICPropertyFactory.CreateProperties(this);
            foreach (var prop in properties)
            {
                foreach (var elem in prop.Elements)
                {
                    foreach (var itf in elem.Interfaces)
                    {
                        itf.PropertyBeforeChange += itf_PropertyChange;
                        itf.PropertyChanged += itf_PropertyChanged;
                        itf.PropertyChanging += itf_PropertyChanging;
                        // Only IC interfaces raise PropertyInvalid, the veto path implemented in
                        // OnPropertyInvalid.
                        if (itf is ICPropertyInterface)
                        {
                            (itf as ICPropertyInterface).PropertyInvalid += itf_PropertyInvalid;
                        }
                    }
                }
            }
            // PropertyList and _properties refer to the same list, so the insert below shows up in
            // both.
            PropertyList = properties;
            _properties = properties;
            properties.Insert(0, new ICBinningSkippingProperty(this));
            _properties = properties;

            VCDUtil = new VCDUtil(this);
        }



        /// <summary>
        /// Subscribe Parameter eventing:
        /// </summary>
        private void itf_PropertyInvalid(object sender, PropertyUpdateEventArgs e)
        {
            _eventContext.OnPropertyInvalid(e);
        }

        /// <summary>
        /// Event callback for the Device Lost event
        /// </summary>
        /// <param name="sender">Sender of the event Object</param>
        /// <param name="e">EventParameter</param>
        private void _ic_DeviceLost(object sender, ICImagingControl.DeviceLostEventArgs e)
        {
            // Reports the name this source was opened with.
            DeviceLostEventArgs eventargs = new DeviceLostEventArgs(this)
            {
                DeviceName = _deviceName
            };
            _eventContext.OnDeviceLost(eventargs);
        }

        private void InitWDR()
        {
            RemapMultiFrameOutputModeproperty();
        }

        /// <summary>
        /// Turning this on saves tonemapping, forces it on at intensity 1.5, enables MFO with
        /// stacking and auto, mirrors that on the WDR filter, and saves then pins exposure, gain,
        /// reference and white balance; turning it off restores them. Without MFO, only highlight
        /// reduction and tonemapping follow the value.
        /// </summary>
        public bool AutoWDR
        {
            get { return _autoWDR; }
            set
            {
                // Setting the current value again does nothing, so saved settings are not
                // overwritten by pinned ones.
                if (_autoWDR == value)
                {
                    return;
                }

                // Set before the device writes below, so their property events don't run Prepare
                // or Reset a second time.
                _blockMfoRemap = true;

                if (VCDUtil.MfoAvailable)
                {
                    if (value)
                    {
                        _tonemappingWasEnabled = VCDUtil.TonemappingEnabled;
                        VCDUtil.TonemappingEnabled = true;
                        VCDUtil.TonemappingIntensity = 1.5f;
                    }
                    else
                    {
                        VCDUtil.TonemappingEnabled = _tonemappingWasEnabled;
                    }
                    VCDUtil.MfoEnabled = value;
                    VCDUtil.MfoStacking = value;
                    VCDUtil.MfoAuto = value;

                    // The buffer count is read back from the device after MFO has been
                    // reconfigured.
                    _wdrFilter.BufferCount = VCDUtil.MfoBufferCount;
                    _wdrFilter.Stacking = value;
                    _wdrFilter.Enabled = value;
                    _wdrFilter.AutoExposure = value;

                    // Equal values already returned early, so this runs Prepare when turning on
                    // and Reset when turning off.
                    if (!_autoWDR & value)
                    {
                        PrepareWDRSpecificProperties();
                    }
                    else if (_autoWDR && !value)
                    {
                        ResetWDRSpecificProperties();
                    }
                }
                else
                {
                    VCDUtil.HighlightReduction = value;
                    VCDUtil.TonemappingEnabled = value;
                }
                _autoWDR = value;
                _blockMfoRemap = false;
            }
        }

        /// <summary>
        /// Saves each present auto switch and value, then pins them: auto exposure, auto gain and
        /// auto white balance off, gain 0, exposure auto-reference 128 and brightness 0. Interfaces
        /// the device lacks are skipped, and their saved fields keep whatever they held before.
        /// </summary>
        private void PrepareWDRSpecificProperties()
        {
            if (VCDUtil.ExposureSwitchItf != null)
            {
                exposureAuto = VCDUtil.ExposureSwitchItf.Switch;
                VCDUtil.ExposureSwitchItf.Switch = false;
            }

            if (VCDUtil.GainSwitchItf != null)
            {
                gainAuto = VCDUtil.GainSwitchItf.Switch;
                VCDUtil.GainSwitchItf.Switch = false;
            }

            if (VCDUtil.GainInterface != null)
            {
                lastGainValue = VCDUtil.GainValue;
                VCDUtil.GainValue = 0;
            }
               
            var refFind = VCDUtil.FindInterface(PropertyID.Exposure, PropertyElementID.AutoReference, PropertyInterfaceID.Range);
            RangeInterface reference = refFind as RangeInterface;
            if (reference != null)
            {
                lastReferenceValue = reference.Value;
                reference.Value = 128;
            }

            VCDUtil.BrightnessValue = 0;

            var swUtil = VCDUtil.FindInterface(PropertyID.WhiteBalance, PropertyElementID.Auto, PropertyInterfaceID.Switch);
            SwitchInterface wbAuto = swUtil as SwitchInterface;
            if (wbAuto != null)
            {
                lastWbSwitch = wbAuto.Switch;
                wbAuto.Switch = false;
            }
        }

        /// <summary>
        /// Writes back what PrepareWDRSpecificProperties saved, for the same interfaces; brightness
        /// is not among them.
        /// </summary>
        private void ResetWDRSpecificProperties()
        {
            if (VCDUtil.ExposureSwitchItf != null)
            {
                VCDUtil.ExposureSwitchItf.Switch = exposureAuto;
            }
            
            if (VCDUtil.GainSwitchItf != null)
            {
                VCDUtil.GainSwitchItf.Switch = gainAuto;
            }

            if (VCDUtil.GainInterface != null)
            {
                VCDUtil.GainValue = lastGainValue;
            }
               
            var refFind = VCDUtil.FindInterface(PropertyID.Exposure, PropertyElementID.AutoReference, PropertyInterfaceID.Range);
            RangeInterface reference = refFind as RangeInterface;
            if (reference != null)
            {
                reference.Value = lastReferenceValue;
            }

            var swUtil = VCDUtil.FindInterface(PropertyID.WhiteBalance, PropertyElementID.Auto, PropertyInterfaceID.Switch);
            SwitchInterface wbAuto = swUtil as SwitchInterface;
            if (wbAuto != null)
            {
                wbAuto.Switch = lastWbSwitch;
            }
        }

        /// <summary>
        /// While MFO is enabled, the filter copies auto, stacking and buffer count from the device;
        /// otherwise the filter is disabled. On devices without MFO the filter is left as it is.
        /// </summary>
        private void RemapMultiFrameOutputModeproperty()
        {
            if (_blockMfoRemap)
            {
                return;
            }
            if (VCDUtil.MfoAvailable)
            {
                if (VCDUtil.MfoEnabled)
                {
                    _wdrFilter.Enabled = true;
                    _wdrFilter.AutoExposure = VCDUtil.MfoAuto;
                    _wdrFilter.Stacking = VCDUtil.MfoStacking;
                    _wdrFilter.BufferCount = VCDUtil.MfoBufferCount;
                }
                else if (!VCDUtil.MfoEnabled || (!VCDUtil.MfoAuto && !VCDUtil.MfoStacking))
                {
                    _wdrFilter.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Subscribe Parameter eventing:
        /// </summary>
        private void itf_PropertyChanged(object sender, PropertyUpdateEventArgs e)
        {
            // Switching the multi-frame output mode on or off from the property tree saves or
            // restores the WDR settings the same way AutoWDR does; while AutoWDR switches it, the
            // setter does that itself.
            if (e.PropertyID == PropertyID.MultiFrameOutputMode)
            {
                // Only the Value element triggers prepare or reset, and its sender must be a
                // SwitchInterface for the cast below.
                if (e.ElementID == PropertyElementID.Value && !_blockMfoRemap)
                {
                    if (((SwitchInterface)sender).Switch)
                    {
                        PrepareWDRSpecificProperties();
                    }
                    else
                    {
                        ResetWDRSpecificProperties();
                    }
                }
                // Runs for every MFO element change, so edits to auto, stacking or buffer count
                // also reach the filter.
                RemapMultiFrameOutputModeproperty();
            }
            // Forwarded after the local handling, so listeners see the filter already updated.
            _eventContext.OnPropertyChanged(e);
        }

        private void itf_PropertyChange(object sender, PropertyUpdateEventArgs e)
        {
            _eventContext.OnPropertyBeforeChange(e);
        }

        private void itf_PropertyChanging(object sender, PropertyUpdateEventArgs e)
        {
            PropertyID id = e.PropertyID;
            // A format change rebuilds the sink and filter chain from whatever format the device
            // reports at this point.
            if (id == PropertyID.VideoFormat)
            {
                CreateSink();
            }
            _eventContext.OnPropertyChanging(e);
        }

        private void _ic_ImageAvailable(object sender, ImageReadyEventArgs e)
        {
            // Frames arriving while the flag is clear, such as during stop, are dropped.
            if (_liveVideoRunning)
            {
                _eventContext.OnImageReady(e);
            }
        }

        public bool LivePause
        {
            get { return _ic.LivePause; }
            set { _ic.LivePause = value; }
        }

        public BayerFormat BayerFormat { get; private set; }

        public bool DeviceValid
        {
            get
            {
                ValidateDevice();
                return _ic.DeviceValid;
            }
        }

        public bool LiveVideoRunning
        {
            get
            {
                ValidateDevice();
                return _ic.DeviceValid && _ic.LiveVideoRunning;
            }
        }

        public void StartLive()
        {
            ValidateDevice();
            // Starting a device that is invalid or already running skips the start, but the flag
            // below is still set.
            if (_ic.DeviceValid && !_ic.LiveVideoRunning)
            {
                // Failures from the start call are swallowed; in that case OnLiveStarted is not
                // raised.
                try {
                    _eventContext.OnLiveStart();
                    _ic.LiveStart();
                    Console.WriteLine("ICImagingControl::StartLive");
                    _eventContext.OnLiveStarted();
                }
                catch { }
            }
            _liveVideoRunning = true;
          
        }

        public void StopLive()
        {
            ValidateDevice();
            // Cleared before stopping, so frames that still arrive are not forwarded.
            _liveVideoRunning = false;
            if (_ic.DeviceValid && _ic.LiveVideoRunning) {
                try {
                    _eventContext.OnLiveStop();
                    _ic.LiveStop();
                    Console.WriteLine("ICImagingControl::StopLive");
                }
                catch
                {

                }
            }
        }

        public IEnumerable<Property> Properties
        {
            get { ValidateDevice(); return _properties; }
        }

        /// <summary>
        /// Managed teardown stops live video, detaches and disposes the sink before the control,
        /// then forces a collection. The disposed flag is set either way, so later calls throw
        /// through ValidateDevice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing && _ic != null) {
                if (_ic.LiveVideoRunning) _ic.LiveStop();

                // This unfortunate kludge is part of the ridiculously strange
                // (though perhaps necessary for their library design?) 
                // dependencies that exist within the BRARERIX library.
                // Basically, you must disconnect the sink, explicitly dispose of
                // it or dispose off the ICImagingControl itself otherwise you get 
                // an ObjectInvalid exception on the sink.
                var sink = _ic.Sink;
                _ic.Sink = null;
                sink.Dispose();
                _ic.Dispose();
                _ic = null;

                // This stops the COM thread, freeing resources.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            _disposed = true;
        }

        // --------------------------------------------------------------------
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion


    }

    // --------------------------------------------------------------------

	public class ICProperty : PropertyBase
	{
        static ICProperty()
        {
            // Runs once before the first ICProperty is used, so localized names resolve from these
            // resources.
            LocalizationManager.Resource = Localization.ResourceManager;
        }
        
		/// <summary>
		/// The ID is looked up from the item GUID. The category is the first category map entry
		/// listing that GUID, or the default key if none does, and each VCD element becomes an
		/// ICPropertyElement.
		/// </summary>
		public ICProperty(ICImageSource source, BRARERIX.Imaging.VCDPropertyItem item)
			: base(ICPropertyFactory.PropertyIDs[item.ItemGUID], item.ItemGUID, "Virtual")
		{
            Source = source;
            // Find the category where this property GUID exists.
            Category = source.IC.VCDPropertyItems.CategoryMap.ItemIDs.FirstOrDefault(i => i.Value.Any(v => v == item.ItemGUID)).Key;
            
            var elements = new List<ICPropertyElement>();
            foreach (BRARERIX.Imaging.VCDPropertyElement element in item.Elements)
            {
                elements.Add(new ICPropertyElement(this, element));
            }
            Elements = elements;
        }

        /// <summary>
        /// Used for properties not backed by a VCD item; the name comes from the ID.
        /// </summary>
        public ICProperty(ICImageSource source, PropertyID id, Guid guid, string category ="Virtual")
            : base(id, guid, category)
        {
            Source = source;
            Name = ID.ToFriendlyString();
        }

        //---------------------------------------------------------------------
        public ImageSource Source { get; protected set; }
	}

	// --------------------------------------------------------------------

	public class ICPropertyElement : PropertyElementBase
	{
        /// <summary>
        /// Dashes and spaces become underscores before the resource lookup, so a key "a-b c" reads
        /// "PropertyElementIDStr_a_b_c".
        /// </summary>
        private static String GetElementName(String key)
        {
            var resid = key.Replace('-', '_');
            resid = resid.Replace(' ', '_');
            return Localization.ResourceManager.GetString("PropertyElementIDStr_" + resid);
        }
        
        /// <summary>
        /// Concrete class for each interface kind. Each class needs a constructor taking the
        /// element, the ID and the VCD interface, because instances are created through Activator.
        /// </summary>
        private static readonly Dictionary<PropertyInterfaceID, Type> IDMap = new Dictionary<PropertyInterfaceID, Type>() {
            { PropertyInterfaceID.AbsoluteValue, typeof(ICAbsoluteValueInterface) },
            { PropertyInterfaceID.Button, typeof(ICButtonInterface) },
            { PropertyInterfaceID.MapStrings, typeof(ICListInterface) },
            { PropertyInterfaceID.Range, typeof(ICRangeInterface) },
            { PropertyInterfaceID.Switch, typeof(ICSwitchInterface) },
        };

		public ICPropertyElement(ICProperty property, BRARERIX.Imaging.VCDPropertyElement element)
			: base(property, ICPropertyFactory.ElementIDs[element.ElementGUID], element.ElementGUID)
		{
            Name = GetElementName(ID.ToString());
			var itfs = new List<ICPropertyInterface>();

			// Some properties (e.g. whitebalance) have no elements, but instead have
			// interfaces directly attaced to them.			
			if (element.InterfaceIDs.Length > 0)
			{
				// Each known interface GUID the element supports becomes one wrapper. An interface
				// ID missing from IDMap would throw here.
				foreach (var keyValue in ICPropertyFactory.InterfaceIDs)
				{
					if (element.FindInterface(keyValue.Key) == null)
						continue;
					itfs.Add((ICPropertyInterface)Activator.CreateInstance(
						IDMap[keyValue.Value], this, keyValue.Value, element.FindInterface(keyValue.Key)));
				}
			}

			Interfaces = itfs;
			// Interfaces refers to the same list, so sorting after the assignment still orders it
			// by the interface ID's numeric value.
			itfs.Sort((a, b) => Convert.ToInt32(a.ID) - Convert.ToInt32(b.ID));
		}

        private static PropertyInterface CreateItf(ICPropertyElement elem, Type type, PropertyInterfaceID id, BRARERIX.Imaging.VCDPropertyInterface vcdItf)
        {
            return (Activator.CreateInstance(type, elem, id, vcdItf) as ICPropertyInterface);
        }

        /// <summary>
        /// Wraps ready-made interfaces; the name is the raw ID text.
        /// </summary>
        public ICPropertyElement(Property property, PropertyElementID id, IEnumerable<PropertyInterface> interfaces, Guid guid)
            : base(property, id, guid)
        {
            Name = id.ToString();
            Interfaces = interfaces;
        }
	}

	// --------------------------------------------------------------------

	public abstract class ICPropertyInterface : PropertyInterfaceBase
	{
        //---------------------------------------------------------------------
        /// <summary>
        /// Invalid Property Event ( might lead to damage) 
        /// </summary>
        public event EventHandler<PropertyUpdateEventArgs> PropertyInvalid;
  

		public ICPropertyInterface(PropertyElement element, PropertyInterfaceID id)
			: base(element, id)
		{
			ID = id;
			Name = ID.ToString();
			Element = element;
		}

        //---------------------------------------------------------------------
        protected override void OnPropertyInvalid(PropertyUpdateEventArgs e)
        {

            // Video format and frame rate changes are never vetoed, nor are properties or sources
            // of other kinds.
            if (Element.Property.ID == PropertyID.VideoFormat)
            {
                return;
            }

            if (Element.Property.ID == PropertyID.Framerate )
            {
                return;
            }

            if ((Element.Property is ICProperty) == false)
            {
                return;
            }

            ICProperty prop = (ICProperty)Element.Property;
                       
            if ( (prop.Source is ICImageSource) == false)
            {
                return;
            }

            ICImageSource source = (ICImageSource)prop.Source;


            // Only Sony 13MP sources with a PropertyInvalid subscriber are checked.
            if (PropertyInvalid != null && source.IsSony13MP)
            {
  
                // Any lookup or parse failure is swallowed and leaves the change allowed.
                try
                {
                    Property videoProprty = source.Properties.FirstOrDefault(p => p.ID == PropertyID.VideoFormat);

                    ListValueInterface itf = videoProprty.Elements.First().Interfaces.First() as ListValueInterface;

                    // Reads the width from the format text: "RGB32 (2592x1944)" yields
                    // "(2592x1944)", which loses its first and last characters and splits at 'x'
                    // into 2592 and 1944.
                    string[] listItems = itf.Value.Split(' ');

                    if (listItems.Length > 1)
                    {
                        listItems[1] = listItems[1].Substring(1,listItems[1].Length-2);
                        listItems = listItems[1].Split('x');

                        if (listItems.Length > 1)
                        {
                            Size vSize = new Size(Convert.ToInt32(listItems[0]), Convert.ToInt32(listItems[1]));

                            // A width above 2000, as in that example, raises PropertyInvalid and
                            // cancels the change.
                            if (vSize.Width > 2000)
                            {
                                PropertyInvalid(
                                this,
                                new PropertyUpdateEventArgs(this.Element.Property.ID, this.Element.ID, this.ID, null)
                                    );
                                e.Cancel = true;
                            }
                        }

                    }
                }
                catch
                {
                }
            }
        }
    }
    // --------------------------------------------------------------------
    public abstract class ICVCDPropertyInterface : ICPropertyInterface
    {
        public delegate bool AvailabilityConstraintDelegate(ImageSource s, Property p, PropertyElement e, PropertyInterface i);

		public ICVCDPropertyInterface(PropertyElement element, PropertyInterfaceID id, BRARERIX.Imaging.VCDPropertyInterface vcdItf)
			: base(element, id)
		{
            // The constraint key joins the three ID names; for example, Exposure, Value and Range
            // give "ExposureValueRange".
            string key = element.Property.ID.ToString() + element.ID.ToString() + id.ToString();
            if (ICPropertyFactory.AvailabilityConstraints.ContainsKey(key))
            {
                AvailabilityConstraint = ICPropertyFactory.AvailabilityConstraints[key];
            }
			VCDInterface = vcdItf;
			Guid = vcdItf.InterfaceGUID;
        }

        //---------------------------------------------------------------------
        private AvailabilityConstraintDelegate AvailabilityConstraint;

       //---------------------------------------------------------------------
        public BRARERIX.Imaging.VCDPropertyInterface VCDInterface { get; private set;}
        //---------------------------------------------------------------------
        public override bool Available
        {
            get
            {
                // Available only when the VCD interface exists and reports itself available, and,
                // if a constraint was registered, the constraint also agrees.
                bool available = (VCDInterface != null && VCDInterface.Available);
                if (AvailabilityConstraint != null)
                {
                    available = available && AvailabilityConstraint(((ICProperty)Element.Property).Source, Element.Property, Element, this);
                }
                return available;
            }
        }

        /// <summary>
        /// Reported as writable when no VCD interface exists.
        /// </summary>
        public override bool ReadOnly { get { return VCDInterface != null && VCDInterface.ReadOnly; } }

        // --------------------------------------------------------------------
		public override void Update()
		{
			if (VCDInterface != null)
				VCDInterface.Update();
		}
    }
}
