using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

// The player's child window (CPlayerWnd): a Win32 window whose procedure is PlayerWndWindowProc
internal static unsafe partial class Module1
{
    private const uint WM_SIZE = 0x0005;
    private const uint WS_CHILD = 0x40000000;
    private const uint WS_VISIBLE = 0x10000000;
    private const string PlayerWndClassName = "ZaltaZoPlayerWnd";

    private delegate nint WndProc(HWND__* hWnd, uint message, nint wParam, nint lParam);

    private struct WNDCLASSW
    {
        public uint style;
        public IntPtr lpfnWndProc;
        public int cbClsExtra;
        public int cbWndExtra;
        public IntPtr hInstance;
        public IntPtr hIcon;
        public IntPtr hCursor;
        public IntPtr hbrBackground;
        public char* lpszMenuName;
        public char* lpszClassName;
    }

    private static readonly WndProc s_playerWndProc = PlayerWndProc;
    private static readonly Dictionary<IntPtr, IntPtr> s_playerWnds = new Dictionary<IntPtr, IntPtr>();

    // The message the window is handling, for CWnd_Default (MFC keeps it in its thread state)
    [ThreadStatic]
    private static (uint message, nint wParam, nint lParam) s_lastSentMsg;

    [DllImport("user32.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint SetTimer(HWND__* hWnd, uint nIDEvent, uint uElapse, void* lpTimerFunc);

    [DllImport("user32.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern nint DefWindowProcW(HWND__* hWnd, uint msg, nint wParam, nint lParam);

    [DllImport("user32.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    private static extern ushort RegisterClassW(WNDCLASSW* lpWndClass);

    [DllImport("user32.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HWND__* CreateWindowExW(uint dwExStyle, char* lpClassName, char* lpWindowName, uint dwStyle, int x, int y, int nWidth, int nHeight, HWND__* hWndParent, void* hMenu, IntPtr hInstance, void* lpParam);

    [DllImport("user32.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int DestroyWindow(HWND__* hWnd);

    [DllImport("user32.dll", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int MoveWindow(HWND__* hWnd, int x, int y, int nWidth, int nHeight, int bRepaint);

    internal static HWND__* PlayerWndCreate(CPlayerWnd* wnd, HWND__* parent, int x, int y, int cx, int cy)
    {
        fixed (char* className = PlayerWndClassName)
        {
            WNDCLASSW wndClass = new WNDCLASSW { lpfnWndProc = Marshal.GetFunctionPointerForDelegate(s_playerWndProc), hInstance = Marshal.GetHINSTANCE(typeof(Module1).Module), lpszClassName = className };
            RegisterClassW(&wndClass);   // fails once the class is registered: then the registered one serves
            wnd->m_hWnd = CreateWindowExW(0, className, null, WS_CHILD | WS_VISIBLE, x, y, cx, cy, parent, null, wndClass.hInstance, null);
        }
        if (wnd->m_hWnd != null)
        {
            s_playerWnds[(IntPtr)wnd->m_hWnd] = (IntPtr)wnd;
        }
        return wnd->m_hWnd;
    }

    internal static void PlayerWndDestroy(CPlayerWnd* wnd)
    {
        s_playerWnds.Remove((IntPtr)wnd->m_hWnd);
        DestroyWindow(wnd->m_hWnd);
    }

    private static nint PlayerWndProc(HWND__* hWnd, uint message, nint wParam, nint lParam)
    {
        IntPtr wnd;
        if (!s_playerWnds.TryGetValue((IntPtr)hWnd, out wnd))
        {
            return DefWindowProcW(hWnd, message, wParam, lParam);
        }
        var lastSentMsg = s_lastSentMsg;
        s_lastSentMsg = (message, wParam, lParam);
        int result = PlayerWndWindowProc((CPlayerWnd*)wnd, message, (uint)wParam, (int)lParam);
        s_lastSentMsg = lastSentMsg;
        return result;
    }
}
