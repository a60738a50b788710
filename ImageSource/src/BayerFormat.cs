/*
 * Codes for a sensor's color-filter layout; 0 means monochrome.
 */
namespace ImageSource
{
    public enum BayerFormat
    {
        MONO = 0,
        BGGR = 1,
        GBRG = 2,
        GRBG = 3,
        RGGB = 4
    }
}
