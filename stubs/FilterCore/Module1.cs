// Stand-in for the native filter core's entry points that FilterLibNet calls as Module1.<name> (the module class of
// the mixed-mode assembly): native allocation, device setup, the pipeline's buffer pool, buffer locking, filter state,
// parameter values and the D3D11 device's 2D transform. Everything works over native memory (Marshal.AllocHGlobal).
using System;
using System.Runtime.InteropServices;
using brarerix.filter;
using brarerix.filter.@base;
using brarerix.filter.d3d11;

public static unsafe class Module1
{
    static readonly object PoolLock = new object();

    public static void* @new(uint size)
    {
        return (void*)Marshal.AllocHGlobal((int)size);
    }

    public static void delete(void* ptr, uint size)
    {
        Marshal.FreeHGlobal((IntPtr)ptr);
    }

    public static void FreeNative(void* ptr)
    {
        if (ptr != null)
            Marshal.FreeHGlobal((IntPtr)ptr);
    }

    // --- device ---------------------------------------------------------------------------

    /// <summary>Constructs a device in place.</summary>
    public static device* ConstructDevice(device* dev, device_type type)
    {
        dev->type = type;
        dev->live = 1;
        return dev;
    }

    /// <summary>Destructs a device in place.</summary>
    public static void DestructDevice(device* dev)
    {
        dev->live = 0;
    }

    // --- pipeline and its buffer pool -------------------------------------------------------

    public static filter_pipeline* CreatePipeline(device* dev)
    {
        var p = (filter_pipeline*)Marshal.AllocHGlobal(sizeof(filter_pipeline));
        *p = default(filter_pipeline);
        p->device = dev;
        return p;
    }

    /// <summary>Frees the pool's free buffers and the pipeline; buffers still handed out stay with their holders.</summary>
    public static void DestroyPipeline(filter_pipeline* p)
    {
        lock (PoolLock)
        {
            FreeList(&p->pool, null);
            Marshal.FreeHGlobal((IntPtr)p);
        }
    }

    /// <summary>The pipeline's buffer pool.</summary>
    public static void* PipelinePool(void* pipeline)
    {
        return &((filter_pipeline*)pipeline)->pool;
    }

    /// <summary>Gives a buffer back to a pool; a buffer already in the pool stays there once.</summary>
    public static void ReturnBuffer(void* pool, buffer* buf)
    {
        var bp = (buffer_pool*)pool;
        lock (PoolLock)
        {
            if (buf->pooled != 0)
                return;
            buf->pooled = 1;
            buf->next = bp->free;
            bp->free = buf;
            bp->free_count++;
        }
    }

    /// <summary>
    /// Hands out a buffer of the given geometry: a free one of that geometry if the pool has one, otherwise a new one.
    /// Free buffers of another geometry are freed.
    /// </summary>
    public static buffer* AcquireBuffer(void* pool, int width, int height, image_type type)
    {
        var bp = (buffer_pool*)pool;
        lock (PoolLock)
        {
            FreeList(bp, b => b->width != width || b->height != height || b->type != type);
            if (bp->free != null)
            {
                buffer* b = bp->free;
                bp->free = b->next;
                bp->free_count--;
                b->next = null;
                b->pooled = 0;
                return b;
            }
            int stride = (width * ((int)type & 0xff) + 3) & ~3;
            var nb = (buffer*)Marshal.AllocHGlobal(sizeof(buffer));
            *nb = default(buffer);
            nb->width = width;
            nb->height = height;
            nb->stride = stride;
            nb->type = type;
            nb->data = (byte*)Marshal.AllocHGlobal(stride * height);
            bp->total++;
            return nb;
        }
    }

    public static int PoolFreeCount(void* pool) => ((buffer_pool*)pool)->free_count;

    public static int PoolTotal(void* pool) => ((buffer_pool*)pool)->total;

    delegate bool BufferPredicate(buffer* b);

    static void FreeList(buffer_pool* bp, BufferPredicate which)
    {
        buffer** link = &bp->free;
        while (*link != null)
        {
            buffer* b = *link;
            if (which == null || which(b))
            {
                *link = b->next;
                Marshal.FreeHGlobal((IntPtr)b->data);
                Marshal.FreeHGlobal((IntPtr)b);
                bp->free_count--;
                bp->total--;
            }
            else
                link = &b->next;
        }
    }

    /// <summary>Locks a buffer's pixels and returns them.</summary>
    public static byte* LockBuffer(buffer* buf, int access)
    {
        System.Threading.Interlocked.Increment(ref buf->locks);
        return buf->data;
    }

    /// <summary>Unlocks the pixels taken by LockBuffer.</summary>
    public static void UnlockBuffer(buffer* buf, void* data)
    {
        System.Threading.Interlocked.Decrement(ref buf->locks);
    }

    // --- filter ---------------------------------------------------------------------------

    public static bool GetFilterEnabled(filter_base* f) => f->enabled != 0;

    public static void SetFilterEnabled(filter_base* f, bool enabled) => f->enabled = (byte)(enabled ? 1 : 0);

    public static image_type GetFilterInputType(filter_base* f) => f->input_type;

    public static image_type GetFilterOutputType(filter_base* f) => f->output_type;

    // --- parameters: the nodes at +32 and +72 hold the address of the value ------------------

    public static int GetParameterType(filter_parameter_interface* p) => p->type;

    public static int GetIntValue(std.NativeIntValueAccessor* node) => *(int*)*(void**)node;

    public static void SetIntValue(std.MultiNodeBase* node, int value) => *(int*)*(void**)node = value;

    public static float GetFloatValue(std.AltNodeBase* node) => *(float*)*(void**)node;

    public static void SetFloatValue(std.MapNodeBase* node, float value) => *(float*)*(void**)node = value;

    public static bool GetBoolValue(std.AnyNodeC* node) => *(byte*)*(void**)node != 0;

    public static void SetBoolValue(std.ListNodeBase* node, bool value) => *(byte*)*(void**)node = (byte)(value ? 1 : 0);

    // --- D3D11 device 2D transform: a, b, c, d, tx, ty (x' = a*x + c*y + tx, y' = b*x + d*y + ty) ------

    static void Multiply(float* m, float a, float b, float c, float d, float tx, float ty)
    {
        float m0 = m[0], m1 = m[1], m2 = m[2], m3 = m[3];
        m[0] = m0 * a + m2 * b;
        m[1] = m1 * a + m3 * b;
        m[2] = m0 * c + m2 * d;
        m[3] = m1 * c + m3 * d;
        m[4] += m0 * tx + m2 * ty;
        m[5] += m1 * tx + m3 * ty;
    }

    public static void ScaleMatrix(device_d3d11* dev, float x, float y) => Multiply(dev->pending, x, 0, 0, y, 0, 0);

    public static void TranslateMatrix(device_d3d11* dev, float x, float y) => Multiply(dev->pending, 1, 0, 0, 1, x, y);

    public static void RotateMatrix(device_d3d11* dev, float angle)
    {
        float cos = (float)Math.Cos(angle), sin = (float)Math.Sin(angle);
        Multiply(dev->pending, cos, sin, -sin, cos, 0, 0);
    }

    /// <summary>Makes the pending transform current.</summary>
    public static void UpdateMatrix(device_d3d11* dev)
    {
        for (int i = 0; i < 6; i++)
            dev->current[i] = dev->pending[i];
    }

    public static void PushMatrix(device_d3d11* dev)
    {
        for (int i = 0; i < 6; i++)
            dev->stack[dev->depth * 6 + i] = dev->pending[i];
        dev->depth++;
    }

    public static void PopMatrix(device_d3d11* dev)
    {
        dev->depth--;
        for (int i = 0; i < 6; i++)
            dev->pending[i] = dev->stack[dev->depth * 6 + i];
    }
}
