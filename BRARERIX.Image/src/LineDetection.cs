using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace BRARERIX.Image
{
    /// <summary>
    /// A straight line in normal form: x*cos(Theta) + y*sin(Theta) = Rho (image pixels, Theta in
    /// radians).
    /// </summary>
    public class Line
    {
        private readonly float Rho;
        private readonly float Theta;

        internal Line(float rho, float theta)
        {
            Rho = rho;
            Theta = theta;
        }

        /// <summary>The point of the line nearest to (x, y): the foot of the perpendicular.</summary>
        public PointF linePointIntersection(float x, float y)
        {
            float c = (float)Math.Cos(Theta), s = (float)Math.Sin(Theta);
            float d = x * c + y * s - Rho;
            return new PointF(x - d * c, y - d * s);
        }
    }

    /// <summary>
    /// Finds straight edges in an 8-bit grey image: Sobel gradients above a threshold vote in a
    /// Hough accumulator (1 degree, 1 pixel), and the strongest local maxima become lines.
    /// </summary>
    public static class LineDetection
    {
        private const int EdgeThreshold = 96;
        private const int MaxLines = 8;

        public static unsafe IEnumerable<Line> DetectLines(ImageDescriptor img)
        {
            var result = new List<Line>();
            int w = img.Width, h = img.Height;
            if (w < 3 || h < 3)
                return result;
            int maxRho = (int)Math.Ceiling(Math.Sqrt(w * w + h * h));
            int rhos = 2 * maxRho + 1;
            var acc = new int[180 * rhos];
            var cos = new double[180];
            var sin = new double[180];
            for (int t = 0; t < 180; t++)
            {
                cos[t] = Math.Cos(t * Math.PI / 180);
                sin[t] = Math.Sin(t * Math.PI / 180);
            }
            using (var data = img.GetImageData(ImageLockMode.ReadOnly, ImageType.BW8))
            {
                byte* p = data.BytePtr;
                int st = data.Stride;
                for (int y = 1; y < h - 1; y++)
                {
                    for (int x = 1; x < w - 1; x++)
                    {
                        byte* c = p + y * st + x;
                        int gx = (c[-st + 1] + 2 * c[1] + c[st + 1]) - (c[-st - 1] + 2 * c[-1] + c[st - 1]);
                        int gy = (c[st - 1] + 2 * c[st] + c[st + 1]) - (c[-st - 1] + 2 * c[-st] + c[-st + 1]);
                        if (Math.Abs(gx) + Math.Abs(gy) < EdgeThreshold)
                            continue;
                        for (int t = 0; t < 180; t++)
                            acc[t * rhos + (int)Math.Round(x * cos[t] + y * sin[t]) + maxRho]++;
                    }
                }
            }
            // A line must be backed by at least a quarter of the shorter side.
            int minVotes = Math.Max(8, Math.Min(w, h) / 4);
            var peaks = new List<KeyValuePair<int, int>>();
            for (int t = 0; t < 180; t++)
            {
                for (int r = 0; r < rhos; r++)
                {
                    int v = acc[t * rhos + r];
                    if (v < minVotes || !IsLocalMax(acc, rhos, t, r, v))
                        continue;
                    peaks.Add(new KeyValuePair<int, int>(t * rhos + r, v));
                }
            }
            peaks.Sort((a, b) => b.Value.CompareTo(a.Value));
            for (int i = 0; i < peaks.Count && result.Count < MaxLines; i++)
            {
                int t = peaks[i].Key / rhos, r = peaks[i].Key % rhos - maxRho;
                result.Add(new Line(r, (float)(t * Math.PI / 180)));
            }
            return result;
        }

        // Local maximum within +-3 degrees and +-3 pixels; ties go to the first cell in scan order.
        private static bool IsLocalMax(int[] acc, int rhos, int t, int r, int v)
        {
            for (int dt = -3; dt <= 3; dt++)
            {
                int tt = t + dt;
                if (tt < 0 || tt >= 180)
                    continue;
                for (int dr = -3; dr <= 3; dr++)
                {
                    int rr = r + dr;
                    if ((dt == 0 && dr == 0) || rr < 0 || rr >= rhos)
                        continue;
                    int o = acc[tt * rhos + rr];
                    if (o > v || (o == v && (dt < 0 || (dt == 0 && dr < 0))))
                        return false;
                }
            }
            return true;
        }
    }
}
