/* Stand-in for HWAboutU.DLL, Creative's about box (declared in CTHWAboutLibrary). There is no window
   here: an about box is created, "shown" (the modal call returns at once, as if closed) and deleted. */
#include "../Native.h"

enum { FUNC_HKWNDABOUTBOX_NEW = 1, FUNC_HKWNDABOUTBOX_DELETE, FUNC_HKWNDABOUTBOX_SHOWABOUTBOX };

typedef struct { int32_t nSize; uint32_t dwFlag; } ABOUTBOX;  /* the head of HKWNDABOUTBOX_SHOWABOUTBOX_STRUCT */

/* NEW returns the box, SHOWABOUTBOX the box it was given; DELETE and a failed call return NULL */
EXPORT(void *) CallHookWndAboutBox(int32_t cmd, void *box, uint32_t param1, uint32_t param2, const ABOUTBOX *settings)
{
    ABOUTBOX *created;
    switch (cmd) {
    case FUNC_HKWNDABOUTBOX_NEW:
        if (!settings || settings->nSize < (int32_t)sizeof(ABOUTBOX)) return NULL;
        created = malloc(sizeof(ABOUTBOX));
        *created = *settings;
        return created;
    case FUNC_HKWNDABOUTBOX_SHOWABOUTBOX:
        return box;
    case FUNC_HKWNDABOUTBOX_DELETE:
        free(box);
        return NULL;
    default:
        return NULL;
    }
}
