/* Stand-in for the native filter library NativeFilters: the two WDR stacking routines WdrFilter calls.
 * A call stores the current exposure (src) into its slot (srcN, N = gammaIndex) through the frame's
 * gamma table, then writes the weighted sum of all slots into the 16-bit output (dst). */
#include <stdint.h>

/* BRARERIX.Image.img_descriptor */
typedef struct {
    int type;          /* BRARERIX.Image.ImageType */
    int width;
    int height;
    int pitch;
    uint8_t *data;
    int data_length;
} img_descriptor;

enum { BGRA32 = 0, BW8 = 1, Y16 = 2, YUV8_planar = 3, SampleBasedColor = 4, BayerRggb = 5, BayerRggb16 = 6 };

/* the 16-bit level of a pixel of any of the input types */
static unsigned level16(const img_descriptor *img, int x, int y)
{
    const uint8_t *line = img->data + (long)y * img->pitch;
    switch (img->type) {
    case Y16: case SampleBasedColor: case BayerRggb16:
        return ((const uint16_t *)line)[x];
    case BGRA32: {
        const uint8_t *p = line + 4 * x;
        return (unsigned)((p[2] * 299 + p[1] * 587 + p[0] * 114) / 1000) * 257;
    }
    default: /* BW8, BayerRggb, the Y plane of YUV8_planar */
        return line[x] * 257u;
    }
}

static void store(img_descriptor src, img_descriptor *slot, const float *gammaLut)
{
    int w = src.width < slot->width ? src.width : slot->width;
    int h = src.height < slot->height ? src.height : slot->height;
    for (int y = 0; y < h; y++) {
        uint8_t *out = slot->data + (long)y * slot->pitch;
        for (int x = 0; x < w; x++) {
            float v = gammaLut[level16(&src, x, y)] * 255.0f + 0.5f;
            out[x] = (uint8_t)(v > 255.0f ? 255.0f : v);
        }
    }
}

static void blend(img_descriptor dst, const img_descriptor *slots, const float *f, int n)
{
    for (int y = 0; y < dst.height; y++) {
        uint16_t *out = (uint16_t *)(dst.data + (long)y * dst.pitch);
        for (int x = 0; x < dst.width; x++) {
            float sum = 0.0f;
            for (int i = 0; i < n; i++)
                if (y < slots[i].height && x < slots[i].width)
                    sum += f[i] * slots[i].data[(long)y * slots[i].pitch + x];
            sum = sum * 257.0f + 0.5f;
            out[x] = (uint16_t)(sum > 65535.0f ? 65535.0f : (sum < 0.0f ? 0.0f : sum));
        }
    }
}

void transform_wdr_stack2Images_c(img_descriptor src, img_descriptor dst, img_descriptor src0, float f0,
                                  img_descriptor src1, float f1, int gammaIndex, float *gammaLut, int cpuFeatures)
{
    img_descriptor slots[2] = { src0, src1 };
    float f[2] = { f0, f1 };
    (void)cpuFeatures;
    if (gammaIndex >= 0 && gammaIndex < 2)
        store(src, &slots[gammaIndex], gammaLut);
    blend(dst, slots, f, 2);
}

void transform_wdr_stack4Images_c(img_descriptor src, img_descriptor dst, img_descriptor src0, float f0,
                                  img_descriptor src1, float f1, img_descriptor src2, float f2,
                                  img_descriptor src3, float f3, int gammaIndex, float *gammaLut, int cpuFeatures)
{
    img_descriptor slots[4] = { src0, src1, src2, src3 };
    float f[4] = { f0, f1, f2, f3 };
    (void)cpuFeatures;
    if (gammaIndex >= 0 && gammaIndex < 4)
        store(src, &slots[gammaIndex], gammaLut);
    blend(dst, slots, f, 4);
}
