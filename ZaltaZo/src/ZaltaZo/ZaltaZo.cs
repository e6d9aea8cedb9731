/*
 * Runs a player's playback state machine and relays each state change to a window. Session
 * callbacks call SetPlayerState, which stores the new state in m_state, signals m_hStateEvent and
 * posts WM_PLAYER_STATE to m_hwndEvent. The window procedure turns that message into a LordaVio
 * callback event and starts or stops a 100 ms progress timer. PlayerPlay starts playback and then
 * blocks for up to five seconds on the state event. Every message then goes to CWnd_WindowProc,
 * which sends WM_SIZE to the video resize and everything else to DefWindowProcW.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal static unsafe partial class Module1
{
    /// <summary>
    /// These state numbers travel as the wParam of WM_PLAYER_STATE and are matched again in
    /// PlayerWndWindowProc.
    /// </summary>
    private const int PlayerStateReady = 2;
    private const int PlayerStateStarted = 3;
    private const int PlayerStatePaused = 5;
    private const int PlayerStateStartPending = 6;
    private const int PlayerStateStopped = 8;
    private const int PlayerStateCompleted = 9;

    /// <summary>
    /// Private messages in the WM_APP range (0x8000 and up), so they cannot clash with system
    /// messages.
    /// </summary>
    private const uint WM_PLAYER_STATE = 0x8001;
    private const uint WM_PLAYER_SIGNAL = 0x8002;

    private const int S_OK = 0;
    private const int E_NOTIMPL = unchecked((int)0x80004001);
    private const int E_FAIL = unchecked((int)0x80004005);
    private const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
    /// <summary>
    /// ORed with the low 16 bits of a Win32 error code to make a failing HRESULT; for example,
    /// error 5 gives 0x80070005.
    /// </summary>
    private const int FACILITY_WIN32_HRESULT = unchecked((int)0x80070000);

    private const uint MF_VERSION = 0x10070;
    private const uint MFSTARTUP_FULL = 0;

    /// <summary>
    /// The longest time PlayerPlay waits for the session to confirm that playback started.
    /// </summary>
    private const uint StartTimeoutMs = 5000;
    private const uint ProgressTimerId = 1;
    private const uint ProgressTimerIntervalMs = 100;

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* CreateEventW(_SECURITY_ATTRIBUTES* lpEventAttributes, int bManualReset, int bInitialState, char* lpName);

    [DllImport("kernel32.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int SetEvent(void* hEvent);

    [DllImport("kernel32.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint WaitForSingleObject(void* hHandle, uint dwMilliseconds);

    [DllImport("user32.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int PostMessageW(HWND__* hWnd, uint msg, uint wParam, int lParam);

    [DllImport("user32.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int KillTimer(HWND__* hWnd, uint uIDEvent);

    [DllImport("user32.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int EnableWindow(HWND__* hWnd, int bEnable);

    [DllImport("mfplat.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int MFStartup(uint version, uint flags);

    private static int CWinApp_InitInstance(CWinApp* app)
    {
        return 1;
    }

    /// <summary>
    /// Passes the message saved in s_lastSentMsg to DefWindowProcW rather than its own arguments,
    /// so it only gives a correct result while that message is being dispatched.
    /// </summary>
    private static int CWnd_Default(CWnd* wnd)
    {
        return (int)DefWindowProcW(wnd->m_hWnd, s_lastSentMsg.message, s_lastSentMsg.wParam, s_lastSentMsg.lParam);
    }

    // The message map (CPlayerWnd: ON_WM_SIZE), else the default procedure
    private static int CWnd_WindowProc(CWnd* wnd, uint message, uint wParam, int lParam)
    {
        if (message != WM_SIZE)
        {
            return CWnd_Default(wnd);
        }
        // Splits lParam into width (low word) and height (high word); for example, 0x01E00280
        // gives cx 640 and cy 480.
        PlayerWndOnSize((CPlayerWnd*)wnd, wParam, lParam & 0xFFFF, (lParam >> 16) & 0xFFFF);
        return 0;
    }

    internal static int AppInitInstance(CZaltaZoApp* app)
    {
        // The base result is ignored and initialization always reports success.
        CWinApp_InitInstance((CWinApp*)app);
        return 1;
    }

    internal static int PlayerGetParameters(CMFPlayer* player, uint* flags, uint* queue)
    {
        return E_NOTIMPL;
    }

    internal static int PlayerInitialize(CMFPlayer* player)
    {
        // Creates an unnamed, auto-reset event that starts unsignaled, so each SetEvent releases
        // one wait and then resets.
        player->m_hStateEvent = CreateEventW(null, 0, 0, null);
        if (player->m_hStateEvent == null)
        {
            int error = Marshal.GetLastWin32Error();
            // For example, error 8 becomes 0x80070008, which is negative and is returned at once.
            int hr = error <= 0 ? error : (error & 0xFFFF) | FACILITY_WIN32_HRESULT;
            if (hr < 0)
            {
                return hr;
            }
        }
        // The Media Foundation startup result becomes the result of initialization.
        return MFStartup(MF_VERSION, MFSTARTUP_FULL);
    }

    internal static uint PlayerAddRef(CMFPlayer* player)
    {
        // The increment is atomic, so references can be added from any thread; the new count is
        // returned.
        return (uint)Interlocked.Increment(ref player->m_refCount);
    }

    internal static int PlayerPlay(CMFPlayer* player)
    {
        int state = player->m_state;
        // Play is allowed only from Ready, Paused, Stopped or Completed; from Started or
        // StartPending it returns E_FAIL.
        if (state != PlayerStateReady && state != PlayerStatePaused && state != PlayerStateStopped && state != PlayerStateCompleted)
        {
            return E_FAIL;
        }
        if (player->m_pSession == null || player->m_pSource == null)
        {
            return E_UNEXPECTED;
        }
        int hr = StartPlayback(player);
        if (hr >= 0)
        {
            // The swap happens only if the state still equals the value read earlier, so a Started
            // already stored by a session callback is not overwritten.
            Interlocked.CompareExchange(ref player->m_state, PlayerStateStartPending, state);   // unless the session already reported started
            // The wait result is ignored, so the StartPlayback HRESULT is returned whether the
            // start was confirmed or the 5000 ms ran out.
            WaitForSingleObject(player->m_hStateEvent, StartTimeoutMs);
        }
        return hr;
    }

    internal static int PlayerOnSessionStarted(CMFPlayer* player, IMFMediaEvent* mediaEvent)
    {
        return SetPlayerState(player, PlayerStateStarted);
    }

    internal static int PlayerOnSessionPaused(CMFPlayer* player, IMFMediaEvent* mediaEvent)
    {
        return SetPlayerState(player, PlayerStatePaused);
    }

    internal static int PlayerOnSessionStopped(CMFPlayer* player, IMFMediaEvent* mediaEvent)
    {
        return SetPlayerState(player, PlayerStateStopped);
    }

    private static int SetPlayerState(CMFPlayer* player, int state)
    {
        // The state is stored before signaling, so a waiter in PlayerPlay sees it. Posting makes
        // the window handle the change later on its own thread.
        player->m_state = state;
        SetEvent(player->m_hStateEvent);
        PostMessageW(player->m_hwndEvent, WM_PLAYER_STATE, (uint)player->m_state, 0);
        return S_OK;
    }

    internal static void PlayerWndOnSize(CPlayerWnd* wnd, uint nType, int cx, int cy)
    {
        CWnd_Default((CWnd*)wnd);
        CMFPlayer* player = wnd->m_player;
        if (player != null)
        {
            // The sizes come from 16-bit words, so the ushort casts lose nothing.
            ResizeVideo(player, (ushort)cx, (ushort)cy);
        }
    }

    internal static int PlayerWndWindowProc(CPlayerWnd* wnd, uint message, uint wParam, int lParam)
    {
        if (message == WM_PLAYER_STATE)
        {
            switch ((int)wParam)
            {
                case PlayerStateReady:
                    // Ready only releases whoever waits on m_hReadyEvent and raises no callback.
                    SetEvent(wnd->m_hReadyEvent);
                    break;
                case PlayerStateStarted:
                    RaisePlayerEvent(wnd, LordaVioEventType.PlaybackStarted);
                    // This guard stops a repeated Started from creating a second timer.
                    if (wnd->m_timerId == 0)
                    {
                        // With a null callback, SetTimer posts WM_TIMER to this window every 100
                        // ms. The nonzero id it returns is stored.
                        wnd->m_timerId = SetTimer(wnd->m_hWnd, ProgressTimerId, ProgressTimerIntervalMs, null);
                    }
                    break;
                case PlayerStatePaused:
                    RaisePlayerEvent(wnd, LordaVioEventType.PlaybackPaused);
                    StopProgressTimer(wnd);
                    break;
                case PlayerStateStopped:
                    RaisePlayerEvent(wnd, LordaVioEventType.PlaybackStopped);
                    StopProgressTimer(wnd);
                    break;
                case PlayerStateCompleted:
                    RaisePlayerEvent(wnd, LordaVioEventType.PlaybackCompleted);
                    StopProgressTimer(wnd);
                    break;
            }
        }
        else if (message == WM_PLAYER_SIGNAL)
        {
            // This message only releases the ready waiter.
            SetEvent(wnd->m_hReadyEvent);
        }
        // Private messages also fall through here, which routes WM_SIZE to its handler and sends
        // everything else to the default procedure.
        return CWnd_WindowProc((CWnd*)wnd, message, wParam, lParam);
    }

    private static void RaisePlayerEvent(CPlayerWnd* wnd, LordaVioEventType eventType)
    {
        // m_eventCallback holds a GCHandle as an IntPtr, and its target is the delegate; the
        // second argument is always 0.
        LordaVioEventDelegate callback = (LordaVioEventDelegate)GCHandle.FromIntPtr(wnd->m_eventCallback).Target;
        if (callback != null)
        {
            callback(eventType, 0);
        }
    }

    private static void StopProgressTimer(CPlayerWnd* wnd)
    {
        // Zero means no timer is running. Resetting it lets the next Started case create a new
        // timer.
        if (wnd->m_timerId != 0)
        {
            KillTimer(wnd->m_hWnd, wnd->m_timerId);
            wnd->m_timerId = 0;
        }
    }

    internal static void EnableWnd(CWnd* wnd)
    {
        EnableWindow(wnd->m_hWnd, 1);
    }

    internal static void DisableWnd(CWnd* wnd)
    {
        EnableWindow(wnd->m_hWnd, 0);
    }
}
