/*
 * Creates and owns a native filter device of CPU or D3D11 type. The constructor allocates a
 * 16-byte block with Module1.@new, initialises it through ConstructDevice and keeps the returned
 * pointer. Dispose runs DestructDevice and then frees the block with the same size.
 */
using System;

namespace FilterLibNet
{
    public class Device : IDisposable
    {
        /// <summary>
        /// Stays null if the allocation returned null, and is reset to null by ReleaseDevice, which
        /// is why ReleaseDevice checks it before destructing.
        /// </summary>
        private unsafe brarerix.filter.device* _devicePtr;
        private D3D11Device _d3d11Device;

        /// <summary>
        /// Returns the raw pointer without handing over ownership; it is null once the device has
        /// been released.
        /// </summary>
        internal unsafe brarerix.filter.device* get_internal()
        {
            return _devicePtr;
        }

        /// <summary>
        /// Allocates a 16-byte native block and initialises it for the chosen type through
        /// ConstructDevice, keeping ConstructDevice's result.
        /// </summary>
        public unsafe Device(DeviceType deviceType)
        {
            _devicePtr = null;
            brarerix.filter.device *device = null;
            switch(deviceType)
            {
                case DeviceType.CPU:
                    brarerix.filter.device *devPtr = (brarerix.filter.device*)Module1.@new(16u);
                    // The flag is set only once ConstructDevice returns. If ConstructDevice throws,
                    // finally deletes the raw block so it is not leaked.
                    int devFlag = 0;
                    try
                    {
                        // A null allocation skips ConstructDevice and leaves device null, but
                        // still sets the flag, so finally does not pass a null block to delete.
                        if (devPtr != null)
                        {
                            device = Module1.ConstructDevice(devPtr, brarerix.filter.@base.device_type.filterbase_device_type_cpu);
                            devFlag = 1;
                        }
                        else
                        {
                            device = null;
                            devFlag = 1;
                        }
                    }
                    finally { if (devFlag == 0) Module1.delete((void *)devPtr, 16u); }

                    this._devicePtr = device;
                    break;

                // Follows the same path as the CPU case, with cpuFlag in the role of devFlag; only
                // the device type passed to ConstructDevice differs.
                case DeviceType.D3D11:
                    brarerix.filter.device *devPtr2 = (brarerix.filter.device *)Module1.@new(16u);
                    int cpuFlag = 0;
                    try
                    {
                        if (devPtr2 != null)
                        {
                            device = Module1.ConstructDevice(devPtr2, brarerix.filter.@base.device_type.filterbase_device_type_d3d11);
                            cpuFlag = 1;
                        }
                        else
                        {
                            device = null;
                            cpuFlag = 1;
                        }
                    }
                    finally { if (cpuFlag == 0) Module1.delete((void *)devPtr2, 16u); }

                    this._devicePtr = device;
                    break;

                default:
                    // Any other value throws before a block is allocated, so nothing needs
                    // freeing.
                    throw new System.Exception("Unknown DeviceType: " + deviceType.ToString());
            }
        }

        private unsafe void ReleaseDevice()
        {
            // DestructDevice runs before delete, and the size 16 must match the constructor's allocation.
            // Nulling the pointer makes a second call do nothing.
            brarerix.filter.device* devPtr = _devicePtr;
            if(devPtr != null)
            {
                brarerix.filter.device *devicePtr = devPtr;
                Module1.DestructDevice(devicePtr);
                Module1.delete((void*)devicePtr, 16u);
                _devicePtr = null;
            }
        }

        private void FinalizeDevice()
        {

        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] Boolean disposing)
        {
            // Only an explicit Dispose releases the native device; with disposing false, nothing
            // is freed.
            if (disposing)
            {
                ReleaseDevice();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
