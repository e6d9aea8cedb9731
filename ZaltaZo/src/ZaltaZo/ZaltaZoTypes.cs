using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Meltazo.Tests")]

// Events of the player, numbered as MalLordaVioEventType in the panel
public enum LordaVioEventType : int
{
    PlaybackStarted = 0,
    PlaybackStopped,
    PlaybackPaused,
    PlaybackCompleted,
    PlaybackProgress
}

public delegate void LordaVioEventDelegate(LordaVioEventType eventType, uint uEventData);

// The player object: its state, the Media Foundation session and source, and the window that gets its state messages
internal unsafe struct CMFPlayer
{
    public int m_refCount;
    public int m_state;
    public void* m_hStateEvent;
    public HWND__* m_hwndEvent;
    public HWND__* m_hwndVideo;
    public void* m_pCallback;
    public void* m_pSession;
    public void* m_pSource;
    public void* m_pVideoDisplay;
}

internal unsafe struct CWnd
{
    public HWND__* m_hWnd;
}

// The player's window; its CWnd part (m_hWnd) comes first, as in CWnd
internal unsafe struct CPlayerWnd
{
    public HWND__* m_hWnd;
    public CMFPlayer* m_player;
    public void* m_hReadyEvent;
    public uint m_timerId;
    public IntPtr m_eventCallback;
}

// Opaque types the player only passes by pointer
internal struct CWinApp { }
internal struct CZaltaZoApp { }
internal struct HWND__ { }
internal struct IMFMediaEvent { }
internal struct _SECURITY_ATTRIBUTES { }
