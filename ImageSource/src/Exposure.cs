/*
 * Works out automatic exposure steps from image brightness. GetBrightness averages pixel samples
 * at the given points, calc_dist compares a reference with that average as a ratio where 100 means
 * on target, and calc_auto_gain_exposure_iris passes the ratio to calc_exposure to scale the
 * current exposure. calc_auto_reference moves a reference level up or down with a float factor and
 * keeps it in static fields between calls.
 */
using System;
using System.Linq;
using System.Drawing;
using BRARERIX.Image;

namespace ImageSource
{
    public static class Exposure
    {
        private const int dist_mid = 100;
        private const int granularity = 64;
        /// <summary>
        /// These static fields are shared by every caller and persist across calls.
        /// </summary>
        private static int exposure_reference_val = 128;
        private static int auto_ref_current_reference = 128;
        /// <summary>
        /// This value is updated on every calc_auto_reference call, while
        /// auto_ref_current_reference only follows it after a jump of more than 8.
        /// </summary>
        private static int auto_ref_calculated_reference = 128;

        public static unsafe int GetBrightness(ImageData imgData, Point[] points)
        {            
            // Returning 0 for no points avoids dividing by zero below.
            if (points.Length == 0) return 0;            

            long brightness = 0;            
            var stride = imgData.Stride;
            var width = imgData.Width;
            var height = imgData.Height;
            byte* alss = (byte*)imgData.Ptr;
            if (imgData.Type == ImageType.Y16)
            {
                for (int i = 0; i < points.Length; ++i)
                {
                    Point pt = points[i];
                    ushort* lline = (ushort*)(alss + pt.Y * stride);
                    // For Y16 the row offset is in bytes but the index is in ushorts, so
                    // the next row starts stride / 2 elements further on.
                    brightness += (lline[0 + pt.X] + lline[1 + pt.X] + lline[stride / 2 + 1 + pt.X]) / 3;
                }
                // Each sample averages the pixel, its right neighbour and the pixel below-right,
                // so each point needs one spare column and row; the shift by 8 scales 16-bit
                // values to the 0–255 range.
                return (int)(brightness / points.Length) >> 8;
            }
            else
            {
                for (int i = 0; i < points.Length; ++i)
                {
                    Point pt = points[i];
                    byte* lline = alss + pt.Y * stride;
                    brightness += (lline[0 + pt.X] + lline[1 + pt.X] + lline[stride + 1 + pt.X]) / 3;
                }
                return (int)(brightness / points.Length);
            }
        }

        public static int calc_dist(int reference_val, int brightness_val)
        {
            // Zero brightness is treated as 1 to avoid division by zero; e.g. reference 128 and
            // brightness 64 give 200.
            if (brightness_val == 0) brightness_val = 1;
            return ((reference_val * dist_mid) / (brightness_val));
        }

        public static int calc_exposure(int dist, int exposure, int min, int max, int value)
        {
            // Damps the ratio to a third of its deviation: 200 becomes 133, while 100 stays 100.
            dist = (dist + 200) / 3;
            exposure = (exposure * dist) / dist_mid;
            
            // Changes under 32 keep the given value unclipped, a dead band against small
            // oscillations.
            if (Math.Abs(exposure - value) < 32)
                return value;

            return Algorithm.Clip(exposure, min, max);
        }

        public static int calc_auto_reference(float factor_y_vgt240)
        {
            int user_reference = exposure_reference_val;

            auto_ref_current_reference = Exposure.calc_adjusted_auto_reference(
                factor_y_vgt240, exposure_reference_val, auto_ref_current_reference, ref auto_ref_calculated_reference);

            // With the default user reference of 128 the current reference passes through
            // unchanged.
            return auto_ref_current_reference * exposure_reference_val / 128;
        }

        public static int calc_adjusted_auto_reference_(float factor_of_y_values_greater_240, int user_reference, int calculated_reference)
        {
            int new_ref = calculated_reference;

            if (factor_of_y_values_greater_240 > 0.15f)
            {
                // Lowers by 40·f − 3.5, capped at 8; e.g. a factor of 0.2 gives 4.
                new_ref -= (int)Math.Min(8, (40 * factor_of_y_values_greater_240) - 4.0f + 0.5f);
            }
            else if (new_ref < user_reference && factor_of_y_values_greater_240 < 0.01f)
            {
                // Raises by 2 to 5, and only while below the user reference.
                new_ref += (int)(400 * factor_of_y_values_greater_240 + 2);
            }

            return Algorithm.Clip(new_ref, 0, 255);
        }

        public static int calc_adjusted_auto_reference(float factor_of_y_values_greater_240, int user_reference, int applied_reference, ref int calculated_reference)
        {
            calculated_reference = calc_adjusted_auto_reference_(factor_of_y_values_greater_240, user_reference, calculated_reference);
            // Hysteresis: the applied reference only switches when the new value differs by more
            // than 8.
            if (Math.Abs(applied_reference - calculated_reference) > 8)
                return calculated_reference;
            return applied_reference;
        }

        public static int calc_auto_gain_exposure_iris(double expValue, double expMin, double expMax, int brightness, int reference_value)
        {
            int previous_value = (int)expValue;
            int dist = calc_dist(reference_value, brightness);
            
            // A ratio between 96 and 104 lies within about 4% of target, so exposure is kept.
            if (dist < 96 || dist > 104)
            {
                int new_value = 0;
                new_value = calc_exposure(dist, previous_value, (int)expMin, (int)expMax, (int)expValue);

                if (new_value != previous_value)
                    return new_value;
            }
            return previous_value;

        }

    }


}
