/*
 * Declares the identifiers of image source properties as one enumeration whose members take
 * consecutive integer values.
 */
namespace ImageSource
{
  public enum PropertyID
  {
    /// <summary>
    /// Starting at zero, each later member is one above the one before, so CRACorrection is 1 and
    /// OverlayBitmapPositionY, the last of 57 members, is 56; inserting or reordering members
    /// shifts every value after that point.
    /// </summary>
    SmoothMotion = 0,
    CRACorrection,
    Stacking,
    GPU,
    DebugOverlay,
    WarpPerspective,
    Equalize,
    Vingetting,
    PerspectiveCorrection,
    BinningSkipping,
    VideoFormat,
    Framerate,
    InputChannel,
    VideoNorm,
    MultiFrameOutputMode,
    Hue,
    Saturation,
    WhiteBalance,
    Brightness,
    Contrast,
    Gain,
    Exposure,
    Focus,
    Gamma,
    Sharpness,
    Denoise,
    BacklightCompensation,
    Highlightreduction,
    ColorEnable,
    ColorEnhancement,
    GPIO,
    IRCutFilter,
    PartialScanOffset,
    Pan,
    Iris,
    MultiSlope,
    Roll,
    SignalDetected,
    Strobe,
    TestPattern,
    Tilt,
    TriggerMode,
    VCRCompatibilityMode,
    Zoom,
    HDR,
    HDR2,
    ImageStabilization,
    NoiseReduction,
    FaceDetection,
    WDR,
    ToneMapping,
    ImageAverage,
    FilterPipelineProperty,
    Baudrate,
    OverlayBitmapPosition,
    OverlayBitmapPositionX,
    OverlayBitmapPositionY
  };
}
