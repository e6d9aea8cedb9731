/* Stand-in for HKDetect.dll, Creative's hot key service (declared in HKDetectLibrary, called by HotKeyMgr).
   Keeps the hot keys of each endpoint in memory: a task's key is bound, replaced or unbound, and a key
   that another task or endpoint holds already is not registered. No key is watched: the service raises no events. */
#include "../Native.h"

typedef struct {
    uint32_t nTaskID, nRunTimeUniqueTaskID, nModifiers, nVirtKey, nEnableKey, nRegisterResult;
    WCHAR16 *szEPID;
} CTHOTKEY;

typedef struct { uint32_t dwCount; CTHOTKEY *pArray; } CTHOTKEYCOLLECTION;

#define S_OK 0
#define S_FALSE 1
#define E_INVALIDARG ((int32_t)0x80070057)
#define E_OUTOFMEMORY ((int32_t)0x8007000E)
#define HOTKEY_ALREADY_REGISTERED ((uint32_t)0x80070581)  /* HRESULT of ERROR_HOTKEY_ALREADY_REGISTERED */
#define MAX_HOTKEYS 32

static CTHOTKEY HotKeys[MAX_HOTKEYS];     /* a slot is free when szEPID is NULL */
static uint32_t NextUniqueTaskID = 1;

static CTHOTKEY *Find(const WCHAR16 *endpointID, uint32_t taskID)
{
    for (int i = 0; i < MAX_HOTKEYS; i++)
        if (StrEqual(HotKeys[i].szEPID, endpointID) && HotKeys[i].nTaskID == taskID) return &HotKeys[i];
    return NULL;
}

/* The key is held when another enabled task, here or on another endpoint, is bound to it */
static int IsKeyTaken(const CTHOTKEY *key)
{
    for (int i = 0; i < MAX_HOTKEYS; i++)
        if (HotKeys[i].szEPID && HotKeys[i].nEnableKey && HotKeys[i].nModifiers == key->nModifiers && HotKeys[i].nVirtKey == key->nVirtKey &&
            !(StrEqual(HotKeys[i].szEPID, key->szEPID) && HotKeys[i].nTaskID == key->nTaskID)) return 1;
    return 0;
}

EXPORT(int32_t) CTInitHotkey(uint64_t appFlag, void *callback, int32_t clientData)
{
    return S_OK;
}

EXPORT(int32_t) CTGetHotkey(const WCHAR16 *endpointID, CTHOTKEYCOLLECTION *collection)
{
    if (!endpointID || !collection) return E_INVALIDARG;
    collection->dwCount = 0;
    collection->pArray = malloc(MAX_HOTKEYS * sizeof(CTHOTKEY));
    for (int i = 0; i < MAX_HOTKEYS; i++)
        if (StrEqual(HotKeys[i].szEPID, endpointID)) {
            collection->pArray[collection->dwCount] = HotKeys[i];
            collection->pArray[collection->dwCount++].szEPID = StrDup(HotKeys[i].szEPID);
        }
    return S_OK;
}

EXPORT(int32_t) CTReleaseHKInfo(CTHOTKEYCOLLECTION *collection)
{
    if (!collection) return E_INVALIDARG;
    for (uint32_t i = 0; i < collection->dwCount; i++) STRFREE(collection->pArray[i].szEPID);
    free(collection->pArray);
    collection->pArray = NULL;
    collection->dwCount = 0;
    return S_OK;
}

/* Binds each key of the collection to its task; nRegisterResult tells how: S_OK, S_FALSE when disabled, or an error */
EXPORT(int32_t) CTSetHotkey(CTHOTKEYCOLLECTION *collection)
{
    if (!collection) return E_INVALIDARG;
    for (uint32_t i = 0; i < collection->dwCount; i++) {
        CTHOTKEY *key = &collection->pArray[i], *bound = Find(key->szEPID, key->nTaskID);
        if (!key->szEPID) return E_INVALIDARG;
        for (int j = 0; !bound && j < MAX_HOTKEYS; j++)
            if (!HotKeys[j].szEPID) {
                bound = &HotKeys[j];
                bound->szEPID = StrDup(key->szEPID);
                bound->nTaskID = key->nTaskID;
                bound->nRunTimeUniqueTaskID = NextUniqueTaskID++;
            }
        if (!bound) return E_OUTOFMEMORY;
        key->nRegisterResult = !key->nEnableKey ? S_FALSE : IsKeyTaken(key) ? HOTKEY_ALREADY_REGISTERED : S_OK;
        key->nRunTimeUniqueTaskID = bound->nRunTimeUniqueTaskID;
        bound->nModifiers = key->nModifiers;
        bound->nVirtKey = key->nVirtKey;
        bound->nEnableKey = key->nEnableKey && key->nRegisterResult == S_OK;
        bound->nRegisterResult = key->nRegisterResult;
    }
    return S_OK;
}

/* S_FALSE when the task had no key on the endpoint */
EXPORT(int32_t) CTUnbindHotkey(const WCHAR16 *endpointID, uint32_t taskID)
{
    CTHOTKEY *bound = Find(endpointID, taskID);
    if (!bound) return S_FALSE;
    STRFREE(bound->szEPID);
    memset(bound, 0, sizeof(*bound));
    return S_OK;
}
