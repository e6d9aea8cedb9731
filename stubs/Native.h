/* Shared by the C stand-ins of Creative's native libraries (stubs/<Library>/<Library>.c): the export and
   calling convention of a Windows DLL, and UTF-16 strings as .NET marshals them (CharSet.Unicode). */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#include <objbase.h>
#define EXPORT(type) __declspec(dllexport) type __stdcall
#define PROC __stdcall
#define STRALLOC CoTaskMemAlloc  /* the marshaller frees the strings it takes out of a caller's struct */
#define STRFREE CoTaskMemFree
#else
#define EXPORT(type) type
#define PROC
#define STRALLOC malloc
#define STRFREE free
#endif

typedef uint16_t WCHAR16;

static inline int StrEqual(const WCHAR16 *a, const WCHAR16 *b)
{
    if (!a || !b) return 0;
    while (*a && *a == *b) { a++; b++; }
    return *a == *b;
}

static inline WCHAR16 *StrDup(const WCHAR16 *s)
{
    size_t n = 0;
    while (s[n]) n++;
    WCHAR16 *d = STRALLOC((n + 1) * sizeof(WCHAR16));
    memcpy(d, s, (n + 1) * sizeof(WCHAR16));
    return d;
}
