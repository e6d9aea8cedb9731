/*
 * Plays a media file with Media Foundation through raw COM calls. PlayerOpenURL closes any earlier
 * session, then builds a new media session and a topology that routes each selected stream to an
 * audio renderer, optionally on a given endpoint, or to a video renderer in the player's window.
 * It then waits for the session to report its topology ready. Session events arrive on a Media
 * Foundation thread through PlayerCallback, whose Invoke passes them to PlayerInvoke; PlayerInvoke
 * updates the player's state and asks for the next event until the session closes. That thread and
 * the caller's thread share the CMFPlayer and coordinate through m_state and m_hStateEvent, which
 * WaitForPlayerState waits on.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

// The session's event callback (IMFAsyncCallback of CMFPlayer): hands each event to Module1
[ComImport, Guid("a27003cf-2354-4f2a-8d6a-ab7cff15437e"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal unsafe interface IMFAsyncCallback
{
    /// <summary>
    /// Methods are laid out in declaration order after IUnknown, so this order must match the
    /// native interface; PreserveSig returns the HRESULT as an int instead of throwing.
    /// </summary>
    [PreserveSig]
    int GetParameters(uint* pdwFlags, uint* pdwQueue);

    [PreserveSig]
    int Invoke(void* pAsyncResult);
}

internal sealed unsafe class PlayerCallback : IMFAsyncCallback
{
    /// <summary>
    /// Set by LordaVio.Init and cleared under the lock by LordaVio.ShutDown.
    /// </summary>
    public CMFPlayer* m_player;

    public int GetParameters(uint* pdwFlags, uint* pdwQueue)
    {
        return Module1.PlayerGetParameters(m_player, pdwFlags, pdwQueue);
    }

    public int Invoke(void* pAsyncResult)
    {
        // Locks the same object that LordaVio.ShutDown locks, so the player pointer can't be
        // cleared in the middle of an event; once it is cleared, events return 0 without touching
        // it.
        lock (this)
        {
            return m_player == null ? 0 : Module1.PlayerInvoke(m_player, pAsyncResult);
        }
    }
}

// The Media Foundation player: the functions it calls, and the COM methods it calls by their vtable slot
// (IUnknown 0-2, IMFMediaEventGenerator 3-6, IMFAttributes 3-32; slots it does not call are left out)
internal static unsafe partial class Module1
{
    private const int PlayerStateClosed = 0;
    /// <summary>
    /// Set before a close, so WaitForPlayerState keeps waiting until PlayerInvoke sets Closed.
    /// </summary>
    private const int PlayerStateClosing = 1;

    /// <summary>
    /// Vtable indices counted from the first IUnknown method of each interface. ComCall indexes the
    /// object's vtable with them, so a wrong index calls a different method.
    /// </summary>
    private const int IUnknown_QueryInterface = 0;
    private const int IUnknown_Release = 2;
    private const int IMFAttributes_GetUINT32 = 7;
    private const int IMFAttributes_SetString = 25;
    private const int IMFAttributes_SetUnknown = 27;
    private const int IMFMediaSession_BeginGetEvent = 4;
    private const int IMFMediaSession_EndGetEvent = 5;
    private const int IMFMediaSession_SetTopology = 7;
    private const int IMFMediaSession_Start = 9;
    private const int IMFMediaSession_Pause = 10;
    private const int IMFMediaSession_Stop = 11;
    private const int IMFMediaSession_Close = 12;
    private const int IMFMediaSession_Shutdown = 13;
    private const int IMFSourceResolver_CreateObjectFromURL = 3;
    private const int IMFMediaSource_CreatePresentationDescriptor = 8;
    private const int IMFMediaSource_Shutdown = 12;
    private const int IMFPresentationDescriptor_GetStreamDescriptorCount = 33;
    private const int IMFPresentationDescriptor_GetStreamDescriptorByIndex = 34;
    private const int IMFStreamDescriptor_GetMediaTypeHandler = 34;
    private const int IMFMediaTypeHandler_GetMajorType = 8;
    private const int IMFTopology_AddNode = 34;
    private const int IMFTopologyNode_SetObject = 33;
    private const int IMFTopologyNode_ConnectOutput = 40;
    private const int IMFMediaEvent_GetType = 33;
    private const int IMFVideoDisplayControl_SetVideoPosition = 5;

    /// <summary>
    /// Event and topology-status type values, compared against what the session reports.
    /// </summary>
    private const uint MESessionStarted = 103;
    private const uint MESessionPaused = 104;
    private const uint MESessionStopped = 105;
    private const uint MESessionClosed = 106;
    private const uint MESessionTopologyStatus = 111;
    private const uint MEEndOfPresentation = 211;
    private const uint MF_TOPOSTATUS_READY = 100;
    private const uint MF_TOPOLOGY_OUTPUT_NODE = 0;
    private const uint MF_TOPOLOGY_SOURCESTREAM_NODE = 1;
    private const uint MF_RESOLUTION_MEDIASOURCE = 1;
    private const uint WAIT_OBJECT_0 = 0;

    /// <summary>
    /// These keys and IDs are passed by address, so the methods copy each one into a local first.
    /// </summary>
    private static readonly Guid MFMediaType_Audio = new Guid("73647561-0000-0010-8000-00aa00389b71");
    private static readonly Guid MF_TOPONODE_SOURCE = new Guid("835c58ec-e075-4bc7-bcba-4de000df9ae6");
    private static readonly Guid MF_TOPONODE_PRESENTATION_DESCRIPTOR = new Guid("835c58ed-e075-4bc7-bcba-4de000df9ae6");
    private static readonly Guid MF_TOPONODE_STREAM_DESCRIPTOR = new Guid("835c58ee-e075-4bc7-bcba-4de000df9ae6");
    private static readonly Guid MF_AUDIO_RENDERER_ATTRIBUTE_ENDPOINT_ID = new Guid("b10aaec3-ef71-4cc3-b873-05a9a08b9f8e");
    private static readonly Guid MF_EVENT_TOPOLOGY_STATUS = new Guid("30c5018d-9a53-454b-ad9e-6d5f8fa7c43b");
    private static readonly Guid MR_VIDEO_RENDER_SERVICE = new Guid("1092a86c-ab1a-459a-a336-831fbc4d11ff");
    private static readonly Guid IID_IMFVideoDisplayControl = new Guid("a490b1e4-ab84-4d31-a1b2-181e03b1077a");
    private static readonly Guid IID_IMFMediaSource = new Guid("279a808d-aec7-40c8-9c6b-a6b492c78a66");

    /// <summary>
    /// Each import returns an HRESULT that callers test with hr &gt;= 0, except CloseHandle, which
    /// returns a BOOL.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int CloseHandle(void* hObject);

    [DllImport("mfplat.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int MFShutdown();

    [DllImport("mfplat.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int MFCreateSourceResolver(void** ppISourceResolver);

    [DllImport("mf.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int MFCreateMediaSession(void* pConfiguration, void** ppMediaSession);

    [DllImport("mf.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int MFCreateTopology(void** ppTopo);

    [DllImport("mf.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int MFCreateTopologyNode(uint nodeType, void** ppNode);

    [DllImport("mf.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int MFCreateAudioRendererActivate(void** ppActivate);

    [DllImport("mf.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int MFCreateVideoRendererActivate(HWND__* hwndVideo, void** ppActivate);

    [DllImport("mf.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int MFGetService(void* punkObject, Guid* guidService, Guid* riid, void** ppvObject);

    // A COM method by its vtable slot; a DWORD argument passes in a pointer-sized slot
    private static int ComCall(void* p, int slot)
    {
        // Reads the vtable pointer at the start of the object, takes the function at the given
        // slot and calls it with the object as the first argument.
        return ((delegate* unmanaged[Stdcall]<void*, int>)(*(void***)p)[slot])(p);
    }

    private static int ComCall(void* p, int slot, void* a)
    {
        return ((delegate* unmanaged[Stdcall]<void*, void*, int>)(*(void***)p)[slot])(p, a);
    }

    private static int ComCall(void* p, int slot, void* a, void* b)
    {
        return ((delegate* unmanaged[Stdcall]<void*, void*, void*, int>)(*(void***)p)[slot])(p, a, b);
    }

    private static int ComCall(void* p, int slot, void* a, void* b, void* c)
    {
        return ((delegate* unmanaged[Stdcall]<void*, void*, void*, void*, int>)(*(void***)p)[slot])(p, a, b, c);
    }

    private static int ComCall(void* p, int slot, void* a, void* b, void* c, void* d, void* e)
    {
        return ((delegate* unmanaged[Stdcall]<void*, void*, void*, void*, void*, void*, int>)(*(void***)p)[slot])(p, a, b, c, d, e);
    }

    private static void Release(void* p)
    {
        // Null-safe, so cleanup can release every local whether or not it was ever created.
        if (p != null)
        {
            ComCall(p, IUnknown_Release);
        }
    }

    // Opens the file as a new session and waits until its topology is ready
    internal static int PlayerOpenURL(CMFPlayer* player, char* url, char* endpointId)
    {
        void* resolver = null;
        void* source = null;
        void* presentation = null;
        void* topology = null;
        uint objectType;
        Guid iidSource = IID_IMFMediaSource;
        // Any previous session is closed first, so the player holds one session at a time.
        PlayerCloseSession(player);
        int hr = MFCreateMediaSession(null, &player->m_pSession);
        // Events are requested before the topology is set, so the topology status event that marks
        // the player ready reaches PlayerInvoke.
        if (hr >= 0) hr = ComCall(player->m_pSession, IMFMediaSession_BeginGetEvent, player->m_pCallback, null);
        if (hr >= 0) hr = MFCreateSourceResolver(&resolver);
        if (hr >= 0) hr = ComCall(resolver, IMFSourceResolver_CreateObjectFromURL, url, (void*)MF_RESOLUTION_MEDIASOURCE, null, &objectType, &source);
        // The resolved object is queried for IMFMediaSource, and that interface is kept in
        // m_pSource.
        if (hr >= 0) hr = ComCall(source, IUnknown_QueryInterface, &iidSource, &player->m_pSource);
        if (hr >= 0) hr = ComCall(player->m_pSource, IMFMediaSource_CreatePresentationDescriptor, &presentation);
        if (hr >= 0) hr = CreatePlaybackTopology(player, presentation, endpointId, &topology);
        if (hr >= 0) hr = ComCall(player->m_pSession, IMFMediaSession_SetTopology, null, topology);
        // The locals are released on every path. On failure, m_pSession and m_pSource stay in the
        // player until the next PlayerCloseSession.
        Release(resolver);
        Release(source);
        Release(presentation);
        Release(topology);
        if (hr >= 0)
        {
            // Waits for PlayerOnTopologyStatus to set PlayerStateReady; a wait that times out or
            // fails leaves another state, which turns into E_FAIL.
            WaitForPlayerState(player, PlayerStateReady);
            hr = player->m_state == PlayerStateReady ? S_OK : E_FAIL;
        }
        return hr;
    }

    // Source node -> renderer for each selected stream: audio on the given endpoint, video in the player's window
    private static int CreatePlaybackTopology(CMFPlayer* player, void* presentation, char* endpointId, void** topology)
    {
        Guid keySource = MF_TOPONODE_SOURCE;
        Guid keyPresentation = MF_TOPONODE_PRESENTATION_DESCRIPTOR;
        Guid keyStream = MF_TOPONODE_STREAM_DESCRIPTOR;
        Guid keyEndpoint = MF_AUDIO_RENDERER_ATTRIBUTE_ENDPOINT_ID;
        Guid majorType = Guid.Empty;
        uint count = 0;
        int hr = MFCreateTopology(topology);
        if (hr >= 0) hr = ComCall(presentation, IMFPresentationDescriptor_GetStreamDescriptorCount, &count);
        // Stops at the first failing stream and returns its HRESULT.
        for (uint i = 0; hr >= 0 && i < count; i++)
        {
            void* stream = null;
            void* handler = null;
            void* activate = null;
            void* sourceNode = null;
            void* outputNode = null;
            int selected;
            // The index passes in a pointer-sized slot. selected is nonzero for streams that will
            // play, and unselected streams get no nodes.
            hr = ComCall(presentation, IMFPresentationDescriptor_GetStreamDescriptorByIndex, (void*)i, &selected, &stream);
            if (hr >= 0 && selected != 0)
            {
                hr = ComCall(stream, IMFStreamDescriptor_GetMediaTypeHandler, &handler);
                if (hr >= 0) hr = ComCall(handler, IMFMediaTypeHandler_GetMajorType, &majorType);
                // Anything that is not audio gets a video renderer in m_hwndVideo.
                bool audio = majorType == MFMediaType_Audio;
                if (hr >= 0) hr = audio ? MFCreateAudioRendererActivate(&activate) : MFCreateVideoRendererActivate(player->m_hwndVideo, &activate);
                // The endpoint is set only for audio with a non-empty ID; otherwise the renderer's
                // endpoint stays unset.
                if (hr >= 0 && audio && endpointId != null && *endpointId != 0) hr = ComCall(activate, IMFAttributes_SetString, &keyEndpoint, endpointId);
                if (hr >= 0) hr = MFCreateTopologyNode(MF_TOPOLOGY_SOURCESTREAM_NODE, &sourceNode);
                // A source-stream node carries the source, the presentation descriptor and the
                // stream descriptor.
                if (hr >= 0) hr = ComCall(sourceNode, IMFAttributes_SetUnknown, &keySource, player->m_pSource);
                if (hr >= 0) hr = ComCall(sourceNode, IMFAttributes_SetUnknown, &keyPresentation, presentation);
                if (hr >= 0) hr = ComCall(sourceNode, IMFAttributes_SetUnknown, &keyStream, stream);
                if (hr >= 0) hr = ComCall(*topology, IMFTopology_AddNode, sourceNode);
                if (hr >= 0) hr = MFCreateTopologyNode(MF_TOPOLOGY_OUTPUT_NODE, &outputNode);
                if (hr >= 0) hr = ComCall(outputNode, IMFTopologyNode_SetObject, activate);
                if (hr >= 0) hr = ComCall(*topology, IMFTopology_AddNode, outputNode);
                // Connects output 0 of the source node to input 0 of the output node.
                if (hr >= 0) hr = ComCall(sourceNode, IMFTopologyNode_ConnectOutput, null, outputNode, null);
            }
            // Released on each pass, whether the stream was used, skipped or failed.
            Release(stream);
            Release(handler);
            Release(activate);
            Release(sourceNode);
            Release(outputNode);
        }
        return hr;
    }

    private static int StartPlayback(CMFPlayer* player)
    {
        Guid timeFormat = Guid.Empty;
        long* startPosition = stackalloc long[3];   // PROPVARIANT VT_EMPTY: start from the current position
        // Guid.Empty selects the default time format.
        return ComCall(player->m_pSession, IMFMediaSession_Start, &timeFormat, startPosition);
    }

    internal static int PlayerPause(CMFPlayer* player)
    {
        // Returns E_UNEXPECTED when no session is open.
        return player->m_pSession == null ? E_UNEXPECTED : ComCall(player->m_pSession, IMFMediaSession_Pause);
    }

    internal static int PlayerStop(CMFPlayer* player)
    {
        return player->m_pSession == null ? E_UNEXPECTED : ComCall(player->m_pSession, IMFMediaSession_Stop);
    }

    private static int ResizeVideo(CMFPlayer* player, ushort cx, ushort cy)
    {
        // Audio-only playback has no display control, so there is nothing to resize.
        if (player->m_pVideoDisplay == null)
        {
            return S_OK;
        }
        // Destination RECT as left, top, right, bottom filling the window; for example, 640 x 360
        // gives {0, 0, 640, 360}.
        int* rcDest = stackalloc int[4] { 0, 0, cx, cy };
        return ComCall(player->m_pVideoDisplay, IMFVideoDisplayControl_SetVideoPosition, null, rcDest);
    }

    // One session event (on a Media Foundation thread); asks for the next one until the session has closed
    internal static int PlayerInvoke(CMFPlayer* player, void* asyncResult)
    {
        IMFMediaEvent* mediaEvent;
        uint eventType = 0;
        // A failed EndGetEvent returns without asking for another event, so no further events
        // arrive.
        int hr = ComCall(player->m_pSession, IMFMediaSession_EndGetEvent, asyncResult, &mediaEvent);
        if (hr < 0)
        {
            return hr;
        }
        ComCall(mediaEvent, IMFMediaEvent_GetType, &eventType);
        switch (eventType)
        {
            case MESessionTopologyStatus:
                PlayerOnTopologyStatus(player, mediaEvent);
                break;
            case MESessionStarted:
                PlayerOnSessionStarted(player, mediaEvent);
                break;
            case MESessionPaused:
                PlayerOnSessionPaused(player, mediaEvent);
                break;
            case MESessionStopped:
                PlayerOnSessionStopped(player, mediaEvent);
                break;
            case MEEndOfPresentation:
                SetPlayerState(player, PlayerStateCompleted);
                break;
        }
        Release(mediaEvent);
        // MESessionClosed is handled after the release: the state becomes Closed, the state event
        // wakes PlayerCloseSession, and no new event is requested.
        if (eventType == MESessionClosed)
        {
            player->m_state = PlayerStateClosed;
            SetEvent(player->m_hStateEvent);
            return S_OK;
        }
        // Every other event re-arms the callback for the next one.
        return ComCall(player->m_pSession, IMFMediaSession_BeginGetEvent, player->m_pCallback, null);
    }

    private static int PlayerOnTopologyStatus(CMFPlayer* player, IMFMediaEvent* mediaEvent)
    {
        Guid key = MF_EVENT_TOPOLOGY_STATUS;
        Guid service = MR_VIDEO_RENDER_SERVICE;
        Guid iidDisplay = IID_IMFVideoDisplayControl;
        uint status = 0;
        ComCall(mediaEvent, IMFAttributes_GetUINT32, &key, &status);
        // Only the READY status acts; other statuses are ignored.
        if (status != MF_TOPOSTATUS_READY)
        {
            return S_OK;
        }
        MFGetService(player->m_pSession, &service, &iidDisplay, &player->m_pVideoDisplay);   // none when there is no video
        return SetPlayerState(player, PlayerStateReady);
    }

    // Closes the session (waiting for its close) and shuts down the session and the source
    private static void PlayerCloseSession(CMFPlayer* player)
    {
        if (player->m_pSession != null)
        {
            // Set before Close, so the wait below can't end early on an old Closed state;
            // PlayerInvoke sets Closed when MESessionClosed arrives.
            player->m_state = PlayerStateClosing;
            // If Close fails, nothing waits, and the shutdowns below still run.
            if (ComCall(player->m_pSession, IMFMediaSession_Close) >= 0)
            {
                WaitForPlayerState(player, PlayerStateClosed);
            }
        }
        // Release order: the display control first, then the source is shut down and released,
        // then the session.
        Release(player->m_pVideoDisplay);
        player->m_pVideoDisplay = null;
        if (player->m_pSource != null)
        {
            ComCall(player->m_pSource, IMFMediaSource_Shutdown);
            Release(player->m_pSource);
            player->m_pSource = null;
        }
        if (player->m_pSession != null)
        {
            ComCall(player->m_pSession, IMFMediaSession_Shutdown);
            Release(player->m_pSession);
            player->m_pSession = null;
        }
    }

    private static void WaitForPlayerState(CMFPlayer* player, int state)
    {
        // Loops until the state matches, ending early when a wait times out after StartTimeoutMs
        // or fails, so callers check m_state afterwards.
        while (player->m_state != state && WaitForSingleObject(player->m_hStateEvent, StartTimeoutMs) == WAIT_OBJECT_0)
        {
        }
    }

    internal static void PlayerShutdown(CMFPlayer* player)
    {
        PlayerCloseSession(player);
        // Runs after the session and source are shut down, and the state event handle is closed
        // last because the close above waits on it.
        MFShutdown();
        CloseHandle(player->m_hStateEvent);
    }
}
