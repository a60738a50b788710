/*
 * VCDUtil exposes camera settings of an ICImageSource as typed properties. Each accessor calls
 * FindInterface with a property ID, an element ID and an interface ID, which walks the source's
 * property list to the element and then to the interface, and casts the result to the expected
 * interface type. The value properties then pass that interface to small get/set helpers that
 * treat a missing interface as false or 0. Nothing is cached: each read or write repeats the
 * lookup against the current property list, so the class keeps only the source reference.
 * Contrast, brightness and gain clamp writes to the interface limits, while the other setters pass
 * values through unchanged.
 */
using System;
using System.Linq;

namespace ImageSource
{
    // Generic class to access properties of the VCD (Video Capture Device)
    public class VCDUtil
    {

        /// <summary>
        /// The source whose Properties list every lookup searches; it is set once in the
        /// constructor and never replaced.
        /// </summary>
        private ICImageSource _source;

        /// <summary>
        /// The source is stored as given; a null source throws on the first lookup, when Properties
        /// is read.
        /// </summary>
        public VCDUtil(ICImageSource source)
        {
            this._source = source;
        }

        /// <summary>
        /// Returns null when the source has no property list or the property, element or interface
        /// is missing; every accessor below depends on that null.
        /// </summary>
        public PropertyInterface FindInterface(PropertyID propertyID, PropertyElementID elementID, PropertyInterfaceID interfaceID)
        {
            if (_source.Properties != null)
            {
                // FirstOrDefault takes the first property with the ID, so if IDs repeat, later
                // entries are never searched.
                var property = _source.Properties.FirstOrDefault(p => p.ID == propertyID);
                if (property != null)
                {
                    // The search goes only into the first matching property, so an element that
                    // exists only under a later duplicate is not found.
                    var element = property.Elements.FirstOrDefault(e => e.ID == elementID);
                    if (element != null)
                    {
                        // The match is by interface ID alone, and the callers' casts rely on that
                        // ID implying the concrete type.
                        return element.Interfaces.FirstOrDefault(itf => itf.ID == interfaceID);
                    }
                }
            }
            // One null covers every kind of absence, so callers cannot tell which level of the
            // lookup was missing.
            return null;
        }

        /// <summary>
        /// The casts assume the interface found for the requested interface ID has the matching
        /// type; a mismatch throws InvalidCastException.
        /// </summary>
        public SwitchInterface GainSwitchItf { get { return (SwitchInterface)FindInterface(PropertyID.Gain, PropertyElementID.Auto, PropertyInterfaceID.Switch); } }

        /// <summary>
        /// Like the gain switch, this reads the Auto element of its property; no bool wrapper
        /// exists for either, so callers pass them to GetSwitchItfValue and SetSwitchItfValue
        /// themselves.
        /// </summary>
        public SwitchInterface ExposureSwitchItf { get { return (SwitchInterface)FindInterface(PropertyID.Exposure, PropertyElementID.Auto, PropertyInterfaceID.Switch); } }

        /// <summary>
        /// The helpers below make a missing setting read as false or 0 and ignore writes to it, so
        /// callers cannot tell a lacking setting from a zero value.
        /// </summary>
        public bool GetSwitchItfValue(SwitchInterface itf) { if (itf != null) return itf.Switch; return false; }
        /// <summary>
        /// A write to a missing switch is dropped without any signal, so a later read returns false
        /// whatever was written.
        /// </summary>
        public void SetSwitchItfValue(SwitchInterface itf, bool value) { if (itf != null) itf.Switch = value; }

        /// <summary>
        /// Reads the integer value of a range interface, or 0 when the interface is missing.
        /// </summary>
        public int GetRangeItfValue(RangeInterface itf) { if (itf != null) return itf.Value; return 0; }
        /// <summary>
        /// Writes pass through without any range check; only the contrast and brightness setters
        /// clamp before calling this.
        /// </summary>
        public void SetRangeItfValue(RangeInterface itf, int value) { if (itf != null) itf.Value = value; }

        /// <summary>
        /// The value is narrowed to float on read, so any precision beyond float is lost.
        /// </summary>
        public float GetAbsoluteItfValue(AbsoluetValueInterface itf) { if (itf != null) return (float)itf.Value; else return 0; }
        public void SetAbsoluteItfValue(AbsoluetValueInterface itf, float value) { if (itf != null) itf.Value = value; }

        public int MfoBufferCount
        {
            get
            {
                // A null result passes the cast as null, so a missing frame-count element falls
                // through to the default below. As an example, a value of "4" returns 4, while
                // "24" returns 2 because "2" is tested first.
                var itf = (ListValueInterface)FindInterface(PropertyID.MultiFrameOutputMode, PropertyElementID.FrameCount, PropertyInterfaceID.MapStrings);
                if (itf != null)
                {
                    // Only the characters "2" and "4" are checked, in that order, so a value
                    // containing both returns 2.
                    if (itf.Value.Contains("2")) { return 2; }
                    else if (itf.Value.Contains("4")) { return 4; }
                }
                // With no frame-count setting or an unmatched value, the count falls back to 2.
                return 2;
            }
        }
        /// <summary>
        /// The three MFO switches share the MultiFrameOutputMode property and differ only by
        /// element: Value, Stacking and Auto.
        /// </summary>
        public SwitchInterface MfoEnabledSwitchItf { get { return (SwitchInterface)FindInterface(PropertyID.MultiFrameOutputMode, PropertyElementID.Value, PropertyInterfaceID.Switch); } }
        public SwitchInterface MfoStackingSwitchItf { get { return (SwitchInterface)FindInterface(PropertyID.MultiFrameOutputMode, PropertyElementID.Stacking, PropertyInterfaceID.Switch); } }
        public SwitchInterface MfoAutoSwitchItf { get { return (SwitchInterface)FindInterface(PropertyID.MultiFrameOutputMode, PropertyElementID.Auto, PropertyInterfaceID.Switch); } }
        /// <summary>
        /// Like FindInterface, this treats a source with no property list as lacking the
        /// property, so it returns false.
        /// </summary>
        public bool MfoAvailable
        {
            get
            {
                // This only shows that the property exists; its elements may still be missing, and
                // then the MFO getters return false.
                if (_source.Properties == null) { return false; }
                // Only the property's presence is checked here; its elements are not looked up.
                var property = _source.Properties.FirstOrDefault(p => p.ID == PropertyID.MultiFrameOutputMode);
                if (property != null) { return true; }
                return false;
            }
        }
        /// <summary>
        /// Writes do not consult MfoAvailable; when the switch is missing, the write is dropped and
        /// the getter returns false.
        /// </summary>
        public bool MfoEnabled
        {
            get { return GetSwitchItfValue(MfoEnabledSwitchItf); }
            set { SetSwitchItfValue(MfoEnabledSwitchItf, value); }
        }
        /// <summary>
        /// Stacking switch of the multi-frame output, separate from the Stacking property's range
        /// value at the end of this class.
        /// </summary>
        public bool MfoStacking
        {
            get { return GetSwitchItfValue(MfoStackingSwitchItf); }
            set { SetSwitchItfValue(MfoStackingSwitchItf, value); }
        }
        /// <summary>
        /// Auto switch of the multi-frame output; like the others, a missing element reads as
        /// false.
        /// </summary>
        public bool MfoAuto
        {
            get { return GetSwitchItfValue(MfoAutoSwitchItf); }
            set { SetSwitchItfValue(MfoAutoSwitchItf, value); }
        }


        /// <summary>
        /// The lookup uses PropertyID.Highlightreduction with its Value element and Switch
        /// interface.
        /// </summary>
        public SwitchInterface HighlightReductionSwitch { get { return (SwitchInterface)FindInterface(PropertyID.Highlightreduction, PropertyElementID.Value, PropertyInterfaceID.Switch); } }
        public bool HighlightReduction
        {
            get { return GetSwitchItfValue(HighlightReductionSwitch); }
            set { SetSwitchItfValue(HighlightReductionSwitch, value); }
        }

        /// <summary>
        /// The tone-mapping switch, intensity and contrast all sit under the ToneMapping property
        /// and are told apart only by element ID.
        /// </summary>
        public SwitchInterface TonemappingSwitchItf { get { return (SwitchInterface)FindInterface(PropertyID.ToneMapping, PropertyElementID.Value, PropertyInterfaceID.Switch); } }
        public bool TonemappingEnabled
        {
            get { return GetSwitchItfValue(TonemappingSwitchItf); }
            set { SetSwitchItfValue(TonemappingSwitchItf, value); }
        }

        /// <summary>
        /// Intensity is read through the absolute-value interface as a float, while contrast below
        /// uses an integer range interface.
        /// </summary>
        public AbsoluetValueInterface TonemappingIntensityItf { get { return (AbsoluetValueInterface)FindInterface(PropertyID.ToneMapping, PropertyElementID.ToneMappingIntensity, PropertyInterfaceID.AbsoluteValue); } }
        public RangeInterface TonemappingContrastItf { get { return (RangeInterface)FindInterface(PropertyID.ToneMapping, PropertyElementID.ToneMappingContrast, PropertyInterfaceID.Range); } }
        public float TonemappingIntensity
        {
            get
            {
                // The interface is fetched once into a local, so the null check and the read use
                // the same lookup result.
                var itf = TonemappingIntensityItf;
                if (itf != null) { return (float)itf.Value; }
                return 0;
            }
            // A missing intensity element makes this write do nothing, and the getter then returns
            // 0.
            set
            {
                var itf = TonemappingIntensityItf;
                if (itf != null) { itf.Value = value; }
            }
        }
        /// <summary>
        /// The contrast is passed through unclamped, unlike ContrastValue, which clamps.
        /// </summary>
        public int TonemappingContrast
        {
            get
            {
                var itf = TonemappingContrastItf;
                if (itf != null) { return itf.Value; }
                return 0;
            }
            set
            {
                var itf = TonemappingContrastItf;
                if (itf != null) { itf.Value = value; }
            }
        }

        /// <summary>
        /// Each of these plain image settings uses the Value element with a Range interface of its
        /// own property.
        /// </summary>
        public RangeInterface ContrastValueItf { get { return (RangeInterface)FindInterface(PropertyID.Contrast, PropertyElementID.Value, PropertyInterfaceID.Range); } }
        public RangeInterface GammaValueItf { get { return (RangeInterface)FindInterface(PropertyID.Gamma, PropertyElementID.Value, PropertyInterfaceID.Range); } }
        public RangeInterface BrightnessValueItf { get { return (RangeInterface)FindInterface(PropertyID.Brightness, PropertyElementID.Value, PropertyInterfaceID.Range); } }
        public RangeInterface SharpnessValueItf { get { return (RangeInterface)FindInterface(PropertyID.Sharpness, PropertyElementID.Value, PropertyInterfaceID.Range); } }
        public RangeInterface DenoiseValueItf { get { return (RangeInterface)FindInterface(PropertyID.Denoise, PropertyElementID.Value, PropertyInterfaceID.Range); } }
        public RangeInterface HueValueItf { get { return (RangeInterface)FindInterface(PropertyID.Hue, PropertyElementID.Value, PropertyInterfaceID.Range); } }
        public RangeInterface SaturationValueItf { get { return (RangeInterface)FindInterface(PropertyID.Saturation, PropertyElementID.Value, PropertyInterfaceID.Range); } }

        /// <summary>
        /// Read-only; a missing sharpness setting reads as 0.
        /// </summary>
        public int SharpnessValue { get { return GetRangeItfValue(SharpnessValueItf); } }
        /// <summary>
        /// Gamma, hue and saturation setters write without clamping, so range checks are left to
        /// the interface.
        /// </summary>
        public int GammaValue
        {
            get { return GetRangeItfValue(GammaValueItf); }
            set { SetRangeItfValue(GammaValueItf, value); }
        }
        public int HueValue
        {
            get { return GetRangeItfValue(HueValueItf); }
            set { SetRangeItfValue(HueValueItf, value); }
        }
        public int SaturationValue
        {
            get { return GetRangeItfValue(SaturationValueItf); }
            set { SetRangeItfValue(SaturationValueItf, value); }
        }
        /// <summary>
        /// Read-only like SharpnessValue; there is no setter for denoise.
        /// </summary>
        public int DenoiseValue { get { return GetRangeItfValue(DenoiseValueItf); } }
        public int ContrastValue
        {
            get { return GetRangeItfValue(ContrastValueItf); }
            set
            {
                // The value is clamped into the device range before writing. With minimum 0 and
                // maximum 255, a request of 300 writes 255 and -5 writes 0.
                if (ContrastValueItf == null) { return; }
                // Each use of ContrastValueItf repeats the lookup, so one write runs four lookups
                // in total.
                var max = ContrastValueItf.Maximum;
                var min = ContrastValueItf.Minimum;
                // Min runs before Max, so if a device reported a minimum above its maximum, the
                // minimum would win.
                SetRangeItfValue(ContrastValueItf, Math.Max(min, Math.Min(max, value)));
            }
        }
        public int BrightnessValue
        {
            get { return GetRangeItfValue(BrightnessValueItf); }
            set
            {
                // Clamped like contrast; the interface is looked up again on each access, so a
                // range change between reads is picked up.
                if (BrightnessValueItf == null) { return; }
                // Both limits come from fresh lookups, as in the contrast setter.
                var max = BrightnessValueItf.Maximum;
                var min = BrightnessValueItf.Minimum;
                SetRangeItfValue(BrightnessValueItf, Math.Max(min, Math.Min(max, value)));
            }
        }

        /// <summary>
        /// Gain uses the absolute-value interface, and its double limits are cast to float before
        /// clamping.
        /// </summary>
        public AbsoluetValueInterface GainInterface { get { return (AbsoluetValueInterface)FindInterface(PropertyID.Gain, PropertyElementID.Value, PropertyInterfaceID.AbsoluteValue); } }
        public float GainValue
        {
            get { return (float)GetAbsoluteItfValue(GainInterface); }
            set
            {
                // The local holds one lookup for the null check and the write, but the limits
                // below are read through fresh lookups.
                var itf = GainInterface;
                if (itf != null)
                {
                    var max = (float)GainInterface.Maximum;
                    var min = (float)GainInterface.Minimum;
                    // With limits 0 and 10, a request of 12.5 writes 10 and -1 writes 0; values
                    // inside the range pass unchanged.
                    SetAbsoluteItfValue(itf, Math.Max(min, Math.Min(max, value)));
                }

            }
        }

        /// <summary>
        /// Perspective correction groups an integer strength, two float offsets and an on/off
        /// switch, each under its own element.
        /// </summary>
        public RangeInterface PerspectiveStrengthItf { get { return (RangeInterface)FindInterface(PropertyID.PerspectiveCorrection, PropertyElementID.PerspectiveCorrectionStrength, PropertyInterfaceID.Range); } }
        public int PerspectiveStrength
        {
            get { return GetRangeItfValue(PerspectiveStrengthItf); }
            // No clamp is applied here, unlike contrast, brightness and gain, so out-of-range
            // values go straight to the interface.
            set { SetRangeItfValue(PerspectiveStrengthItf, value); }
        }
        /// <summary>
        /// The X and Y offsets use the absolute-value interface and are written without clamping.
        /// </summary>
        public AbsoluetValueInterface PerspectiveOffsetXItf { get { return (AbsoluetValueInterface)FindInterface(PropertyID.PerspectiveCorrection, PropertyElementID.PerspectiveCorrectionOffsetX, PropertyInterfaceID.AbsoluteValue); } }
        public float PerspectiveOffsetX
        {
            get { return (float)GetAbsoluteItfValue(PerspectiveOffsetXItf); }
            set { SetAbsoluteItfValue(PerspectiveOffsetXItf, value); }
        }
        /// <summary>
        /// The Y offset is the same kind of setting as the X offset, but under its own element.
        /// </summary>
        public AbsoluetValueInterface PerspectiveOffsetYItf { get { return (AbsoluetValueInterface)FindInterface(PropertyID.PerspectiveCorrection, PropertyElementID.PerspectiveCorrectionOffsetY, PropertyInterfaceID.AbsoluteValue); } }
        public float PerspectiveOffsetY
        {
            get { return (float)GetAbsoluteItfValue(PerspectiveOffsetYItf); }
            set { SetAbsoluteItfValue(PerspectiveOffsetYItf, value); }
        }
        /// <summary>
        /// The on/off switch for perspective correction uses the property's Value element.
        /// </summary>
        public SwitchInterface PerspectiveSwitchItf { get { return (SwitchInterface)FindInterface(PropertyID.PerspectiveCorrection, PropertyElementID.Value, PropertyInterfaceID.Switch); } }
        public bool PerspectiveEnabled
        {
            get { return GetSwitchItfValue(PerspectiveSwitchItf); }
            set { SetSwitchItfValue(PerspectiveSwitchItf, value); }
        }

        /// <summary>
        /// The vignetting switch and its five float parameters share the Vingetting property,
        /// spelled as it is in PropertyID.
        /// </summary>
        public SwitchInterface VingettingSwitchItf { get { return (SwitchInterface)FindInterface(PropertyID.Vingetting, PropertyElementID.Value, PropertyInterfaceID.Switch); } }
        public bool VingettingEnabled
        {
            get { return GetSwitchItfValue(VingettingSwitchItf); }
            set { SetSwitchItfValue(VingettingSwitchItf, value); }
        }


        /// <summary>
        /// The lower and higher bounds are separate elements, and nothing here keeps the lower
        /// bound below the higher.
        /// </summary>
        public AbsoluetValueInterface VingettingLowerBoundItf { get { return (AbsoluetValueInterface)FindInterface(PropertyID.Vingetting, PropertyElementID.VingettingLowerBound, PropertyInterfaceID.AbsoluteValue); } }
        public float VingettingLowerBound
        {
            get { return (float)GetAbsoluteItfValue(VingettingLowerBoundItf); }
            set { SetAbsoluteItfValue(VingettingLowerBoundItf, value); }
        }
        public AbsoluetValueInterface VingettingHigherBoundItf { get { return (AbsoluetValueInterface)FindInterface(PropertyID.Vingetting, PropertyElementID.VingettingHigherBound, PropertyInterfaceID.AbsoluteValue); } }
        public float VingettingHigherBound
        {
            get { return (float)GetAbsoluteItfValue(VingettingHigherBoundItf); }
            set { SetAbsoluteItfValue(VingettingHigherBoundItf, value); }
        }
        /// <summary>
        /// Power, like the other vignetting floats, is read through the float narrowing in
        /// GetAbsoluteItfValue.
        /// </summary>
        public AbsoluetValueInterface VingettingPowerItf { get { return (AbsoluetValueInterface)FindInterface(PropertyID.Vingetting, PropertyElementID.VingettingPower, PropertyInterfaceID.AbsoluteValue); } }
        public float VingettingPower
        {
            get { return (float)GetAbsoluteItfValue(VingettingPowerItf); }
            set { SetAbsoluteItfValue(VingettingPowerItf, value); }
        }

        /// <summary>
        /// The inner and outer values follow the same pattern: no clamp, and a missing element
        /// reads as 0.
        /// </summary>
        public AbsoluetValueInterface VingettingInnerItf { get { return (AbsoluetValueInterface)FindInterface(PropertyID.Vingetting, PropertyElementID.VingettingInner, PropertyInterfaceID.AbsoluteValue); } }
        public float VingettingInner
        {
            get { return (float)GetAbsoluteItfValue(VingettingInnerItf); }
            set { SetAbsoluteItfValue(VingettingInnerItf, value); }
        }
        public AbsoluetValueInterface VingettingOuterItf { get { return (AbsoluetValueInterface)FindInterface(PropertyID.Vingetting, PropertyElementID.VingettingOuter, PropertyInterfaceID.AbsoluteValue); } }
        public float VingettingOuter
        {
            get { return (float)GetAbsoluteItfValue(VingettingOuterItf); }
            set { SetAbsoluteItfValue(VingettingOuterItf, value); }
        }


        /// <summary>
        /// This range belongs to the separate Stacking property, not to the stacking switch of
        /// multi-frame output.
        /// </summary>
        public RangeInterface StackingValueItf { get { return (RangeInterface)FindInterface(PropertyID.Stacking, PropertyElementID.Value, PropertyInterfaceID.Range); } }
        /// <summary>
        /// Read-only; returns 0 when the camera has no stacking setting.
        /// </summary>
        public int StackingValue { get { return GetRangeItfValue(StackingValueItf); } }
    }
}
