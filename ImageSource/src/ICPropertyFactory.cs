/*
 * Translates between driver property GUIDs and the program's PropertyID, PropertyElementID and
 * PropertyInterfaceID enums, and builds the Property list for an ICImageSource. Three static
 * tables map GUIDs to enum values, and three reverse helpers scan those tables linearly to go the
 * other way. The static constructor fills AvailabilityConstraints with predicates from the nested
 * helper class, keyed by concatenated enum names; each predicate inspects other properties of the
 * source, such as video format, multi-frame output or tone mapping switches. CreateProperties adds
 * fixed format properties, writes several driver values, wraps each remaining mapped driver item
 * and then initializes the multi-frame output elements. TonemappingExtension appends an extra
 * switch element to an existing property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARERIX.Imaging;

namespace ImageSource
{
    /// <summary>
    /// This class creates the mapping table between vcdids and the system internal
    /// item, element and interface elements.
    /// </summary>
    public class ICPropertyFactory
    {
        #region static const DSHOW VCDID INTERFACE AND ELEMENT

        /// <summary>
        /// These GUIDs have to be the same that are used in the driver
        /// </summary>
        public static Dictionary<Guid, PropertyID> PropertyIDs = new Dictionary<Guid, PropertyID>
        {
              { BRARERIX.Imaging.VCDGUIDs.VCDID_BacklightCompensation,   PropertyID.BacklightCompensation }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Brightness,            PropertyID.Brightness }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_ColorEnable,            PropertyID.ColorEnable }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_ColorEnhancement,      PropertyID.ColorEnhancement }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Contrast,              PropertyID.Contrast }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Denoise,               PropertyID.Denoise }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Exposure,              PropertyID.Exposure }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Focus,                 PropertyID.Focus }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Gain,                  PropertyID.Gain }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Gamma,                 PropertyID.Gamma }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_GPIO,                  PropertyID.GPIO }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Highlightreduction,    PropertyID.Highlightreduction }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Hue,                   PropertyID.Hue }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_IRCutFilter,           PropertyID.IRCutFilter}
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Iris,                  PropertyID.Iris }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_MultiSlope,            PropertyID.MultiSlope }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Pan,                   PropertyID.Pan }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_PartialScanOffset,     PropertyID.PartialScanOffset }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Roll,                  PropertyID.Roll }
	          , { BRARERIX.Imaging.VCDGUIDs.VCDID_Saturation,            PropertyID.Saturation }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Sharpness,             PropertyID.Sharpness }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_SignalDetected,        PropertyID.SignalDetected }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Strobe,                PropertyID.Strobe }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_TestPattern,           PropertyID.TestPattern }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Tilt,                  PropertyID.Tilt }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_TriggerMode,           PropertyID.TriggerMode }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_VCRCompatibilityMode,  PropertyID.VCRCompatibilityMode }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_WhiteBalance,          PropertyID.WhiteBalance }
              , { BRARERIX.Imaging.VCDGUIDs.VCDID_Zoom,                  PropertyID.Zoom }
              , { Guid.Parse("{8A78DF27-48BE-4B8E-9D8F-B2E30B326C53}"), PropertyID.HDR}
              , { Guid.Parse("{376F685D-1A33-4FE5-A003-C64407D2CA4A}"), PropertyID.HDR2}
              , { Guid.Parse("{1D375095-2698-4A1F-8F2F-D82E5BBC8E56}"), PropertyID.ImageStabilization}
              , { Guid.Parse("{1D375096-2698-4A1F-8F2F-D82E5BBC8E56}"), PropertyID.NoiseReduction}
              , { Guid.Parse("{D01C48E6-C168-45F9-9191-AE234C9DB868}"), PropertyID.FaceDetection}
              , { Guid.Parse("{63F62CFB-90FC-4D03-94D1-C9481F667221}"), PropertyID.WDR}
              , { Guid.Parse("{3D505AC4-1A28-428B-83E5-85AA8EB441C1}"), PropertyID.ToneMapping}
              , { Guid.Parse("{49FC0326-2042-44A9-9712-CB390AEB2B50}"), PropertyID.MultiFrameOutputMode}
              , { Guid.Parse("{3fed43e9-1da9-490c-b75c-2572053f9b29}"), PropertyID.PerspectiveCorrection}
              , { Guid.Parse("{a4b39b5c-2fba-4e67-b088-5596816a73fb}"), PropertyID.Vingetting}
              , { Guid.Parse("{f1b36c68-900e-4422-bcb8-ed47d73ded6b}"), PropertyID.Equalize }
              , { Guid.Parse("{b6f9491f-b3bd-421a-b5a4-d62b98334f5f}"), PropertyID.WarpPerspective }
              , { Guid.Parse("73b7e72b-56de-4fdd-8332-3cbd0cf7f8fe"), PropertyID.DebugOverlay }
              , { Guid.Parse("15fcb46a-02b0-4e46-a4b2-a8a76b2a8f60"), PropertyID.GPU }
              , { Guid.Parse("991951a3-b14d-445a-b252-5441929a6d85"), PropertyID.CRACorrection }
              , { Guid.Parse("ba9c749a-950c-4295-babd-c94fddd52e85"), PropertyID.ImageAverage }

        };

        /// <summary>
        /// Maps driver element GUIDs to PropertyElementID. Auto and Auto_TemperaturePreset each
        /// appear under two different GUIDs, so forward lookups accept either GUID while
        /// ElementGuid returns only one of them. The collection initializer calls Add, so a
        /// repeated GUID key would throw during type initialization.
        /// </summary>
        public static Dictionary<Guid, PropertyElementID> ElementIDs = new Dictionary<Guid, PropertyElementID>
        {
              { BRARERIX.Imaging.VCDGUIDs.VCDElement_Auto,               PropertyElementID.Auto}
              , { Guid.Parse("{809d6b26-65d2-4048-ad50-dc67c08cce30}"), PropertyElementID.CRACalibration }
              ,  { Guid.Parse("{8ca5b32d-02b3-4a5e-84df-139354d64dbd}"), PropertyElementID.ToneMapping16Bit }
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_Auto_Preset,      PropertyElementID.Auto_Preset}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_Auto_TemperaturePreset, PropertyElementID.Auto_TemperaturePreset}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_AutoMaxValue,     PropertyElementID.AutoMaxValue}
              , { Guid.Parse("{65190391-1ad8-4e91-9021-66d64090cc85}"), PropertyElementID.AutoMinValue}
              , { Guid.Parse("{d229f342-4743-4dba-a623-0e111d9254e7}"), PropertyElementID.Auto_TemperaturePreset}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_AutoMaxValueAuto, PropertyElementID.AutoMaxValueAuto}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_AutoReference,    PropertyElementID.AutoReference}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_AutoRoiBottom,    PropertyElementID.AutoRoiBottom}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_AutoRoiEnable,    PropertyElementID.AutoRoiEnable}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_AutoRoiHeightRelative, PropertyElementID.AutoRoiHeightRelative}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_AutoRoiLeft,      PropertyElementID.AutoRoiLeft}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_AutoRoiLeftRelative, PropertyElementID.AutoRoiLeftRelative}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_AutoRoiRight,     PropertyElementID.AutoRoiRight}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_AutoRoiTop,       PropertyElementID.AutoRoiTop}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_AutoRoiTopRelative, PropertyElementID.AutoRoiTopRelative}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_AutoRoiWidthRelative, PropertyElementID.AutoRoiWidthRelative}
              , { Guid.Parse("{a0d68a4a-23cd-4b33-9461-c57d4181a148}"), PropertyElementID.EqualizeStrength }
              , { Guid.Parse("{202ca148-56e5-4c17-ae3e-d2762af53e1f}"), PropertyElementID.VingettingPower }
              , { Guid.Parse("{8e7372d9-427a-49e0-a623-aa5a1a79bc3a}"), PropertyElementID.VingettingLowerBound }
              , { Guid.Parse("{02c58dde-e460-4b58-97a6-3f2984448240}"), PropertyElementID.VingettingHigherBound }
              , { Guid.Parse("{95d56075-eca5-4cf4-a724-077b9c25c5e3}"), PropertyElementID.VingettingInner }
              , { Guid.Parse("{b36235e6-ebf6-4a08-bade-1a4b7c80097a}"), PropertyElementID.VingettingOuter }
              , { Guid.Parse("{a22bca96-d555-474d-b563-8b75e89b378b}"), PropertyElementID.PerspectiveCorrectionStrength }
              , { Guid.Parse("{aa99c20b-b064-4148-b22d-50cea5c4f027}"), PropertyElementID.PerspectiveCorrectionOffsetX }
              , { Guid.Parse("{236125c5-0825-402e-b199-3007e1f2c45c}"), PropertyElementID.PerspectiveCorrectionOffsetY }
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_GPIOIn,           PropertyElementID.GPIOIn}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_GPIOOut,          PropertyElementID.GPIOOut}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_GPIORead,         PropertyElementID.GPIORead}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_GPIOWrite,        PropertyElementID.GPIOWrite}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_ResetValue0, PropertyElementID.MultiSlope_ResetValue0}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_ResetValue1, PropertyElementID.MultiSlope_ResetValue1}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_ResetValue2, PropertyElementID.MultiSlope_ResetValue2}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_ResetValue3, PropertyElementID.MultiSlope_ResetValue3}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_ResetValue4, PropertyElementID.MultiSlope_ResetValue4}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_ResetValue5, PropertyElementID.MultiSlope_ResetValue5}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_ResetValue6, PropertyElementID.MultiSlope_ResetValue6}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_ResetValue7, PropertyElementID.MultiSlope_ResetValue7}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_SlopeValue0, PropertyElementID.MultiSlope_SlopeValue0}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_SlopeValue1, PropertyElementID.MultiSlope_SlopeValue1}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_SlopeValue2, PropertyElementID.MultiSlope_SlopeValue2}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_SlopeValue3, PropertyElementID.MultiSlope_SlopeValue3}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_SlopeValue4, PropertyElementID.MultiSlope_SlopeValue4}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_SlopeValue5, PropertyElementID.MultiSlope_SlopeValue5}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_SlopeValue6, PropertyElementID.MultiSlope_SlopeValue6}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_MultiSlope_SlopeValue7, PropertyElementID.MultiSlope_SlopeValue7}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_OnePush,          PropertyElementID.OnePush}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_OnePushRunning,   PropertyElementID.OnePushRunning}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_PartialScanAutoCenter, PropertyElementID.PartialScanAutoCenter}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_PartialScanOffsetX, PropertyElementID.PartialScanOffsetX}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_PartialScanOffsetY, PropertyElementID.PartialScanOffsetY}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_ResetValue,       PropertyElementID.ResetValue}
              , { Guid.Parse("{48D2D5F5-0BED-4D5A-AA7C-B8A8C41C1179}"), PropertyElementID.ToneMappingA}
              , { Guid.Parse("{8A1A5755-A562-470B-9842-97B08791144C}"), PropertyElementID.ToneMappingB}
              , { Guid.Parse("{E6D1FED4-C28A-431D-B9EC-0FCE3566235A}"), PropertyElementID.ToneMappingC}
              , { Guid.Parse("{C16EDC91-F590-48AC-9D8C-116196DF3301}"), PropertyElementID.CustomizeGainValues }
              , { Guid.Parse("{6DD130C3-2195-4176-9309-B7595F60F2A9}"), PropertyElementID.Gain0 }
              , { Guid.Parse("{4E6E7BA9-D378-4790-9374-9D38DC6013DB}"), PropertyElementID.Gain1 }
              , { Guid.Parse("{C201436E-7A99-451D-AEF5-795F27F9AE8A}"), PropertyElementID.Gain2 }
              , { Guid.Parse("{C2DA90D4-3711-40E2-BE21-E673D26F44B4}"), PropertyElementID.Gain3 }
              , { Guid.Parse("{519634B0-E3E1-4360-BA2D-8331A9557595}"), PropertyElementID.Exposure0 }
              , { Guid.Parse("{126322AB-7152-42AB-916A-28B2AB07F137}"), PropertyElementID.Exposure1 }
              , { Guid.Parse("{1FBC5CCA-0041-4B58-B679-0409929170FA}"), PropertyElementID.Exposure2 }
              , { Guid.Parse("{17BAA678-E158-486B-9A4D-1CC1DD8BF950}"), PropertyElementID.Exposure3 }
              , { Guid.Parse("{311CD3F1-8DF8-4566-95C9-A6F3A47C7678}"), PropertyElementID.FrameCount }
              , { Guid.Parse("{A72E61AD-B5C5-45F2-BF96-52651534988E}"), PropertyElementID.ToneMappingContrast }
              , { Guid.Parse("{BD2F432A-02C1-4F32-9AEB-687CA117D2E7}"), PropertyElementID.ToneMappingIntensity }
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_SoftwareTrigger,  PropertyElementID.SoftwareTrigger}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_StrobeDelay,      PropertyElementID.StrobeDelay}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_StrobeDuration,   PropertyElementID.StrobeDuration}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_StrobeMode,       PropertyElementID.StrobeMode}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_StrobePolarity,   PropertyElementID.StrobePolarity}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_Temperature,      PropertyElementID.Temperature }
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_TriggerDelay,     PropertyElementID.TriggerDelay}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_TriggerMode,      PropertyElementID.TriggerMode}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_TriggerOperation, PropertyElementID.TriggerOperation}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_TriggerPolarity,  PropertyElementID.TriggerPolarity}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_Value,            PropertyElementID.Value}
	          , { BRARERIX.Imaging.VCDGUIDs.VCDElement_WhiteBalanceBlue, PropertyElementID.WhiteBalanceBlue}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_WhiteBalanceCY,   PropertyElementID.WhiteBalanceCY}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_WhiteBalanceGreen,    PropertyElementID.WhiteBalanceGreen}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_WhiteBalanceMG,   PropertyElementID.WhiteBalanceMG}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_WhiteBalanceMode,     PropertyElementID.WhiteBalanceMode}
              , { BRARERIX.Imaging.VCDGUIDs.VCDElement_WhiteBalanceRed,      PropertyElementID.WhiteBalanceRed}
              , { Guid.Parse("{F5BC6AA6-46B5-4B7F-AEEC-A691CCCC02CE}"), PropertyElementID.HDR_Factor }
              , { Guid.Parse("{bcb294c9-6fef-401c-aded-f37bd8e55fe4}"), PropertyElementID.HDR_Strength }
              , { Guid.Parse("{bcb294cb-6fef-401c-aded-f37bd8e55fe4}"), PropertyElementID.HDR_Contrast }
              , { Guid.Parse("{bcb294cc-6fef-401c-aded-f37bd8e55fe4}"), PropertyElementID.Auto }
              , { Guid.Parse("{bcb294cd-6fef-401c-aded-f37bd8e55fe4}"), PropertyElementID.HDR_Saturation }
              , { Guid.Parse("{bcb294ca-6fef-401c-aded-f37bd8e55fe4}"), PropertyElementID.HDR_BrightenUpShadows }
        };


        /// <summary>
        /// Only these five interface kinds are mapped; any other interface GUID has no
        /// PropertyInterfaceID here.
        /// </summary>
        public static Dictionary<Guid, PropertyInterfaceID> InterfaceIDs = new Dictionary<Guid, PropertyInterfaceID>
        {
              { BRARERIX.Imaging.VCDGUIDs.VCDInterface_AbsoluteValue, PropertyInterfaceID.AbsoluteValue }
              , { BRARERIX.Imaging.VCDGUIDs.VCDInterface_Button, PropertyInterfaceID.Button }
              , { BRARERIX.Imaging.VCDGUIDs.VCDInterface_MapStrings, PropertyInterfaceID.MapStrings }
              , { BRARERIX.Imaging.VCDGUIDs.VCDInterface_Range, PropertyInterfaceID.Range }
              , { BRARERIX.Imaging.VCDGUIDs.VCDInterface_Switch, PropertyInterfaceID.Switch }
        };

        #endregion

        #region DSHOW GUIDS-DIRECT METHODS
        /// <summary>
        /// Looks up a field of VCDIDs by exact, case-sensitive name and returns that field's string
        /// value. For example, "VCDID_Brightness" yields the value of the field with that name.
        /// Returns null when no field matches.
        /// </summary>
        public static string VCDIDGuid(string str)
        {
            // GetFields() with no binding flags returns only public fields, so non-public names
            // are never found and give null.
            System.Reflection.FieldInfo fieldInfo = typeof(BRARERIX.Imaging.VCDIDs).GetFields().FirstOrDefault(f => f.Name == str);
            if (fieldInfo != null)
            {
                // GetValue(null) reads a static field without an instance; the cast throws
                // InvalidCastException if the field is not a string.
                return (string)fieldInfo.GetValue(null);
            }   
            return null;
        }

        /// <summary>
        /// Reverse lookup by a linear scan over PropertyIDs. If no entry has this value,
        /// FirstOrDefault yields a default KeyValuePair and the method returns default(Guid)
        /// instead of throwing.
        /// </summary>
        public static Guid PropertyGuid(PropertyID id)
        {
            return PropertyIDs.FirstOrDefault(p => p.Value == id).Key;
        }
        /// <summary>
        /// Auto and Auto_TemperaturePreset are each mapped under two GUIDs; for those, this returns
        /// whichever matching entry the dictionary enumerates first.
        /// </summary>
        public static Guid ElementGuid(PropertyElementID id)
        {
            return ElementIDs.FirstOrDefault(p => p.Value == id).Key;
        } 
        /// <summary>
        /// Follows the same scan as PropertyGuid; IDs outside the five mapped interfaces give
        /// default(Guid).
        /// </summary>
        public static Guid InterfaceGuid(PropertyInterfaceID id)
        {
            return InterfaceIDs.FirstOrDefault(p => p.Value == id).Key;
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Backing field, filled by the static constructor before any member of the class is used.
        /// </summary>
        private static Dictionary<string, ICVCDPropertyInterface.AvailabilityConstraintDelegate> availabilityConstraints;
        /// <summary>
        /// Keys are a PropertyID name, a PropertyElementID name and a PropertyInterfaceID name
        /// joined with no separator. The setter is public, so assigning a new dictionary drops
        /// every entry the static constructor registered.
        /// </summary>
        public static Dictionary<string, ICVCDPropertyInterface.AvailabilityConstraintDelegate> AvailabilityConstraints
        {
            get
            {
                return availabilityConstraints;
            }
            set
            {
                availabilityConstraints = value;
            }
        }
        /// <summary>
        /// Runs once, before first use of the class, and builds the constraint table. Key example:
        /// PropertyID.Exposure, PropertyElementID.Value and PropertyInterfaceID.AbsoluteValue give
        /// "ExposureValueAbsoluteValue". Dictionary.Add throws on a duplicate key; here that would
        /// surface as TypeInitializationException and make the whole class unusable.
        /// </summary>
        static ICPropertyFactory()
        {
            Dictionary<string, ICVCDPropertyInterface.AvailabilityConstraintDelegate> dict = new Dictionary<string, ICVCDPropertyInterface.AvailabilityConstraintDelegate>();

            // Plain exposure and gain, both the absolute value and the auto switch, depend on the
            // Value switch of the multi-frame output property.
            dict.Add(PropertyID.Exposure.ToString() + PropertyElementID.Value.ToString() + PropertyInterfaceID.AbsoluteValue.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.ExposureGainAvailableInMFO));
            dict.Add(PropertyID.Exposure.ToString() + PropertyElementID.Auto.ToString() + PropertyInterfaceID.Switch.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.ExposureGainAvailableInMFO));
            dict.Add(PropertyID.Gain.ToString() + PropertyElementID.Value.ToString() + PropertyInterfaceID.AbsoluteValue.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.ExposureGainAvailableInMFO));
            dict.Add(PropertyID.Gain.ToString() + PropertyElementID.Auto.ToString() + PropertyInterfaceID.Switch.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.ExposureGainAvailableInMFO));

            // The per-frame exposure and gain elements of multi-frame output, plus its
            // CustomizeGainValues switch, use a predicate that reads the Auto element's switch
            // instead of the Value element's.
            dict.Add(PropertyID.MultiFrameOutputMode.ToString() + PropertyElementID.Exposure0.ToString() + PropertyInterfaceID.AbsoluteValue.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.MultiFrameOutputModeExposureGainAvailable));
            dict.Add(PropertyID.MultiFrameOutputMode.ToString() + PropertyElementID.Exposure1.ToString() + PropertyInterfaceID.AbsoluteValue.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.MultiFrameOutputModeExposureGainAvailable));
            dict.Add(PropertyID.MultiFrameOutputMode.ToString() + PropertyElementID.Exposure2.ToString() + PropertyInterfaceID.AbsoluteValue.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.MultiFrameOutputModeExposureGainAvailable));
            dict.Add(PropertyID.MultiFrameOutputMode.ToString() + PropertyElementID.Exposure3.ToString() + PropertyInterfaceID.AbsoluteValue.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.MultiFrameOutputModeExposureGainAvailable));
            dict.Add(PropertyID.MultiFrameOutputMode.ToString() + PropertyElementID.Gain0.ToString() + PropertyInterfaceID.AbsoluteValue.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.MultiFrameOutputModeExposureGainAvailable));
            dict.Add(PropertyID.MultiFrameOutputMode.ToString() + PropertyElementID.Gain1.ToString() + PropertyInterfaceID.AbsoluteValue.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.MultiFrameOutputModeExposureGainAvailable));
            dict.Add(PropertyID.MultiFrameOutputMode.ToString() + PropertyElementID.Gain2.ToString() + PropertyInterfaceID.AbsoluteValue.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.MultiFrameOutputModeExposureGainAvailable));
            dict.Add(PropertyID.MultiFrameOutputMode.ToString() + PropertyElementID.Gain3.ToString() + PropertyInterfaceID.AbsoluteValue.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.MultiFrameOutputModeExposureGainAvailable));
            dict.Add(PropertyID.MultiFrameOutputMode.ToString() + PropertyElementID.CustomizeGainValues.ToString() + PropertyInterfaceID.Switch.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.MultiFrameOutputModeExposureGainAvailable));

            // Hue and saturation ranges are gated by the mono check in VideoIsColor.
            dict.Add(PropertyID.Hue.ToString() + PropertyElementID.Value.ToString() + PropertyInterfaceID.Range.ToString() , new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.VideoIsColor));
            dict.Add(PropertyID.Saturation.ToString() + PropertyElementID.Value.ToString() + PropertyInterfaceID.Range.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.VideoIsColor));

            // Gamma uses the disabled test and the two tone mapping elements use its exact
            // negation. Whenever the ToneMapping switch can be read, exactly one side is
            // available. For example, with the switch available and on, gamma gets false while
            // intensity and contrast get true.
            dict.Add(PropertyID.Gamma.ToString() + PropertyElementID.Value.ToString() + PropertyInterfaceID.Range.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.TonemappingDiabled));
            dict.Add(PropertyID.ToneMapping.ToString() + PropertyElementID.ToneMappingIntensity.ToString() + PropertyInterfaceID.AbsoluteValue.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.TonemappingEnabled));
            dict.Add(PropertyID.ToneMapping.ToString() + PropertyElementID.ToneMappingContrast.ToString() + PropertyInterfaceID.Range.ToString(), new ICVCDPropertyInterface.AvailabilityConstraintDelegate(AvailablilityConstraints.TonemappingEnabled));

            // Assigns through the property, so the table is in place before any static member
            // returns.
            AvailabilityConstraints = dict;
        }
   

        /// <summary>
        /// Predicates with the AvailabilityConstraintDelegate signature. Each one takes the
        /// property, element and interface arguments but reads only the source s.
        /// </summary>
        private static class AvailablilityConstraints
        {
            /// <summary>
            /// Decides from the current video format and bayer setting whether colour controls
            /// apply.
            /// </summary>
            public static bool VideoIsColor(ImageSource s, Property p, PropertyElement e, PropertyInterface i)
            {
                // Assumes the first interface of the first VideoFormat element is a
                // ListValueInterface. Unlike the other predicates, this line is not inside a try,
                // so a missing VideoFormat property, an empty element or interface list, or
                // another interface type raises an exception to the caller.
                ListValueInterface li = (ListValueInterface)s.Properties.FirstOrDefault(property => property.ID == PropertyID.VideoFormat).Elements.First().Interfaces.First();
                // The cast yields null only when the first interface itself is null; in that case
                // the method returns true.
                if (li != null)
                {
                    // Returns false only when the format text contains Y16 or Y800 and BayerFormat
                    // is MONO. A format containing Y800 with a bayer pattern still returns true,
                    // as does any format without those tokens.
                    if (li.Value.Contains("Y16") || li.Value.Contains("Y800") )
                        if (s.BayerFormat == BayerFormat.MONO)
                            return false;
                }
                return true;
            }

            /// <summary>
            /// Reads the Switch interface of MultiFrameOutputMode's Auto element, unlike
            /// ExposureGainAvailableInMFO, which reads the Value element.
            /// </summary>
            public static bool MultiFrameOutputModeExposureGainAvailable(ImageSource s, Property p, PropertyElement e, PropertyInterface i)
            {
                // A missing property or element makes the chained lookup throw
                // NullReferenceException, and a non-switch interface throws InvalidCastException.
                // Both are swallowed, and control falls through to true.
                try
                {
                    //exposure available if MultiFrameOutputMode "Exposure value" Switch is false and available.
                    //it is available in the Auto element
                    SwitchInterface si = (SwitchInterface)s.Properties.
                                FirstOrDefault(property => property.ID == PropertyID.MultiFrameOutputMode).
                                Elements.FirstOrDefault(element => element.ID == PropertyElementID.Auto).
                                Interfaces.FirstOrDefault(itf => itf.ID == PropertyInterfaceID.Switch);

                    // A missing Switch interface yields null after the cast, not an exception, and
                    // also ends at true.
                    if (si != null)
                    {
                        // Truth table: Available true and Switch false gives true; Switch true
                        // gives false; Available false gives false whatever the switch.
                        return si.Available && !si.Switch;
                    }
                }
                catch
                {
                }


                // When nothing can be read, the controlled interface stays available.
                return true;
            }
            
            /// <summary>
            /// Returns true when the video format text contains Y16 or RGB64. On any other format,
            /// or any exception, it returns false, which is the opposite fallback to the other
            /// predicates.
            /// </summary>
            public static bool VideoIs16BPP(ImageSource s, Property p, PropertyElement e, PropertyInterface i)
            {
                try
                {
                    // Uses the same first-element, first-interface assumption as VideoIsColor, but
                    // here a failure is caught.
                    ListValueInterface li = (ListValueInterface)s.Properties.FirstOrDefault(property => property.ID == PropertyID.VideoFormat).Elements.First().Interfaces.First();
                    if (li != null)
                    {
                        if (li.Value.Contains("Y16") || li.Value.Contains("RGB64"))
                            return true;
                    }
                }
                catch
                {
                }
                return false;
            }

            /// <summary>
            /// Tests each step for null, so a missing multi-frame output property, Value element or
            /// Switch interface gives true without an exception. The catch still covers a cast
            /// failure when the interface is not a SwitchInterface.
            /// </summary>
            public static bool ExposureGainAvailableInMFO(ImageSource s, Property p, PropertyElement e, PropertyInterface i)
            {
                try
                {
                    //exposure available if MultiFrameOutputMode "Exposure value" Switch is false and available.
                                Property mfo = s.Properties
                                .FirstOrDefault(property => property.ID == PropertyID.MultiFrameOutputMode);
                    if (mfo != null)
                    {
                        PropertyElement mfoValue = mfo.Elements
                        .FirstOrDefault(element => element.ID == PropertyElementID.Value);
                        if (mfoValue != null)
                        {
                            SwitchInterface si = (SwitchInterface)mfoValue.Interfaces
                                        .FirstOrDefault(itf => itf.ID == PropertyInterfaceID.Switch);

                            if (si != null)
                            {
                                // Same truth table as the Auto-element variant: the result is true
                                // only while the switch is available and off.
                                return si.Available && !si.Switch;
                            }
                        }
                    }

                }
                catch
                {
                }


                // Fallback when the multi-frame output switch cannot be found: exposure and gain
                // stay available.
                return true;
            }

            /// <summary>
            /// Has the same structure as ExposureGainAvailableInMFO, applied to the Value switch of
            /// the ToneMapping property. It returns true when tone mapping is absent, not a switch,
            /// or unreadable.
            /// </summary>
            public static bool TonemappingDiabled(ImageSource s, Property p, PropertyElement e, PropertyInterface i)
            {
                try
                {
                    //Gamma is  available if  ToneMapping is diseabled
                    Property tm = s.Properties
                   .FirstOrDefault(property => property.ID == PropertyID.ToneMapping);
                    if (tm != null)
                    {
                        PropertyElement tmValue = tm.Elements
                            .FirstOrDefault(element => element.ID == PropertyElementID.Value);
                        if (tmValue != null)
                        {
                            SwitchInterface si = (SwitchInterface)tmValue.Interfaces
                                        .FirstOrDefault(itf => itf.ID == PropertyInterfaceID.Switch);

                            if (si != null)
                            {
                                // Example: the switch is available and off, so the result is true;
                                // when it is on, the result is false; when it is unavailable, the
                                // result is false.
                                return si.Available && !si.Switch;
                            }
                        }

                    }
                }
                catch
                {
                }
                return true;
            }
            public static bool TonemappingEnabled(ImageSource s, Property p, PropertyElement e, PropertyInterface i)
            {
                // Exact negation, including the fallbacks. A missing ToneMapping property makes
                // this false. An unavailable switch makes both sides false at once, so gamma and
                // the tone mapping elements are all unavailable.
                return !TonemappingDiabled(s, p, e, i);
            }

            /// <summary>
            /// Uses the source's ToString text. It returns false when that text contains
            /// "AFU420-CCS" and true otherwise, or if ToString throws.
            /// </summary>
            public static bool FocusAvailableAFU(ImageSource s, Property p, PropertyElement e, PropertyInterface i)
            {
                try
                {
                    return ! s.ToString().Contains("AFU420-CCS");
                }
                catch
                {
                }
                return true;
            }
        }

        /// <summary>
        /// Builds a fresh Property list for one source. Along the way it writes several values to
        /// the device through the imaging control, so calling it changes device state.
        /// </summary>
        public static List<Property> CreateProperties(ICImageSource source)
        {

            List<Property> properties = new List<Property>();

            #region standard ids
            // Video norm, input channel and frame rate are added only when the control reports
            // them available; video format is always added.
            if (source.IC.VideoNormAvailable)
            {
                properties.Add(new ICVideonormProperty(source));
            }
            if( source.IC.InputChannelAvailable)
            {
                properties.Add(new ICInputChannelProperty(source));
            }
            if (source.IC.DeviceFrameRateAvailable)
            {
                properties.Add(new ICFramerateProperty(source));
            }
            properties.Add(new ICVideoformatProperty(source));



            // GUIDs that the generic loop below skips. None of these items gets an ICProperty from
            // this method. The ToneMapping GUID literal is the same text as its PropertyIDs entry.
            List<Guid> usedPropertyGUIDs = new List<Guid>();
            usedPropertyGUIDs.Add(BRARERIX.Imaging.VCDGUIDs.VCDID_Brightness);
            usedPropertyGUIDs.Add(BRARERIX.Imaging.VCDGUIDs.VCDID_Contrast);
            usedPropertyGUIDs.Add(BRARERIX.Imaging.VCDGUIDs.VCDID_Gamma);
            usedPropertyGUIDs.Add(BRARERIX.Imaging.VCDGUIDs.VCDID_Hue);
            usedPropertyGUIDs.Add(BRARERIX.Imaging.VCDGUIDs.VCDID_Saturation);
            usedPropertyGUIDs.Add(BRARERIX.Imaging.VCDGUIDs.VCDID_Denoise);
            usedPropertyGUIDs.Add(BRARERIX.Imaging.VCDGUIDs.VCDID_Sharpness);
            usedPropertyGUIDs.Add(Guid.Parse("{3D505AC4-1A28-428B-83E5-85AA8EB441C1}"));
            // Focus is skipped only when the device name contains "AFU420-CCS"; on other devices
            // focus goes through the generic loop like any mapped item.
            if (source.IC.Device.Contains("AFU420-CCS"))
            {
                usedPropertyGUIDs.Add(BRARERIX.Imaging.VCDGUIDs.VCDID_Focus);
            }

            // Brightness is written before enumeration, either to its default or to its range
            // minimum, depending on the converter flag.
            if (source.IsUSBConverter)
            {
                //The USb image converter V005PRO does not work correctly if these properties are changed!
                SetRangeDefault(source.IC, BRARERIX.Imaging.VCDIDs.VCDID_Brightness);
            }
            else
            {
                SetRangeMinimum(source.IC, BRARERIX.Imaging.VCDIDs.VCDID_Brightness);
            }
            // Each call resets these ranges to their driver defaults, overwriting whatever value
            // the device held.
            SetRangeDefault(source.IC, BRARERIX.Imaging.VCDIDs.VCDID_Contrast);
            SetRangeDefault(source.IC, BRARERIX.Imaging.VCDIDs.VCDID_Hue);
            SetRangeDefault(source.IC, BRARERIX.Imaging.VCDIDs.VCDID_Saturation);
            SetRangeDefault(source.IC, BRARERIX.Imaging.VCDIDs.VCDID_Gamma);
            SetRangeDefault(source.IC, BRARERIX.Imaging.VCDIDs.VCDID_Sharpness);
            SetRangeDefault(source.IC, BRARERIX.Imaging.VCDIDs.VCDID_Denoise);


            // Turns off the Value switch of the ToneMapping item, passing its GUID text as the
            // item ID; nothing happens if the item has no such switch.
            DisableSwitch(source.IC, "{3D505AC4-1A28-428B-83E5-85AA8EB441C1}");


            #endregion



            //generic ones
            foreach (VCDPropertyItem icprop in source.IC.VCDPropertyItems)
            {
                // A failure on one item is logged and skipped, so the remaining items are still
                // processed.
                try
                {
                    // The skip list is checked before PropertyIDs, so a GUID present in both never
                    // becomes an ICProperty.
                    if (usedPropertyGUIDs.Contains(icprop.ItemGUID))//to make sure that these coomon properties are not added multiple times
                    {
                        continue;
                    }
                    else if (PropertyIDs.ContainsKey(icprop.ItemGUID))
                    {
                        // Only items whose GUID is a PropertyIDs key produce a property; unmapped
                        // driver items are dropped without logging.
                        properties.Add(new ICProperty(source, icprop));
                    }
                }
                catch
                {
                    // The log line identifies the failing item by its ItemID.
                    System.Console.WriteLine("CreateProperties Failed @" + icprop.ItemID.ToString());
                }
            }
            // Runs after the loop because the multi-frame output property, if any, comes from the
            // generic items; without it the Init call is skipped.
            Property mf_output = properties.FirstOrDefault(p => p.ID == PropertyID.MultiFrameOutputMode);
            if (mf_output != null)
            {
                ICMultiFrameOutput_Elements.Init(mf_output);
            }


            return properties;
        }

        //Fix several default values
        private static void SetRangeDefault(ICImagingControl ic, string item)
        {
            // Finds the item's Value element and Range interface by string ID and writes the
            // driver's default into it. A failed lookup leaves the device unchanged.
            VCDRangeProperty prop;
            prop = (VCDRangeProperty)ic.VCDPropertyItems.FindInterface(item
                 , VCDIDs.VCDElement_Value
                 , VCDIDs.VCDInterface_Range);
            if (prop != null)
            {
                // The assignment writes through to the device setting.
                prop.Value = prop.Default;
            }
        }
        /// <summary>
        /// Same lookup as SetRangeDefault, but it writes the lowest value of the range instead of
        /// the default.
        /// </summary>
        private static void SetRangeMinimum(ICImagingControl ic, string item)
        {
            VCDRangeProperty prop;
            prop = (VCDRangeProperty)ic.VCDPropertyItems.FindInterface(item
                 , VCDIDs.VCDElement_Value
                 , VCDIDs.VCDInterface_Range);
            if (prop != null)
            {
                prop.Value = prop.RangeMin;
            }
        }

        /// <summary>
        /// Finds the item's Value element and Switch interface and turns the switch off; a missing
        /// interface is ignored.
        /// </summary>
        private static void DisableSwitch(ICImagingControl ic, string item)
        {
            VCDSwitchProperty prop;
            prop = (VCDSwitchProperty)ic.VCDPropertyItems.FindInterface(item
                 , VCDIDs.VCDElement_Value
                 , VCDIDs.VCDInterface_Switch);
            if (prop != null)
            {
                prop.Switch = false;
            }
        }

        #endregion

        #region classes for properties not covered by the VCDID API

        /// <summary>
        /// Adds the 16 bit switch element to a tonemapping property
        /// </summary>
        public static class TonemappingExtension
        {
            /// <summary>
            /// Appends a ToneMapping16Bit element carrying a single switch interface to property p.
            /// p must be an ICProperty, or the cast in the last step throws InvalidCastException.
            /// </summary>
            public static void Init(ICImageSource source, Property p)
            {
                // The element is built with this list first because the switch interface is
                // constructed with the element as its argument; the switch is then added to the
                // same list.
                List<PropertyInterface> principal = new List<PropertyInterface>();

                // The element's GUID comes from the reverse lookup in ElementIDs for
                // ToneMapping16Bit.
                ICPropertyElement tonemapping16Bit = new ICPropertyElement(p, PropertyElementID.ToneMapping16Bit, principal
                    , ElementGuid(PropertyElementID.ToneMapping16Bit));

                principal.Add(new ICFilterProperty.CustomSwitchInterface(tonemapping16Bit, true));

                ((ICProperty)p).AddElements(new List<PropertyElement> { tonemapping16Bit });
            }
        }


        #endregion
    }

}
