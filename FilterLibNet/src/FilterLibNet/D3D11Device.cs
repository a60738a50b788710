/*
 * Thin handle over a native D3D11 device that forwards scale, translate, rotate, push, pop and
 * update matrix operations to Module1. It never frees the device pointer it is given.
 */
namespace FilterLibNet
{
    public class D3D11Device
    {
        private unsafe brarerix.filter.d3d11.device_d3d11* _device;

        internal unsafe D3D11Device(brarerix.filter.d3d11.device_d3d11* device)
        {
            _device = device;
        }

        public unsafe void Scale(float x, float y)
        {
            Module1.ScaleMatrix(_device, x, y);
        }

        public unsafe void Translate(float x, float y)
        {
            Module1.TranslateMatrix(_device, x, y);
        }

        public unsafe void Rotate(float v)
        {
            Module1.RotateMatrix(_device, v);
        }

        public unsafe void UpdateMatrix()
        {
            Module1.UpdateMatrix(_device);
        }

        public unsafe void PushMatrix()
        {
            Module1.PushMatrix(_device);
        }

        public unsafe void PopMatrix()
        {
            Module1.PopMatrix(_device);
        }

        /// <summary>
        /// The underlying int values of this enum are fixed explicitly rather than numbered in
        /// order.
        /// </summary>
        public enum FilterMode : int
        {
            Linear = 3,
            None = 1,
        }
    }
}
