/* Stand-in for CTLoadRs.dll, Creative's resource language loader (declared in CTLoadRsLibrary).
   The software ships one resource language, so the selector has nothing to offer: it reports that the
   language did not change. */
#include "../Native.h"

#define S_OK 0
#define E_INVALIDARG ((int32_t)0x80070057)

/* pnResult is 1 when the user changed the language */
EXPORT(int32_t) CTLaunchResourceLanguageSelector(void *parent, const WCHAR16 *componentID, const WCHAR16 *title,
    const WCHAR16 *reserved1, const WCHAR16 *reserved2, int32_t *result)
{
    if (!result) return E_INVALIDARG;
    *result = 0;
    return S_OK;
}
