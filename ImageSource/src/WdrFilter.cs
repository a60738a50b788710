/*
 * Combines frames taken at different exposures into one wide-dynamic-range image and can steer
 * each frame's exposure automatically. Transform runs a fixed sequence: UpdateImageInfos rebuilds
 * the per-frame entries when BufferCount changes, CreateBuffer allocates one YUV8 planar image per
 * entry at the source size, auto_exposure optionally adjusts the current frame's exposure, and
 * then the frame is either copied into a 16-bit destination or weighted together with the buffered
 * images by a native routine. Exposure control depends on state shared across calls: the reference
 * frame computes sample point grids that the low-tone and high-tone frames later measure. The four
 * gamma lookup tables are filled once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using BRARERIX.Helper;
using BRARERIX.Image;

namespace ImageSource
{
    public class WdrFilter
    {
        /// <summary>
        /// Queried on each Transform for the Framerate and MultiFrameOutputMode properties.
        /// </summary>
        private ICImageSource _source;
        /// <summary>
        /// The flags are volatile because the public properties may be set from another thread
        /// while Transform reads them, and each read then sees the latest written value.
        /// </summary>
        private volatile bool _autoExposure = false;
        private volatile int _BufferCount = 0;
        private volatile bool _enabled = false;
        private volatile bool _stacking = false;

        /// <summary>
        /// Pairs a buffered image with the absolute exposure interface of the frame at the same
        /// index.
        /// </summary>
        private class ImageInfo
        {
            public ImageDescriptor img;
            public AbsoluetValueInterface exposure;
        }
        /// <summary>
        /// memcpy comes from the C runtime; the two stacking routines take the current frame, the
        /// destination, buffered frames with their weights, a frame index and a gamma table.
        /// </summary>
        private class NativeMethods
        {
            [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
            public unsafe static extern void* MemCpy(void* dest, void* src, int count);
            [DllImport("NativeFilters.dll", CallingConvention = CallingConvention.Cdecl)]
            internal unsafe static extern void transform_wdr_stack4Images_c(img_descriptor src, img_descriptor dst, img_descriptor src0, float f0, img_descriptor src1, float f1, img_descriptor src2, float f2, img_descriptor src3, float f3, int gammaIndex, float* gammaLut, int cpuFeatures);
            [DllImport("NativeFilters.dll", CallingConvention = CallingConvention.Cdecl)]
            internal unsafe static extern void transform_wdr_stack2Images_c(img_descriptor src, img_descriptor dst, img_descriptor src0, float f0, img_descriptor src1, float f1, int gammaIndex, float* gammaLut, int cpuFeatures);
        }
        private enum ExposureMode
        {
            Reference,
            LowTones,
            HighTones,
            None,
        }
        /// <summary>
        /// Builds four tables with gammas 0.8, 0.95, 1.15 and 1.4, indexed the same way Transform
        /// selects them.
        /// </summary>
        public WdrFilter(ICImageSource source)
        {
            _source = source;
            UpdateGammaLut(ref _gammaLuts[0], gamma0);
            UpdateGammaLut(ref _gammaLuts[1], gamma1);
            UpdateGammaLut(ref _gammaLuts[2], gamma2);
            UpdateGammaLut(ref _gammaLuts[3], gamma3);
        }

        /// <summary>
        /// Allocates 65536 entries only when the table is null and otherwise refills it; entry n is
        /// (n/65535)^(1/gamma), so at n=32768 gamma 0.8 gives about 0.42 and gamma 1.4 about 0.61.
        /// </summary>
        private void UpdateGammaLut(ref float[] lut, float gamma)
        {
            if (lut == null)
                lut = new float[65536];

            for (int n = 0; n < lut.Length; ++n)
                lut[n] = (float)Math.Pow((float)n / 65535.0f, 1.0f / gamma);
        }

        public bool Enabled { get { return _enabled; } set { _enabled = value; } }
        public bool Stacking { get { return _stacking; } set { _stacking = value; } }
        public bool AutoExposure { get { return _autoExposure; } set { _autoExposure = value; } }
        /// <summary>
        /// The number of exposure frames to track; UpdateImageInfos rebuilds the entries whenever
        /// this differs from ImageInfos.Length.
        /// </summary>
        public int BufferCount { get { return _BufferCount; } set { _BufferCount = value; } }

        /// <summary>
        /// Starts empty, so the first Transform with a nonzero BufferCount triggers a rebuild.
        /// </summary>
        private ImageInfo[] ImageInfos = new ImageInfo[0];

        /// <summary>
        /// A size change drops the cached sample points and every buffered image; because _width
        /// and _height start at 0, the first call always takes that branch. Any entry still without
        /// an image then gets a new YUV8 planar image at the source size.
        /// </summary>
        private void CreateBuffer(ImageDescriptor src)
        {
            if (_width != src.Width || _height != src.Height)
            {
                _width = src.Width;
                _height = src.Height;
                _darkPoints = null;
                _brightPoints = null;
                _allPoints = null;
                for (int n = 0; n < ImageInfos.Length; ++n)
                    ImageInfos[n].img = null;
            }

            for (int n = 0; n < ImageInfos.Length; ++n)
                if (ImageInfos[n].img == null)
                    ImageDescriptor.Create(src.Size, ImageType.YUV8_planar, ref ImageInfos[n].img, true);
        }

        /// <summary>
        /// Sampling grids computed from the reference frame and reused when measuring the other
        /// frames; null means not yet computed.
        /// </summary>
        private System.Drawing.Point[] _allPoints = null;
        private System.Drawing.Point[] _darkPoints = null;
        private System.Drawing.Point[] _brightPoints = null;

        /// <summary>
        /// These values are read only by the constructor when it fills _gammaLuts.
        /// </summary>
        private volatile float gamma0 = 0.8f;
        private volatile float gamma1 = 0.95f;
        private volatile float gamma2 = 1.15f;
        private volatile float gamma3 = 1.4f;
        /// <summary>
        /// The 4-frame path indexes these tables by frame ID, and the 2-frame path by ID+1.
        /// </summary>
        private float[][] _gammaLuts = new float[4][] { null, null, null, null };
        private int _width;
        private int _height;

        public unsafe bool Transform(ImageDescriptor src, ImageDescriptor dst)
        {
            InStackProfiler.StartSection("WdrFilter:Transform");
            using (ImageData srcData = src.GetImageData(System.Drawing.Imaging.ImageLockMode.ReadWrite, src.Type))
            {
                // Entries must be rebuilt before CreateBuffer runs, so that newly created entries
                // receive images in the same call.
                UpdateImageInfos();
                CreateBuffer(src);
                if (_autoExposure)
                {
                    // The framerate is read as text from a list interface, with commas replaced by
                    // dots so it parses in the invariant culture.
                    var indefinedValue = ((ListValueInterface)_source.Properties.FirstOrDefault(p => p.ID == PropertyID.Framerate).Elements.First().Interfaces.First()).Value.Replace(",", ".");
                    var fr = float.Parse(indefinedValue, NumberFormatInfo.InvariantInfo);
                    // The exposure ceiling is 1,000,000 divided by the frame rate, e.g. 25 gives
                    // 40000.
                    var maxExp = 1.0f / fr * 1000000;
                    // The frame ID is clamped to the range 0..ImageInfos.Length-1 so that it can
                    // index ImageInfos.
                    auto_exposure(srcData, maxExp, Math.Max(0, Math.Min(ImageInfos.Length - 1, (int)src.ID)));
                }
                using (ImageData dstData = dst.GetImageData(System.Drawing.Imaging.ImageLockMode.ReadWrite, dst.Type))
                {
                    // Without stacking, the current frame is written into the 16-bit destination
                    // unchanged in value range.
                    if (!_stacking)
                    {
                        if (srcData.Type == ImageType.Y16)
                        {
                            InStackProfiler.StartSection("Copy IFrame Y16->Y16");
                            // Copies Stride times _height bytes as a single block, so the
                            // destination must have the same stride and be at least that large.
                            NativeMethods.MemCpy(dstData.Ptr.ToPointer(), srcData.Ptr.ToPointer(), srcData.Stride * _height);
                            InStackProfiler.EndSection();
                        }
                        else
                        {
                            // Each 8-bit value is moved into the high byte of the 16-bit pixel,
                            // e.g. 0x80 becomes 0x8000 and 255 becomes 65280.
                            InStackProfiler.StartSection("Copy IFrame Y800->Y16");
                            for (int y = 0; y < _height; y++)
                            {
                                byte* srcPixel = (byte*)srcData.Ptr.ToPointer() + y * srcData.Stride;
                                ushort* dstPixel = (ushort*)((byte*)dstData.Ptr.ToPointer() + y * dstData.Stride);
                                for (int x = 0; x < _width; x++)
                                    dstPixel[x] = (ushort)(srcPixel[x] << 8);
                            }
                            InStackProfiler.EndSection();
                        }
                    }
                    else
                    {
                        // Locks every buffered image for the native call; the locks are released
                        // after stacking.
                        var srcDatas = ImageInfos.Select(i => i.img.GetImageData(System.Drawing.Imaging.ImageLockMode.ReadWrite, i.img.Type)).ToArray();
                        var srcsCount = srcDatas.Length;
                        var sumFactors = 0.0f;
                        var factors = new float[srcsCount];
                        // Each frame's weight is (last frame's exposure / this frame's exposure) *
                        // 0.5 + 0.5, normalized by the sum; e.g. exposures 1000 and 4000 give raw
                        // 2.5 and 1.0, sum 3.5, and weights of about 0.714 and 0.286.
                        for (int n = 0; n < srcsCount; ++n)
                        {
                            factors[n] = ((float)(ImageInfos[srcsCount - 1].exposure.Value / ImageInfos[n].exposure.Value)) * 0.5f + 0.5f;
                            sumFactors += 1.0f * factors[n];
                        }
                        var scale = 1.0f / sumFactors;
                        // Exactly two buffered frames take the 2-image routine; any other count
                        // takes the 4-image routine, which reads srcDatas[0] through srcDatas[3]
                        // and so needs four.
                        if (srcDatas.Length == 2)
                        {
                            InStackProfiler.StartSection("2xStacking");
                            // The frame ID is clamped to 0 or 1 and written back into src, and
                            // ID+1 selects gamma 0.95 or 1.15; e.g. ID 3 becomes 1 and uses the
                            // gamma 1.15 table.
                            src.ID = (uint)Math.Min(srcDatas.Length - 1, src.ID);
                            // Pinning the table keeps its address fixed while the native routine
                            // reads through the pointer.
                            fixed (float* gamma = &_gammaLuts[src.ID + 1][0])
                            {
                                NativeMethods.transform_wdr_stack2Images_c(
                                    srcData.GetImgDescriptor(),
                                    dstData.GetImgDescriptor(),
                                    srcDatas[0].GetImgDescriptor(), factors[0] * scale,
                                    srcDatas[1].GetImgDescriptor(), factors[1] * scale, (int)src.ID, gamma, 0);
                            }
                            InStackProfiler.EndSection();
                        }
                        else
                        {
                            InStackProfiler.StartSection("4xStacking");
                            // The frame ID is used directly as the table index, so it must be
                            // between 0 and 3.
                            fixed (float* gamma = &_gammaLuts[src.ID][0])
                            {
                                NativeMethods.transform_wdr_stack4Images_c(
                                    srcData.GetImgDescriptor(),
                                    dstData.GetImgDescriptor(),
                                    srcDatas[0].GetImgDescriptor(), factors[0] * scale,
                                    srcDatas[1].GetImgDescriptor(), factors[1] * scale,
                                    srcDatas[2].GetImgDescriptor(), factors[2] * scale,
                                    srcDatas[3].GetImgDescriptor(), factors[3] * scale, (int)src.ID, gamma, 0);
                            }
                            InStackProfiler.EndSection();
                        }
                        foreach (var data in srcDatas)
                            data.Dispose();
                    }
                }
            }
            InStackProfiler.EndSection();
            return true;
        }

        /// <summary>
        /// Returns early when the source has no MultiFrameOutputMode property or the count is
        /// unchanged. Otherwise it clears the sample grids and creates entries without images,
        /// which CreateBuffer then fills.
        /// </summary>
        private void UpdateImageInfos()
        {
            var prop = _source.Properties.FirstOrDefault(p => p.ID == PropertyID.MultiFrameOutputMode);
            if (prop == null)
                return;
            int count = BufferCount;
            if (count == ImageInfos.Length)
                return;
            _allPoints = null;
            _darkPoints = null;
            _brightPoints = null;

            // Entry n binds to element ExposureN, so BufferCount must not exceed 4.
            var exposureElementIds = new[]
            {
                PropertyElementID.Exposure0,
                PropertyElementID.Exposure1,
                PropertyElementID.Exposure2,
                PropertyElementID.Exposure3
            };
            ImageInfos = new ImageInfo[count];
            for (int n = 0; n < count; ++n)
            {
                ImageInfos[n] = new ImageInfo();
                ImageInfos[n].exposure = (AbsoluetValueInterface)prop.Elements
                    .FirstOrDefault(e => e.ID == exposureElementIds[n]).Interfaces
                    .FirstOrDefault(j => j.ID == PropertyInterfaceID.AbsoluteValue);
            }
        }

        /// <summary>
        /// Samples every 64th pixel in both directions of the first plane and keeps positions whose
        /// 8-bit value lies in [min, max]; Y16 values are reduced to their high byte first. A
        /// 1920x1080 image gives 30 by 17, or 510, samples.
        /// </summary>
        private unsafe System.Drawing.Point[] getPoints(ImageData imgData, int min, int max)
        {
            var stride = imgData.Stride;
            var width = imgData.Width;
            var height = imgData.Height;
            var pData = (byte*)imgData.Ptr.ToPointer();
            if (imgData.Type == ImageType.Y16)
            {
                var points = new List<System.Drawing.Point>();
                for (int y = 0; y < height; y += 64)
                {
                    var yline = (ushort*)(pData + y * stride);
                    for (int x = 0; x < width; x += 64)
                    {
                        var value = yline[x] >> 8;
                        if (value >= min && value <= max)
                            points.Add(new System.Drawing.Point(x, y));
                    }
                }
                return points.ToArray();
            }
            else
            {
                var points = new List<System.Drawing.Point>();
                for (int y = 0; y < height; y += 64)
                {
                    var yline = (byte*)(pData + y * stride);
                    for (int x = 0; x < width; x += 64)
                    {
                        var value = yline[x];
                        if (value >= min && value <= max)
                            points.Add(new System.Drawing.Point(x, y));
                    }
                }
                return points.ToArray();
            }
        }

        /// <summary>
        /// Selects a mode from the frame index and frame count. With two frames, 0 is Reference and
        /// 1 is HighTones. With four frames, 0 is LowTones, 1 is Reference, 3 is HighTones and 2
        /// takes no mode here. otherID names the reference frame in each case.
        /// </summary>
        void auto_exposure(ImageData src_data, double maxExp, int srcID)
        {
            InStackProfiler.StartSection("WDR_AutoExposure");
            var otherID = ImageInfos.Length == 2 ? 0 : 1;
            var mode = ExposureMode.None;
            if (srcID == 0)
            {
                if (ImageInfos.Length == 2)
                    mode = ExposureMode.Reference;
                else
                    mode = ExposureMode.LowTones;
            }
            else if (srcID == 1)
            {
                if (ImageInfos.Length == 2)
                    mode = ExposureMode.HighTones;
                else
                    mode = ExposureMode.Reference;
            }
            else if (srcID == 3)
            {
                mode = ExposureMode.HighTones;
            }
            switch (mode)
            {
                case ExposureMode.Reference:
                    // The full grid is computed once and reused until a size or count change
                    // clears it; an upper bound of 256 admits every 8-bit value.
                    if (_allPoints == null)
                        _allPoints = getPoints(src_data, 0, 256);
                    // The share of samples at 240 or above sets the brightness target, e.g. 51 of
                    // 510 samples passes 0.1 to calc_auto_reference.
                    var whitePointValue = getPoints(src_data, 240, 256).Length;
                    var referenceValue = Exposure.calc_auto_reference((float)whitePointValue / _allPoints.Length);
                    var brightnessReference = Exposure.GetBrightness(src_data, _allPoints);
                    // Exposure is limited to the interface minimum and the smaller of maxExp and
                    // the interface maximum, and is written only when it changes.
                    var exposureValue = Exposure.calc_auto_gain_exposure_iris(ImageInfos[srcID].exposure.Value, ImageInfos[srcID].exposure.Minimum, Math.Min(maxExp, ImageInfos[srcID].exposure.Maximum), brightnessReference, referenceValue);
                    if (exposureValue != ImageInfos[srcID].exposure.Value)
                        ImageInfos[srcID].exposure.Value = exposureValue;
                    // The dark (0–96) and bright (160–256) grids from this frame are the regions
                    // the other frames later measure.
                    _darkPoints = getPoints(src_data, 0, 96);
                    _brightPoints = getPoints(src_data, 160, 256);
                    break;
                case ExposureMode.LowTones:
                    // Does nothing until a Reference frame has produced the bright grid.
                    if (_brightPoints != null)
                    {
                        var brightBrightness = Exposure.GetBrightness(src_data, _brightPoints);
                        // Aims the reference frame's bright regions at brightness 128, then caps
                        // the result at 0.75 times the reference exposure; e.g. a reference of
                        // 8000 caps it at 6000.
                        var exposure = Exposure.calc_auto_gain_exposure_iris(ImageInfos[srcID].exposure.Value, ImageInfos[srcID].exposure.Minimum, Math.Min(maxExp, ImageInfos[srcID].exposure.Maximum), brightBrightness, 128);
                        var maxE = ImageInfos[otherID].exposure.Value * 0.75;
                        if (exposure > maxE)
                            exposure = (int)maxE;
                        if (exposure != ImageInfos[srcID].exposure.Value)
                            ImageInfos[srcID].exposure.Value = exposure;
                    }
                    break;
                case ExposureMode.HighTones:
                    // Does nothing until a Reference frame has produced the dark grid.
                    if (_darkPoints != null)
                    {
                        var darkBrightness = Exposure.GetBrightness(src_data, _darkPoints);
                        // Aims the reference frame's dark regions at brightness 164, then raises
                        // the result to at least the smaller of maxExp and twice the reference
                        // exposure; e.g. a reference of 8000 with maxExp 40000 gives at least
                        // 16000.
                        var exposure = Exposure.calc_auto_gain_exposure_iris(ImageInfos[srcID].exposure.Value, ImageInfos[srcID].exposure.Minimum, Math.Min(maxExp, ImageInfos[srcID].exposure.Maximum), darkBrightness, 164);
                        var maxE = Math.Min(maxExp, ImageInfos[otherID].exposure.Value * 2);
                        if (exposure < maxE)
                            exposure = (int)maxE;
                        if (exposure != ImageInfos[srcID].exposure.Value)
                            ImageInfos[srcID].exposure.Value = exposure;
                    }
                    break;
            }

            // With four frames, frame 2 takes the midpoint of the exposures of frames 1 and 3,
            // e.g. 8000 and 16000 give 12000, and it is written only when it differs.
            if (ImageInfos.Length == 4)
            {
                var exp2Value = ImageInfos[1].exposure.Value + (ImageInfos[3].exposure.Value - ImageInfos[1].exposure.Value) / 2.0;
                if (exp2Value != ImageInfos[2].exposure.Value)
                    ImageInfos[2].exposure.Value = exp2Value;
            }
            InStackProfiler.EndSection();
        }
    }
}
