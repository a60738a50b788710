/*
 * Integer clamping that keeps converted colour channels within range.
 */
namespace BRARERIX.Image
{
    public static class Algorithm
    {
        public static int Clip(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }
    }
}
