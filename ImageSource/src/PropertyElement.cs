/*
 * Declares what every property element exposes, together with the shared set of element IDs. An
 * element belongs to one Property, carries a PropertyElementID and a Guid, and offers its values
 * through one or more PropertyInterface objects. VirtualPropertyElement, later in the code, fills
 * these in for sources without a driver.
 */
using System;
using System.Collections.Generic;


namespace ImageSource
{
    /// <summary>
    /// One value within a property, reached through its interfaces.
    /// </summary>
    public interface PropertyElement
    {
        /// <summary>
        /// VirtualPropertyElement sets this from the friendly string of its ID.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// The property that owns this element, passed in when the element is built.
        /// </summary>
        Property Property { get; }
        PropertyElementID ID { get; }

        /// <summary>
        /// The virtual properties give their elements fixed Guids parsed from literals, so every
        /// instance of one kind shares the same value.
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// Values are read and set through these interfaces, for example the single read-only list
        /// interface of the virtual frame rate element.
        /// </summary>
        IEnumerable<PropertyInterface> Interfaces { get; }
        
    }

    /// <summary>
    /// These names identify elements across all sources, and virtual sources use Value.
    /// </summary>
    public enum PropertyElementID
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order, so inserting one shifts the
        /// number of every later member, and default(PropertyElementID) is this member, not
        /// Unknown.
        /// </summary>
        CRACalibration,
        EqualizeStrength,
        VingettingPower,
        VingettingLowerBound,
        VingettingHigherBound,
        VingettingInner,
        VingettingOuter,
        PerspectiveCorrectionStrength,
        PerspectiveCorrectionOffsetX,
        PerspectiveCorrectionOffsetY,
        ToneMappingA,
        ToneMappingB,
        ToneMappingC,
        Stacking,
        CustomizeGainValues,
        Gain0,
        Gain1,
        Gain2,
        Gain3,
        Exposure0,
        Exposure1,
        Exposure2,
        Exposure3,
        FrameCount,
        OnePush,
        Auto,
        /// <summary>
        /// The main value element, used by the virtual frame rate and video format properties.
        /// </summary>
        Value,
        Auto_Preset,
        Auto_TemperaturePreset,
        AutoMaxValue,
        AutoMaxValueAuto,
        AutoMinValue,
        AutoReference,
        AutoRoiBottom,
        AutoRoiEnable,
        AutoRoiHeightRelative,
        AutoRoiLeft,
        AutoRoiLeftRelative,
        AutoRoiRight,
        AutoRoiTop,
        AutoRoiTopRelative,
        AutoRoiWidthRelative,
        GPIOIn,
        GPIOOut,
        GPIORead,
        GPIOWrite,
        MultiSlope_ResetValue0,
        MultiSlope_ResetValue1,
        MultiSlope_ResetValue2,
        MultiSlope_ResetValue3,
        MultiSlope_ResetValue4,
        MultiSlope_ResetValue5,
        MultiSlope_ResetValue6,
        MultiSlope_ResetValue7,
        MultiSlope_SlopeValue0,
        MultiSlope_SlopeValue1,
        MultiSlope_SlopeValue2,
        MultiSlope_SlopeValue3,
        MultiSlope_SlopeValue4,
        MultiSlope_SlopeValue5,
        MultiSlope_SlopeValue6,
        MultiSlope_SlopeValue7,
        OnePushRunning,
        PartialScanAutoCenter,
        PartialScanOffsetX,
        PartialScanOffsetY,
        ResetValue,
        SoftwareTrigger,
        StrobeDelay,
        StrobeDuration,
        StrobeMode,
        StrobePolarity,
        Temperature,
        TriggerDelay,
        TriggerMode,
        TriggerOperation,
        TriggerPolarity,
        WhiteBalanceCY,
        WhiteBalanceMG,
        WhiteBalanceMode,
        WhiteBalanceRed,
        WhiteBalanceGreen,
        WhiteBalanceBlue,
        HDR_Strength,
        HDR_Saturation,
        HDR_Contrast,
        HDR_BrightenUpShadows,
        HDR_Factor,
        ToneMappingContrast,
        ToneMappingIntensity,
        ToneMapping16Bit,
        /// <summary>
        /// Used for IDs that do not match any other member.
        /// </summary>
        Unknown,
        OnOff
    }
}
