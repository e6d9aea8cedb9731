/* Stand-in for CTAudEndpoint.dll, the audio endpoint library of Creative's driver (declared in MeltazoLegacy).
   One Creative adapter held in memory: its playback and recording endpoints with their names, types, states and
   channels, the Windows default and each application's last selected endpoint, volume and mute, the output volume
   of each input, the device format, the S/PDIF encoders and the global monitoring of an input. Every registered
   callback is called when a value changes, whatever event context made the change. Strings are UTF-16. */
#include "../Native.h"

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } CTGUID;

enum { Success = 0, OperationFailed, InvalidParameter, NotFound, Cancelled, FormatNotSupported, DeviceInUse };
enum { Render = 0, Capture, AllFlows };
enum { Speakers = 0x01, SPDIFInterface = 0x04, Microphone = 0x10, MicrophoneArray = 0x20, LineLevel = 0x40, WhatUHear = 0x80 };
enum { Active = 0x1, Disabled = 0x2 };
enum { MsgDeviceStateChanged = 3 };
enum { PartOutputVolume = 0, PartOutputMute, PartMicBoost, PartMicAGC };
enum { ManufacturerCreative = 0x1 };

typedef struct {
    uint32_t dwSize;
    WCHAR16 *lpwszID, *lpwszFriendlyName, *lpwszDesc, *lpwszAudioAdapterFriendlyName, *lpwszHardwareID;
    int32_t dataflow;
    uint32_t type, state;
    CTGUID guidSoundCoreServer;
} CTAUDENDPOINT;

typedef struct { uint32_t dwSizePerArrayElement, dwCount; CTAUDENDPOINT *pArray; } CTAUDENDPOINTCOLLECTION;
typedef struct { uint32_t dwSize; WCHAR16 *lpwszFriendlyName; } CTAUDADAPTER;
typedef struct { uint32_t dwCount; CTGUID guids[8]; } CTAUDENCODERCOLLECTION;
typedef struct { const WCHAR16 *id; int32_t dataflow, role; uint32_t state; int32_t propkey; } NOTIFY_DATA;
typedef struct { const WCHAR16 *id; CTGUID context; int32_t muted; float volume; uint32_t channels; float *channelVolumes; } VOLUME_DATA;
typedef struct { const WCHAR16 *id; int32_t part; CTGUID context; } CONTROL_DATA;
typedef struct { const WCHAR16 *id; int32_t output; } MONITOR_DATA;

typedef int32_t (PROC *NOTIFYPROC)(int32_t msg, void *data, int32_t user);
typedef int32_t (PROC *DATAPROC)(void *data, int32_t user);

#define ENCODING(code) { code, 0x0000, 0x0010, { 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71 } }
static const CTGUID DolbyDigitalLive = ENCODING(0x92), DTSInteractive = ENCODING(0x08);
static const CTGUID SoundCoreServer = { 0x7f3e9a42, 0x1c6d, 0x4b58, { 0x9e, 0x21, 0x5a, 0xd0, 0x63, 0xc4, 0x8b, 0x17 } };
static const WCHAR16 AdapterName[] = u"Sound Blaster Meltazo";
static const WCHAR16 HardwareID[] = u"HDAUDIO\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_11020011";

typedef struct {
    const WCHAR16 *id, *friendlyName, *desc;
    int32_t dataflow;
    uint32_t type, state, channels, encoders;   /* encoders: how many of Encodings the endpoint offers */
    float volume, inputOutputVolume;            /* inputOutputVolume: what an input sends to the output */
    int32_t mute, inputOutputMute;
    uint32_t samplesPerSec, channelMask;
    uint16_t bitsPerSample, formatChannels;
    int monitorTo;                              /* the output an input is monitored to, -1 when none */
    CTGUID monitorEncoding;
} ENDPOINT;

static const CTGUID *Encodings[] = { &DolbyDigitalLive, &DTSInteractive };

static ENDPOINT Endpoints[] = {
    { u"{0.0.0.00000000}.{5e1a2f0c-7d3b-4c69-9a58-0b7e3f1d2c01}", u"Speakers (Sound Blaster Meltazo)", u"Speakers",
      Render, Speakers, Active, 8, 0, 0.5f, 0, 0, 0, 0, 0, 0, 0, -1 },
    { u"{0.0.0.00000000}.{5e1a2f0c-7d3b-4c69-9a58-0b7e3f1d2c02}", u"SPDIF-Out (Sound Blaster Meltazo)", u"SPDIF-Out",
      Render, SPDIFInterface, Active, 2, 2, 0.5f, 0, 0, 0, 0, 0, 0, 0, -1 },
    { u"{0.0.1.00000000}.{5e1a2f0c-7d3b-4c69-9a58-0b7e3f1d2c03}", u"Microphone (Sound Blaster Meltazo)", u"Microphone",
      Capture, Microphone, Active, 2, 0, 0.5f, 0.5f, 0, 1, 48000, 3, 16, 2, -1 },
    { u"{0.0.1.00000000}.{5e1a2f0c-7d3b-4c69-9a58-0b7e3f1d2c04}", u"Line-In (Sound Blaster Meltazo)", u"Line-In",
      Capture, LineLevel, Active, 2, 0, 0.5f, 0.5f, 0, 1, 48000, 3, 16, 2, -1 },
    { u"{0.0.1.00000000}.{5e1a2f0c-7d3b-4c69-9a58-0b7e3f1d2c05}", u"What U Hear (Sound Blaster Meltazo)", u"What U Hear",
      Capture, WhatUHear, Disabled, 2, 0, 0.5f, 0.5f, 0, 1, 48000, 3, 16, 2, -1 },
};
#define ENDPOINTCOUNT ((int)(sizeof(Endpoints) / sizeof(Endpoints[0])))
static const int DefaultEndpoint[] = { 0, 2 };  /* the Windows default playback and recording endpoints */

/* The endpoints each application selected last */
typedef struct { WCHAR16 *appID; int endpoint[2]; } APPSELECTION;
static APPSELECTION Selections[16];

/* Registered callbacks; a handle is the slot's index + 1 */
enum { KindNotify = 1, KindVolume, KindControl, KindMonitor };
typedef struct { int kind, endpoint, output, part; void *proc; int32_t user; } CALLBACK_SLOT;
static CALLBACK_SLOT Callbacks[64];

/* Helpers */

static int FindEndpoint(const WCHAR16 *id)
{
    for (int i = 0; i < ENDPOINTCOUNT; i++)
        if (StrEqual(Endpoints[i].id, id)) return i;
    return -1;
}

static void FillEndpoint(int index, CTAUDENDPOINT *p)
{
    p->dwSize = sizeof(CTAUDENDPOINT);
    p->lpwszID = StrDup(Endpoints[index].id);
    p->lpwszFriendlyName = StrDup(Endpoints[index].friendlyName);
    p->lpwszDesc = StrDup(Endpoints[index].desc);
    p->lpwszAudioAdapterFriendlyName = StrDup(AdapterName);
    p->lpwszHardwareID = StrDup(HardwareID);
    p->dataflow = Endpoints[index].dataflow;
    p->type = Endpoints[index].type;
    p->state = Endpoints[index].state;
    p->guidSoundCoreServer = SoundCoreServer;
}

static APPSELECTION *FindSelection(const WCHAR16 *appID, int create)
{
    for (int i = 0; i < 16; i++)
        if (StrEqual(Selections[i].appID, appID)) return &Selections[i];
    for (int i = 0; create && appID && i < 16; i++)
        if (!Selections[i].appID) {
            Selections[i].appID = StrDup(appID);
            Selections[i].endpoint[Render] = Selections[i].endpoint[Capture] = -1;
            return &Selections[i];
        }
    return NULL;
}

static int32_t Register(int kind, int endpoint, int output, int part, void *proc, int32_t user, void **handle)
{
    if (!handle) return InvalidParameter;
    for (int i = 0; i < 64; i++)
        if (!Callbacks[i].kind) {
            CALLBACK_SLOT slot = { kind, endpoint, output, part, proc, user };
            Callbacks[i] = slot;
            *handle = (void *)(intptr_t)(i + 1);
            return Success;
        }
    return OperationFailed;
}

static int32_t Unregister(int kind, void *handle)
{
    intptr_t i = (intptr_t)handle - 1;
    if (i < 0 || i >= 64 || Callbacks[i].kind != kind) return InvalidParameter;
    Callbacks[i].kind = 0;
    return Success;
}

static void NotifyStateChanged(int index)
{
    NOTIFY_DATA data = { Endpoints[index].id, Endpoints[index].dataflow, 0, Endpoints[index].state, 0 };
    for (int i = 0; i < 64; i++)
        if (Callbacks[i].kind == KindNotify)
            ((NOTIFYPROC)Callbacks[i].proc)(MsgDeviceStateChanged, &data, Callbacks[i].user);
}

static void NotifyVolume(int index, const CTGUID *context)
{
    float channelVolumes[8];
    for (uint32_t c = 0; c < Endpoints[index].channels; c++) channelVolumes[c] = Endpoints[index].volume;
    VOLUME_DATA data = { Endpoints[index].id, *context, Endpoints[index].mute, Endpoints[index].volume, Endpoints[index].channels, channelVolumes };
    for (int i = 0; i < 64; i++)
        if (Callbacks[i].kind == KindVolume && Callbacks[i].endpoint == index)
            ((DATAPROC)Callbacks[i].proc)(&data, Callbacks[i].user);
}

static void NotifyControl(int index, int part, const CTGUID *context)
{
    CONTROL_DATA data = { Endpoints[index].id, part, *context };
    for (int i = 0; i < 64; i++)
        if (Callbacks[i].kind == KindControl && Callbacks[i].endpoint == index && Callbacks[i].part == part && Callbacks[i].proc)
            ((DATAPROC)Callbacks[i].proc)(&data, Callbacks[i].user);
}

static void NotifyMonitoring(int input, int output)
{
    MONITOR_DATA inputData = { Endpoints[input].id, 0 }, outputData = { Endpoints[output].id, 1 };
    for (int i = 0; i < 64; i++)
        if (Callbacks[i].kind == KindMonitor && (Callbacks[i].endpoint < 0 || Callbacks[i].endpoint == input) &&
            (Callbacks[i].output < 0 || Callbacks[i].output == output)) {
            ((DATAPROC)Callbacks[i].proc)(&inputData, Callbacks[i].user);
            ((DATAPROC)Callbacks[i].proc)(&outputData, Callbacks[i].user);
        }
}

static int IsCapture(int index) { return index >= 0 && Endpoints[index].dataflow == Capture; }

/* The encoders an endpoint offers: an S/PDIF output its own, an input those of the adapter's S/PDIF output it can be monitored to */
static uint32_t GetEncoders(int index)
{
    if (!IsCapture(index)) return Endpoints[index].encoders;
    for (int i = 0; i < ENDPOINTCOUNT; i++)
        if (Endpoints[i].type == SPDIFInterface) return Endpoints[i].encoders;
    return 0;
}


/* Endpoints */

EXPORT(int32_t) CSCTGetAudioEndpointsEx5(int32_t dataflow, uint32_t typeMask, CTAUDADAPTER *adapter, uint32_t manufacturerMask,
    uint32_t miscMask, uint32_t stateMask, void *outputEffects, void *inputEffects, void *productIDs, CTAUDENDPOINTCOLLECTION *collection)
{
    if (!collection) return InvalidParameter;
    int adapterMatches = (manufacturerMask & ManufacturerCreative) &&
        (!adapter || !adapter->lpwszFriendlyName || !*adapter->lpwszFriendlyName || StrEqual(adapter->lpwszFriendlyName, AdapterName));
    collection->dwSizePerArrayElement = sizeof(CTAUDENDPOINT);
    collection->dwCount = 0;
    collection->pArray = STRALLOC(ENDPOINTCOUNT * sizeof(CTAUDENDPOINT));
    for (int i = 0; adapterMatches && i < ENDPOINTCOUNT; i++)
        if ((dataflow == AllFlows || dataflow == Endpoints[i].dataflow) && (typeMask & Endpoints[i].type) && (stateMask & Endpoints[i].state))
            FillEndpoint(i, &collection->pArray[collection->dwCount++]);
    return Success;
}

EXPORT(int32_t) CSCTReleaseAudioEndpointCollection(CTAUDENDPOINTCOLLECTION *collection)
{
    if (!collection) return InvalidParameter;
    for (uint32_t i = 0; i < collection->dwCount; i++) {
        CTAUDENDPOINT *p = &collection->pArray[i];
        STRFREE(p->lpwszID); STRFREE(p->lpwszFriendlyName); STRFREE(p->lpwszDesc);
        STRFREE(p->lpwszAudioAdapterFriendlyName); STRFREE(p->lpwszHardwareID);
    }
    STRFREE(collection->pArray);
    collection->pArray = NULL;
    collection->dwCount = 0;
    return Success;
}

EXPORT(int32_t) CSCTGetAudioEndpointInfoEx(const WCHAR16 *id, uint32_t flags, CTAUDENDPOINT *endpoint)
{
    int index = FindEndpoint(id);
    if (!endpoint) return InvalidParameter;
    if (index < 0) return NotFound;
    FillEndpoint(index, endpoint);
    return Success;
}

/* The strings of a single endpoint went to the caller's marshaller with the struct: nothing is left here to free */
EXPORT(int32_t) CSCTReleaseAudioEndpoint(CTAUDENDPOINT *endpoint)
{
    return endpoint ? Success : InvalidParameter;
}

/* One default endpoint a direction serves every role */
EXPORT(int32_t) CSCTGetDefaultAudioEndpoint(int32_t dataflow, int32_t role, CTAUDENDPOINT *endpoint)
{
    if (!endpoint || (dataflow != Render && dataflow != Capture)) return InvalidParameter;
    FillEndpoint(DefaultEndpoint[dataflow], endpoint);
    return Success;
}

EXPORT(int32_t) CSCTGetLastSelectedAudioEndpointEx2(int32_t dataflow, const WCHAR16 *appID, uint32_t stateMask, uint32_t miscMask, CTAUDENDPOINT *endpoint)
{
    APPSELECTION *selection = FindSelection(appID, 0);
    if (!endpoint || (dataflow != Render && dataflow != Capture)) return InvalidParameter;
    if (!selection || selection->endpoint[dataflow] < 0 || !(Endpoints[selection->endpoint[dataflow]].state & stateMask)) return NotFound;
    FillEndpoint(selection->endpoint[dataflow], endpoint);
    return Success;
}

EXPORT(int32_t) CSCTSetAudioEndpoint(const WCHAR16 *id, int32_t dataflow, const WCHAR16 *appID)
{
    int index = FindEndpoint(id);
    if (index < 0 || Endpoints[index].dataflow != dataflow || !appID) return index < 0 ? NotFound : InvalidParameter;
    FindSelection(appID, 1)->endpoint[dataflow] = index;
    return Success;
}

/* No window here: the user takes the adapter's endpoints that Windows uses by default */
EXPORT(int32_t) CSCTShowAudioEndpointSelection(const WCHAR16 *appID, const WCHAR16 *title, const WCHAR16 *message)
{
    if (!appID) return InvalidParameter;
    if (!(Endpoints[DefaultEndpoint[Render]].state & Active)) return NotFound;
    APPSELECTION *selection = FindSelection(appID, 1);
    selection->endpoint[Render] = DefaultEndpoint[Render];
    selection->endpoint[Capture] = DefaultEndpoint[Capture];
    return Success;
}

EXPORT(int32_t) CSCTEnableAudioEndpoint(const WCHAR16 *id, int32_t enable)
{
    int index = FindEndpoint(id);
    if (index < 0) return NotFound;
    uint32_t state = enable ? Active : Disabled;
    if (Endpoints[index].state == state) return Success;
    Endpoints[index].state = state;
    NotifyStateChanged(index);
    return Success;
}

EXPORT(int32_t) CSCTGetChannelCount(const WCHAR16 *id, int32_t *channels)
{
    int index = FindEndpoint(id);
    if (index < 0 || !channels) return index < 0 ? NotFound : InvalidParameter;
    *channels = Endpoints[index].channels;
    return Success;
}

EXPORT(int32_t) CSCTRegisterNotifyCallback(NOTIFYPROC proc, int32_t user, void **handle)
{
    return proc ? Register(KindNotify, -1, -1, 0, (void *)proc, user, handle) : InvalidParameter;
}

EXPORT(int32_t) CSCTUnregisterNotifyCallback(void *handle)
{
    return Unregister(KindNotify, handle);
}


/* Volume and mute */

/* Volumes are kept as scalars (0 to 1), which is what every caller asks for */
EXPORT(int32_t) CSCTGetMasterVolume(const WCHAR16 *id, int32_t scalar, float *volume)
{
    int index = FindEndpoint(id);
    if (index < 0 || !volume) return index < 0 ? NotFound : InvalidParameter;
    *volume = Endpoints[index].volume;
    return Success;
}

EXPORT(int32_t) CSCTSetMasterVolume(const WCHAR16 *id, int32_t scalar, float volume, const CTGUID *context)
{
    int index = FindEndpoint(id);
    if (index < 0) return NotFound;
    if (volume < 0 || volume > 1 || !context) return InvalidParameter;
    if (Endpoints[index].volume == volume) return Success;
    Endpoints[index].volume = volume;
    NotifyVolume(index, context);
    return Success;
}

EXPORT(int32_t) CSCTGetMute(const WCHAR16 *id, int32_t *mute)
{
    int index = FindEndpoint(id);
    if (index < 0 || !mute) return index < 0 ? NotFound : InvalidParameter;
    *mute = Endpoints[index].mute;
    return Success;
}

EXPORT(int32_t) CSCTSetMute(const WCHAR16 *id, int32_t mute, const CTGUID *context)
{
    int index = FindEndpoint(id);
    if (index < 0 || !context) return index < 0 ? NotFound : InvalidParameter;
    if (Endpoints[index].mute == (mute != 0)) return Success;
    Endpoints[index].mute = mute != 0;
    NotifyVolume(index, context);
    return Success;
}

EXPORT(int32_t) CSCTRegisterVolumeCallback(const WCHAR16 *id, DATAPROC proc, int32_t user, void **handle)
{
    int index = FindEndpoint(id);
    if (index < 0 || !proc) return index < 0 ? NotFound : InvalidParameter;
    return Register(KindVolume, index, -1, 0, (void *)proc, user, handle);
}

EXPORT(int32_t) CSCTUnregisterVolumeCallback(void *handle)
{
    return Unregister(KindVolume, handle);
}

/* The output volume and mute of an input belong to every input; boost and AGC to microphones only */
EXPORT(int32_t) CSCTRegisterControlChangeCallback(const WCHAR16 *id, int32_t part, DATAPROC proc, int32_t user, void **handle)
{
    int index = FindEndpoint(id);
    int hasPart = IsCapture(index) &&
        (part == PartOutputVolume || part == PartOutputMute || (Endpoints[index].type & (Microphone | MicrophoneArray)));
    if (!hasPart || part < PartOutputVolume || part > PartMicAGC) return NotFound;
    return Register(KindControl, index, -1, part, (void *)proc, user, handle);
}

EXPORT(int32_t) CSCTUnregisterControlChangeCallback(void *handle)
{
    return Unregister(KindControl, handle);
}

/* A handle of the output volume or mute of an input is the endpoint's index + 1 */
static int InputOfHandle(void *handle)
{
    intptr_t index = (intptr_t)handle - 1;
    return (index >= 0 && index < ENDPOINTCOUNT && IsCapture((int)index)) ? (int)index : -1;
}

static int32_t OpenInputOutput(const WCHAR16 *id, void **handle)
{
    int index = FindEndpoint(id);
    if (!IsCapture(index) || !handle) return index < 0 ? NotFound : InvalidParameter;
    *handle = (void *)(intptr_t)(index + 1);
    return Success;
}

EXPORT(int32_t) CSCTOpenMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(const WCHAR16 *id, void **handle)
{
    return OpenInputOutput(id, handle);
}

EXPORT(int32_t) CSCTCloseMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(void *handle)
{
    return InputOfHandle(handle) < 0 ? InvalidParameter : Success;
}

EXPORT(int32_t) CSCTGetMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(void *handle, int32_t scalar, float *volume)
{
    int index = InputOfHandle(handle);
    if (index < 0 || !volume) return InvalidParameter;
    *volume = Endpoints[index].inputOutputVolume;
    return Success;
}

EXPORT(int32_t) CSCTSetMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(void *handle, int32_t scalar, float volume, const CTGUID *context)
{
    int index = InputOfHandle(handle);
    if (index < 0 || volume < 0 || volume > 1 || !context) return InvalidParameter;
    if (Endpoints[index].inputOutputVolume == volume) return Success;
    Endpoints[index].inputOutputVolume = volume;
    NotifyControl(index, PartOutputVolume, context);
    return Success;
}

EXPORT(int32_t) CSCTOpenMuteForTheOutputVolumeOfAudioInputEndpoint(const WCHAR16 *id, void **handle)
{
    return OpenInputOutput(id, handle);
}

EXPORT(int32_t) CSCTCloseMuteForTheOutputVolumeOfAudioInputEndpoint(void *handle)
{
    return InputOfHandle(handle) < 0 ? InvalidParameter : Success;
}

EXPORT(int32_t) CSCTGetMuteForTheOutputVolumeOfAudioInputEndpoint(void *handle, int32_t *mute)
{
    int index = InputOfHandle(handle);
    if (index < 0 || !mute) return InvalidParameter;
    *mute = Endpoints[index].inputOutputMute;
    return Success;
}

EXPORT(int32_t) CSCTSetMuteForTheOutputVolumeOfAudioInputEndpoint(void *handle, int32_t mute, const CTGUID *context)
{
    int index = InputOfHandle(handle);
    if (index < 0 || !context) return InvalidParameter;
    if (Endpoints[index].inputOutputMute == (mute != 0)) return Success;
    Endpoints[index].inputOutputMute = mute != 0;
    NotifyControl(index, PartOutputMute, context);
    return Success;
}


/* Encoders and input monitoring */

EXPORT(int32_t) CSCTGetAvailableAudioEncodersByEndpoint(const WCHAR16 *id, CTAUDENCODERCOLLECTION *encoders)
{
    int index = FindEndpoint(id);
    if (index < 0 || !encoders) return index < 0 ? NotFound : InvalidParameter;
    memset(encoders, 0, sizeof(*encoders));
    encoders->dwCount = GetEncoders(index);
    for (uint32_t i = 0; i < encoders->dwCount; i++) encoders->guids[i] = *Encodings[i];
    return Success;
}

EXPORT(int32_t) CSCTGetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(const WCHAR16 *id, uint32_t *samplesPerSec,
    uint16_t *bitsPerSample, uint16_t *channels, uint32_t *channelMask)
{
    int index = FindEndpoint(id);
    if (!IsCapture(index)) return index < 0 ? NotFound : InvalidParameter;
    *samplesPerSec = Endpoints[index].samplesPerSec;
    *bitsPerSample = Endpoints[index].bitsPerSample;
    *channels = Endpoints[index].formatChannels;
    *channelMask = Endpoints[index].channelMask;
    return Success;
}

/* The audio engine takes 16 or 24 bits on up to 8 channels */
EXPORT(int32_t) CSCTSetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(const WCHAR16 *id, uint32_t samplesPerSec,
    uint16_t bitsPerSample, uint16_t channels, uint32_t channelMask)
{
    int index = FindEndpoint(id);
    if (!IsCapture(index)) return index < 0 ? NotFound : InvalidParameter;
    if ((bitsPerSample != 16 && bitsPerSample != 24) || channels < 1 || channels > 8) return FormatNotSupported;
    Endpoints[index].samplesPerSec = samplesPerSec;
    Endpoints[index].bitsPerSample = bitsPerSample;
    Endpoints[index].formatChannels = channels;
    Endpoints[index].channelMask = channelMask;
    return Success;
}

EXPORT(int32_t) CSCTStartGlobalMonitorAudioInputEndpoint(const WCHAR16 *inputID, const WCHAR16 *outputID, const CTGUID *encoding)
{
    int input = FindEndpoint(inputID), output = FindEndpoint(outputID);
    if (!IsCapture(input) || output < 0 || IsCapture(output) || !encoding) return (input < 0 || output < 0) ? NotFound : InvalidParameter;
    if (!(Endpoints[input].state & Active)) return OperationFailed;
    int offered = 0;
    for (uint32_t i = 0; i < Endpoints[output].encoders; i++) offered |= !memcmp(Encodings[i], encoding, sizeof(CTGUID));
    if (!offered) return FormatNotSupported;
    if (Endpoints[input].monitorTo >= 0 && Endpoints[input].monitorTo != output) return DeviceInUse;
    Endpoints[input].monitorTo = output;
    Endpoints[input].monitorEncoding = *encoding;
    NotifyMonitoring(input, output);
    return Success;
}

EXPORT(int32_t) CSCTStopGlobalMonitorAudioInputEndpoint(const WCHAR16 *inputID, const WCHAR16 *outputID)
{
    int input = FindEndpoint(inputID), output = FindEndpoint(outputID);
    if (!IsCapture(input) || output < 0) return NotFound;
    if (Endpoints[input].monitorTo != output) return Success;
    Endpoints[input].monitorTo = -1;
    NotifyMonitoring(input, output);
    return Success;
}

EXPORT(int32_t) CSCTGetGlobalMonitorAudioInputEndpointStatus(const WCHAR16 *inputID, const WCHAR16 *outputID, int32_t *monitoring, CTGUID *encoding)
{
    int input = FindEndpoint(inputID), output = FindEndpoint(outputID);
    if (!IsCapture(input) || output < 0 || !monitoring || !encoding) return (input < 0 || output < 0) ? NotFound : InvalidParameter;
    *monitoring = Endpoints[input].monitorTo == output;
    if (*monitoring) *encoding = Endpoints[input].monitorEncoding;
    return Success;
}

/* A null endpoint ID follows the monitoring of every input or output */
EXPORT(int32_t) CSCTRegisterAudioEndpointMonitoringChangeCallback(const WCHAR16 *inputID, const WCHAR16 *outputID, DATAPROC proc, int32_t user, void **handle)
{
    int input = inputID ? FindEndpoint(inputID) : -1, output = outputID ? FindEndpoint(outputID) : -1;
    if ((inputID && input < 0) || (outputID && output < 0)) return NotFound;
    return proc ? Register(KindMonitor, input, output, 0, (void *)proc, user, handle) : InvalidParameter;
}

EXPORT(int32_t) CSCTUnregisterAudioEndpointMonitoringChangeCallback(void *handle)
{
    return Unregister(KindMonitor, handle);
}

