/* Stand-in for the native dng_dll.dll: save_dng writes the raw Bayer frame it is given as a DNG file,
 * that is a little-endian TIFF whose IFD 0 holds the CFA image with the DNG and camera tags and whose
 * Exif IFD holds the exposure, ISO, aperture, focal length and lens tags. */
#include <stdio.h>
#include <stdint.h>
#include <string.h>
#include <math.h>

/* DNGUtil.DNGInfoData, field for field (strings: 256 inline chars each) */
typedef struct {
    void *data;
    int width;
    int height;
    int type;          /* BRARERIX.Image.ImageType: BayerRggb = 5, BayerRggb16 = 6 */
    int BayerType;     /* 1 BGGR, 2 RGGB, 3 GBRG, 4 GRBG, as the caller codes BRARERIX's orders */
    int BitDepth;      /* bits of one sample: 8 or 16 */
    int ISO;
    double ExposureTime;   /* seconds */
    double LensAperture;   /* f-number */
    double FocalLength;    /* mm */
    char CameraMake[256];
    char CameraModel[256];
    char CameraSerialNumber[256];
    char Software[256];
    char LensMake[256];
    char LensModel[256];
    char LensSerialNumber[256];
} DNGInfoData;

enum { BYTE = 1, ASCII = 2, SHORT = 3, LONG = 4, RATIONAL = 5, SRATIONAL = 10 };

typedef struct { uint16_t tag, type; uint32_t count; uint8_t value[4]; } entry;

typedef struct {
    entry ifd[2][32];
    int n[2];
    uint8_t extra[8192];   /* values longer than 4 bytes, placed after both IFDs */
    uint32_t extra_len;
    uint32_t extra_base;   /* file offset of extra[0] */
} dng_writer;

static int type_size(int type) { return type == SHORT ? 2 : (type == LONG ? 4 : (type == RATIONAL || type == SRATIONAL ? 8 : 1)); }

/* Adds an entry to IFD i (tags must come in rising order); values are little-endian already. */
static entry *add(dng_writer *w, int i, uint16_t tag, uint16_t type, uint32_t count, const void *value)
{
    entry *e = &w->ifd[i][w->n[i]++];
    uint32_t size = count * type_size(type);
    e->tag = tag; e->type = type; e->count = count;
    memset(e->value, 0, 4);
    if (size <= 4) {
        memcpy(e->value, value, size);
    } else {
        uint32_t offset = w->extra_base + w->extra_len;
        memcpy(w->extra + w->extra_len, value, size);
        w->extra_len += (size + 1) & ~1u;   /* word boundary */
        memcpy(e->value, &offset, 4);
    }
    return e;
}

static void add_short(dng_writer *w, int i, uint16_t tag, uint16_t v) { add(w, i, tag, SHORT, 1, &v); }
static entry *add_long(dng_writer *w, int i, uint16_t tag, uint32_t v) { return add(w, i, tag, LONG, 1, &v); }
static void add_ascii(dng_writer *w, int i, uint16_t tag, const char *s)
{
    size_t len = strnlen(s, 255);
    char buf[256];
    memcpy(buf, s, len);
    buf[len] = 0;
    add(w, i, tag, ASCII, (uint32_t)len + 1, buf);
}
static void add_rational(dng_writer *w, int i, uint16_t tag, double v, uint32_t den)
{
    uint32_t r[2] = { (uint32_t)llround(v * den), den };
    add(w, i, tag, RATIONAL, 1, r);
}

void save_dng(const char *filename, DNGInfoData info)
{
    static const uint8_t patterns[5][4] = { { 0, 1, 1, 2 }, { 2, 1, 1, 0 }, { 0, 1, 1, 2 }, { 1, 2, 0, 1 }, { 1, 0, 2, 1 } };
    /* XYZ (D65) to camera: the sRGB primaries, scaled by 10000 */
    static const int32_t color_matrix[18] = { 32406, 10000, -15372, 10000, -4986, 10000,
                                              -9689, 10000, 18758, 10000, 415, 10000,
                                              557, 10000, -2040, 10000, 10570, 10000 };
    static const uint8_t dng_version[4] = { 1, 4, 0, 0 }, dng_backward[4] = { 1, 1, 0, 0 }, plane_colors[3] = { 0, 1, 2 };
    static const uint16_t repeat[2] = { 2, 2 };
    static const uint32_t neutral[6] = { 1, 1, 1, 1, 1, 1 };
    dng_writer w;
    int bits = info.BitDepth > 8 ? 16 : 8;
    int bayer = info.BayerType >= 1 && info.BayerType <= 4 ? info.BayerType : 0;
    uint32_t size = (uint32_t)info.width * (uint32_t)info.height * (uint32_t)(bits / 8);
    const int n0 = 27, n1 = 8;   /* entries of IFD 0 and of the Exif IFD, as added below */
    uint32_t exif_offset = 8 + 2 + n0 * 12 + 4;
    entry *strip;
    uint32_t image_offset;
    FILE *f;
    int i, k;

    memset(&w, 0, sizeof(w));
    w.extra_base = exif_offset + 2 + n1 * 12 + 4;

    add_long(&w, 0, 254, 0);                          /* NewSubFileType: main image */
    add_long(&w, 0, 256, (uint32_t)info.width);
    add_long(&w, 0, 257, (uint32_t)info.height);
    add_short(&w, 0, 258, (uint16_t)bits);            /* BitsPerSample */
    add_short(&w, 0, 259, 1);                         /* Compression: none */
    add_short(&w, 0, 262, 32803);                     /* PhotometricInterpretation: CFA */
    add_ascii(&w, 0, 271, info.CameraMake);
    add_ascii(&w, 0, 272, info.CameraModel);
    strip = add_long(&w, 0, 273, 0);                  /* StripOffsets, set below */
    add_short(&w, 0, 274, 1);                         /* Orientation */
    add_short(&w, 0, 277, 1);                         /* SamplesPerPixel */
    add_long(&w, 0, 278, (uint32_t)info.height);      /* RowsPerStrip */
    add_long(&w, 0, 279, size);                       /* StripByteCounts */
    add_short(&w, 0, 284, 1);                         /* PlanarConfiguration */
    add_ascii(&w, 0, 305, info.Software);
    add(&w, 0, 33421, SHORT, 2, repeat);              /* CFARepeatPatternDim */
    add(&w, 0, 33422, BYTE, 4, patterns[bayer]);      /* CFAPattern */
    add_long(&w, 0, 34665, exif_offset);              /* ExifIFD */
    add(&w, 0, 50706, BYTE, 4, dng_version);
    add(&w, 0, 50707, BYTE, 4, dng_backward);
    add_ascii(&w, 0, 50708, info.CameraModel);        /* UniqueCameraModel */
    add(&w, 0, 50710, BYTE, 3, plane_colors);         /* CFAPlaneColor: R G B */
    add_short(&w, 0, 50711, 1);                       /* CFALayout: rectangular */
    add_long(&w, 0, 50717, (1u << bits) - 1);         /* WhiteLevel */
    add(&w, 0, 50721, SRATIONAL, 9, color_matrix);    /* ColorMatrix1 */
    add(&w, 0, 50728, RATIONAL, 3, neutral);          /* AsShotNeutral */
    add_ascii(&w, 0, 50735, info.CameraSerialNumber);

    add_rational(&w, 1, 33434, info.ExposureTime, 1000000);   /* ExposureTime */
    add_rational(&w, 1, 33437, info.LensAperture, 100);       /* FNumber */
    add_short(&w, 1, 34855, (uint16_t)info.ISO);              /* ISOSpeedRatings */
    add_rational(&w, 1, 37386, info.FocalLength, 100);        /* FocalLength */
    add_ascii(&w, 1, 42033, info.CameraSerialNumber);         /* BodySerialNumber */
    add_ascii(&w, 1, 42035, info.LensMake);
    add_ascii(&w, 1, 42036, info.LensModel);
    add_ascii(&w, 1, 42037, info.LensSerialNumber);

    image_offset = w.extra_base + w.extra_len;
    memcpy(strip->value, &image_offset, 4);

    f = fopen(filename, "wb");
    if (f == NULL)
        return;
    fwrite("II*\0\x08\0\0\0", 1, 8, f);
    for (i = 0; i < 2; i++) {
        uint16_t count = (uint16_t)w.n[i];
        uint32_t next = 0;
        fwrite(&count, 2, 1, f);
        for (k = 0; k < w.n[i]; k++) {
            fwrite(&w.ifd[i][k].tag, 2, 1, f);
            fwrite(&w.ifd[i][k].type, 2, 1, f);
            fwrite(&w.ifd[i][k].count, 4, 1, f);
            fwrite(w.ifd[i][k].value, 1, 4, f);
        }
        fwrite(&next, 4, 1, f);
    }
    fwrite(w.extra, 1, w.extra_len, f);
    if (info.data != NULL)
        fwrite(info.data, 1, size, f);
    fclose(f);
}
