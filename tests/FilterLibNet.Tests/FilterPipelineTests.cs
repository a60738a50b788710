/*
 * Checks FilterPipeline.Process, which turns an ImageDescriptor frame into a Buffer: its size,
 * timestamp, stride and pixel bytes, with rows in reverse order. It also checks that a change of
 * frame size raises both pipeline events and yields buffers of the new size.
 */
using System;
using System.Drawing.Imaging;
using BRARERIX.Image;
using FilterLibNet;
using Xunit;
using Buffer = FilterLibNet.Buffer;

namespace FilterLibNet.Tests
{
    public unsafe class FilterPipelineTests
    {
        /// <summary>
        /// Fills a BGRA32 frame with the byte pattern i*7 (wrapping at 256), so each byte position
        /// can be recognised in the output.
        /// </summary>
        static ImageDescriptor Frame(int width, int height)
        {
            var frame = ImageDescriptor.Create(width, height, BRARERIX.Image.ImageType.BGRA32);
            using (var data = frame.GetImageData(ImageLockMode.WriteOnly, false))
                for (int i = 0; i < width * height * 4; i++)
                    ((byte*)data.Scan0)[i] = (byte)(i * 7);
            return frame;
        }

        static IntPtr Pixels(Buffer buffer)
        {
            using (var data = buffer.GetBufferData(AccesType.RDonly))
                return (IntPtr)data.Ptr;
        }

        [Fact]
        public void FrameComesOutAsBufferHoldingItsPixels()
        {
            using (var pipeline = new FilterPipeline())
            using (var frame = Frame(5, 3))
            using (var buffer = pipeline.Process(frame))
            {
                Assert.Equal(5, buffer.Width);
                Assert.Equal(3, buffer.Height);
                // TimeStamp is compared with DateTime.Now ticks / 10, that is microseconds, and
                // must lie within the last 10,000,000 µs (10 s) and not in the future.
                Assert.InRange(DateTime.Now.Ticks / 10 - buffer.TimeStamp, 0, 10000000);
                using (var data = buffer.GetBufferData(AccesType.RDonly))
                {
                    Assert.Equal(5, data.Width);
                    Assert.Equal(3, data.Height);
                    // 5 pixels * 4 bytes = 20, so the rows have no padding.
                    Assert.Equal(20, data.Stride);
                    // Rows come out bottom-up: the frame's row y is the buffer's row 2 - y.
                    for (int i = 0; i < 5 * 3 * 4; i++)
                        Assert.Equal((byte)(i * 7), data.Ptr[(2 - i / 20) * 20 + i % 20]);
                }
            }
        }

        [Fact]
        public void SizeChangeIsAnnouncedAndGivesBuffersOfTheNewSize()
        {
            using (var pipeline = new FilterPipeline())
            {
                int change = 0, changed = 0;
                pipeline.PipelineChange += (s, e) => change++;
                // Both events are subscribed under their declared names, PipelineChange and
                // PipelineChnaged.
                pipeline.PipelineChnaged += (s, e) => changed++;
                using (var frame = Frame(4, 4))
                    pipeline.Process(frame).Dispose();
                using (var frame = Frame(4, 4))
                    pipeline.Process(frame).Dispose();
                using (var frame = Frame(6, 2))
                using (var buffer = pipeline.Process(frame))
                {
                    Assert.Equal(6, buffer.Width);
                    Assert.Equal(2, buffer.Height);
                }
                // Three frames give two changes: the first 4x4 frame counts as one, the repeated
                // 4x4 does not, and the 6x2 frame does.
                Assert.Equal(2, change);
                Assert.Equal(2, changed);
            }
        }
    }
}
