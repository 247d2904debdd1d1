/* Part of the native stand-ins (ClientKernel3D, user32): where their lines go. */
#include <stdio.h>
#include <stdlib.h>

#define EXPORT __attribute__((visibility("default")))

/* Writes one line: appended to the file named by KERNEL_OUT if set, else to stdout. */
static void emit(const char *line)
{
    const char *path = getenv("KERNEL_OUT");
    if (path && *path) {
        FILE *f = fopen(path, "a");
        if (f) {
            fprintf(f, "%s\n", line);
            fclose(f);
        }
    } else {
        printf("%s\n", line);
        fflush(stdout);
    }
}
