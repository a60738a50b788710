/*
 * Checks ImageDescriptor: conversion of 24-bit and 8-bit indexed bitmaps to BGRA32, Create reusing
 * a cached image of equal size and type, and CreateCopy to 8-bit grey. It also checks that locked
 * data outlives Dispose, and that LineDetection finds a vertical edge in an adapted raw buffer.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using BRARERIX.Image;
using Xunit;

namespace Foundation.Tests
{
    public unsafe class ImageTests
    {
        /// <summary>
        /// Reads a 32-bit pixel as an int. On little-endian memory, BGRA bytes read this way equal
        /// Color.ToArgb.
        /// </summary>
        static int Pixel(ImageDescriptor d, int x, int y)
        {
            using (var data = d.GetImageData(ImageLockMode.ReadOnly, false))
                return ((int*)(data.BytePtr + y * data.Stride))[x];
        }

        [Fact]
        public void FromBitmap24And8BitIndexedKeepsPixels()
        {
            using (var bmp = new Bitmap(5, 3, PixelFormat.Format24bppRgb))
            {
                bmp.SetPixel(0, 0, Color.FromArgb(10, 20, 30));
                bmp.SetPixel(4, 2, Color.FromArgb(200, 100, 50));
                using (var d = new ImageDescriptor(bmp))
                {
                    Assert.Equal(ImageType.BGRA32, d.Type);
                    Assert.Equal(new Size(5, 3), d.Size);
                    // Compared with ToArgb, so the 24-bit source must come out with alpha 255.
                    Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), Pixel(d, 0, 0));
                    Assert.Equal(Color.FromArgb(200, 100, 50).ToArgb(), Pixel(d, 4, 2));
                }
            }
            using (var bmp = new Bitmap(3, 2, PixelFormat.Format8bppIndexed))
            {
                var pal = bmp.Palette;
                pal.Entries[0] = Color.Black;
                // Palette entry 7 is set, and only pixel (2,1) is given index 7 through the raw
                // bytes. Every other pixel keeps index 0, which is black.
                pal.Entries[7] = Color.FromArgb(255, 1, 2, 3);
                bmp.Palette = pal;
                var data = bmp.LockBits(new Rectangle(0, 0, 3, 2), ImageLockMode.WriteOnly, bmp.PixelFormat);
                ((byte*)data.Scan0 + data.Stride)[2] = 7;
                bmp.UnlockBits(data);
                using (var d = new ImageDescriptor(bmp))
                {
                    Assert.Equal(Color.FromArgb(255, 1, 2, 3).ToArgb(), Pixel(d, 2, 1));
                    Assert.Equal(Color.Black.ToArgb(), Pixel(d, 0, 0));
                }
            }
        }

        [Fact]
        public void CreateReusesFittingImageAndCopyConvertsToGrey()
        {
            ImageDescriptor cache = null;
            var a = ImageDescriptor.Create(new Size(4, 2), ImageType.Y16, ref cache, true);
            // Same size and type returns the cached instance; a different size returns a new one.
            Assert.Same(a, ImageDescriptor.Create(new Size(4, 2), ImageType.Y16, ref cache, true));
            Assert.NotSame(a, ImageDescriptor.Create(new Size(4, 3), ImageType.Y16, ref cache, true));

            using (var bmp = new Bitmap(2, 1, PixelFormat.Format32bppArgb))
            {
                bmp.SetPixel(0, 0, Color.White);
                bmp.SetPixel(1, 0, Color.FromArgb(255, 0, 0));
                ImageDescriptor grey = null;
                ImageDescriptor.CreateCopy(ImageType.BW8, new ImageDescriptor(bmp), ref grey, false);
                using (var data = grey.GetImageData(ImageLockMode.ReadOnly, ImageType.BW8))
                {
                    Assert.Equal(255, data.BytePtr[0]);
                    // 76 matches the red weight of BT.601 luma: 0.299*255 ≈ 76.2.
                    Assert.Equal(76, data.BytePtr[1]);
                }
            }
        }

        [Fact]
        public void DisposedImageKeepsLockedMemoryUntilDataIsReleased()
        {
            var d = ImageDescriptor.Create(2, 2, ImageType.BW8);
            var data = d.GetImageData(ImageLockMode.ReadWrite, false);
            // After Dispose, the locked memory can still be written and read until the data is
            // disposed. Only after that does GetImageData throw.
            d.Dispose();
            data.BytePtr[3] = 9;
            Assert.Equal(9, data.BytePtr[3]);
            data.Dispose();
            Assert.Throws<ObjectDisposedException>(() => d.GetImageData(ImageLockMode.ReadOnly, false));
        }

        [Fact]
        public void DetectLinesFindsAVerticalEdgeToSnapTo()
        {
            // A 60x40 grey image, 0 left of x = 30 and 200 from x = 30 on, gives one vertical
            // edge.
            var buf = new byte[60 * 40];
            for (int y = 0; y < 40; y++)
                for (int x = 30; x < 60; x++)
                    buf[y * 60 + x] = 200;
            fixed (byte* p = buf)
            {
                // Adapt wraps the pinned array, so img is only used inside the fixed block.
                var img = ImageDescriptor.Adapt((IntPtr)p, 60, 40, ImageType.BW8);
                var lines = LineDetection.DetectLines(img).ToList();
                Assert.NotEmpty(lines);
                // Projecting (20,15) onto the first line should land on the edge around x =
                // 29..30, at the same y.
                var snap = lines[0].linePointIntersection(20, 15);
                Assert.InRange(snap.X, 28.5f, 30.5f);
                Assert.InRange(snap.Y, 14.5f, 15.5f);
            }
        }
    }
}
