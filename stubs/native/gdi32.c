/* Stand-in for the Windows gdi32.dll call GetDeviceCaps, built as libgdi32.so. Mono maps gdi32 to
   libgdiplus, which lacks it; the program's .config maps gdi32.dll to this library instead. */

#define LOGPIXELSX 88
#define LOGPIXELSY 90

/* Logical pixels per inch of the X display: 96, the 100 % scale Mono's System.Drawing reports too.
   Other capabilities are not known here and read as 0. */
int GetDeviceCaps(void *hdc, int index)
{
	(void)hdc;
	if (index == LOGPIXELSX || index == LOGPIXELSY)
		return 96;
	return 0;
}
