/* Stand-in for CTSWUpdate.dll, Creative's software update client (declared in CTSWUpdateLibrary).
   No update server can be reached: a check finds no update and activating the updater has nothing to run.
   The automatic check setting of each application is kept in memory; it is on until an application turns it off. */
#include "../Native.h"

#define S_OK 0
#define E_INVALIDARG ((int32_t)0x80070057)
#define E_OUTOFMEMORY ((int32_t)0x8007000E)
#define MAX_APPS 8

static struct { WCHAR16 *appID; int32_t autoCheckOff; } Apps[MAX_APPS];

static int FindApp(const WCHAR16 *appID, int create)
{
    for (int i = 0; i < MAX_APPS; i++)
        if (StrEqual(Apps[i].appID, appID)) return i;
    for (int i = 0; create && i < MAX_APPS; i++)
        if (!Apps[i].appID) {
            Apps[i].appID = StrDup(appID);
            return i;
        }
    return -1;
}

EXPORT(int32_t) CTSWUpdateActivate(const WCHAR16 *appID)
{
    return appID ? S_OK : E_INVALIDARG;
}

EXPORT(int32_t) CTSWUpdateCheck(const WCHAR16 *appID, int32_t *updateAvailable)
{
    if (!appID || !updateAvailable) return E_INVALIDARG;
    *updateAvailable = 0;
    return S_OK;
}

EXPORT(int32_t) CTSWUpdateGetAutoCheck(const WCHAR16 *appID, int32_t *autoCheck)
{
    if (!appID || !autoCheck) return E_INVALIDARG;
    int app = FindApp(appID, 0);
    *autoCheck = app < 0 || !Apps[app].autoCheckOff;
    return S_OK;
}

EXPORT(int32_t) CTSWUpdateSetAutoCheck(const WCHAR16 *appID, int32_t autoCheck)
{
    if (!appID) return E_INVALIDARG;
    int app = FindApp(appID, 1);
    if (app < 0) return E_OUTOFMEMORY;
    Apps[app].autoCheckOff = !autoCheck;
    return S_OK;
}
