/* Stand-in for Windows' user32.dll cursor calls (GetCursorInfo, LoadCursor, called by src/Backend/CursorManager.cs),
   built as libuser32.so. The stand-in desktop shows the standard cursor whose id (such as 32513, the I-beam) is
   written in the file that STUB_CURSOR_FILE names; the arrow when there is none. A cursor's handle is its id. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

#define IDC_ARROW 32512
#define CURSOR_SHOWING 1

typedef struct { int cbSize; int flags; intptr_t hCursor; int x; int y; } CURSORINFO;

intptr_t LoadCursor(intptr_t instance, int id)
{
    return id;
}

int GetCursorInfo(CURSORINFO *info)
{
    const char *path = getenv("STUB_CURSOR_FILE");
    FILE *file = path ? fopen(path, "r") : NULL;
    int id = IDC_ARROW;
    if (file) {
        if (fscanf(file, "%d", &id) != 1)
            id = IDC_ARROW;
        fclose(file);
    }
    info->flags = CURSOR_SHOWING;
    info->hCursor = id;
    return 1;
}
