/*
 * Owns one player. Init allocates the CMFPlayer and CPlayerWnd structures in unmanaged memory,
 * links them, creates the player window and initializes the player. After that, OpenURL, Play,
 * Pause, Stop and SetVideoPosition forward to Module1. Session events reach Module1 through a COM
 * wrapper of PlayerCallback, and the delegate given to RegisterCallback is kept in a GCHandle that
 * the window structure points to. ShutDown releases everything and can be called more than once,
 * and the forwarding calls do nothing or return false unless Init has succeeded.
 */
using System;
using System.Runtime.InteropServices;

// The player as the panel uses it: plays a media file through Module1 in a child window of the given window
public unsafe class LordaVio
{
    private CMFPlayer* m_player;
    private CPlayerWnd* m_wnd;
    private PlayerCallback m_sessionCallback;
    private string m_endpointID;

    public bool Init(IntPtr hWnd, int x, int y, int cx, int cy)
    {
        // Unmanaged memory, zeroed next, so native code can hold these pointers; ShutDown frees
        // both.
        m_player = (CMFPlayer*)Marshal.AllocHGlobal(sizeof(CMFPlayer));
        m_wnd = (CPlayerWnd*)Marshal.AllocHGlobal(sizeof(CPlayerWnd));
        *m_player = default;
        *m_wnd = default;
        m_wnd->m_player = m_player;
        // A handle with no target yet; RegisterCallback sets the target later.
        m_wnd->m_eventCallback = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        m_sessionCallback = new PlayerCallback { m_player = m_player };
        // The COM pointer that Module1 passes to BeginGetEvent; ShutDown releases it.
        m_player->m_pCallback = (void*)Marshal.GetComInterfaceForObject(m_sessionCallback, typeof(IMFAsyncCallback));
        m_player->m_hwndEvent = m_player->m_hwndVideo = Module1.PlayerWndCreate(m_wnd, (HWND__*)hWnd, x, y, cx, cy);
        if (m_player->m_hwndEvent != null && Module1.PlayerInitialize(m_player) >= 0)
        {
            return true;
        }
        // Cleans up the partial setup and nulls both pointers, so the object acts as if Init never
        // ran.
        ShutDown();
        return false;
    }

    public void RegisterCallback(LordaVioEventDelegate callback)
    {
        if (m_wnd != null)
        {
            GCHandle handle = GCHandle.FromIntPtr(m_wnd->m_eventCallback);
            handle.Target = callback;
        }
    }

    // Used by the next OpenURL
    public void SetEndpointID(string endpointID)
    {
        m_endpointID = endpointID;
    }

    public bool OpenURL(string url)
    {
        if (m_player == null)
        {
            return false;
        }
        // A null m_endpointID pins as a null pointer, which CreatePlaybackTopology treats by
        // leaving the audio renderer's endpoint unset.
        fixed (char* pUrl = url, pEndpointID = m_endpointID)
        {
            return Module1.PlayerOpenURL(m_player, pUrl, pEndpointID) >= 0;
        }
    }

    public void Play()
    {
        if (m_player != null)
        {
            Module1.PlayerPlay(m_player);
        }
    }

    public void Pause()
    {
        if (m_player != null)
        {
            Module1.PlayerPause(m_player);
        }
    }

    public void Stop()
    {
        if (m_player != null)
        {
            Module1.PlayerStop(m_player);
        }
    }

    // Moves the player's window; its WM_SIZE resizes the video
    public void SetVideoPosition(int x, int y, int cx, int cy)
    {
        if (m_wnd != null)
        {
            Module1.MoveWindow(m_wnd->m_hWnd, x, y, cx, cy, 1);
        }
    }

    public void ShutDown()
    {
        if (m_player == null)
        {
            return;
        }
        Module1.PlayerShutdown(m_player);
        // Clearing m_player under the same lock that PlayerCallback.Invoke takes lets an event in
        // progress finish first and makes later events be ignored.
        lock (m_sessionCallback)
        {
            m_sessionCallback.m_player = null;
        }
        Marshal.Release((IntPtr)m_player->m_pCallback);
        Module1.PlayerWndDestroy(m_wnd);
        // The window structure stays allocated until FreeHGlobal below, so its handle field can
        // still be read after PlayerWndDestroy.
        GCHandle.FromIntPtr(m_wnd->m_eventCallback).Free();
        Marshal.FreeHGlobal((IntPtr)m_wnd);
        Marshal.FreeHGlobal((IntPtr)m_player);
        m_player = null;
        m_wnd = null;
    }
}
