/* Stand-in for Windows' user32.dll: one fake window handle for every lookup, and FlashWindow and
 * ShowWindow log one line each (to stdout, or appended to the file named by KERNEL_OUT). */
#include "emit.h"

EXPORT void *FindWindow(const char *cls, const char *name)
{
    (void)cls;
    (void)name;
    return (void *)1;
}

EXPORT void *GetActiveWindow(void) { return (void *)1; }

EXPORT int FlashWindow(void *hWnd, int bInvert)
{
    char line[48];
    (void)hWnd;
    sprintf(line, "user32: FlashWindow %d", bInvert ? 1 : 0);
    emit(line);
    return 0;
}

EXPORT int ShowWindow(void *hWnd, int nCmdShow)
{
    char line[48];
    (void)hWnd;
    sprintf(line, "user32: ShowWindow %d", nCmdShow);
    emit(line);
    return 1;
}
