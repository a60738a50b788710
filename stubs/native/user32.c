/* Stand-in for the Windows user32.dll entry points the program imports (SetProcessDPIAware,
   SendMessage), built as libuser32.so so that Mono finds it beside the program. */
#include <stdint.h>

static int process_dpi_aware = 0;

/* Marks the process DPI aware; returns TRUE like the Windows call. */
int SetProcessDPIAware(void)
{
	process_dpi_aware = 1;
	return 1;
}

/* Mono's windows are X11 windows, not Win32 windows: no window procedure receives the message
   (WM_SETREDRAW and the like), so the call reports 0, "not processed". */
intptr_t SendMessage(void *hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
	(void)hwnd; (void)msg; (void)wparam; (void)lparam;
	return 0;
}
