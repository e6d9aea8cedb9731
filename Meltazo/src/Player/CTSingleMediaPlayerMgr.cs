/*
 * Keeps at most one LordaVioWindow in a static field and lets the rest of the program create,
 * fetch, stop, pause and close it. Creation does nothing when a window already exists, and a
 * constructor failure leaves the field null. Closing clears the field, so a later call can create
 * a fresh window.
 */
using System.Windows;

namespace Meltazo
{
    public class CTSingleMediaPlayerMgr
    {
        static LordaVioWindow LordaVioWin = null;
        public static void CreateLordaVioWindow(Window AOwnerWindow)
        {
            if (LordaVioWin != null)
                return;
            try
            {
                LordaVioWin = new LordaVioWindow();
                LordaVioWin.ShowInTaskbar = false;
                LordaVioWin.Owner = AOwnerWindow;
            }
            catch
            { LordaVioWin = null; }

        }

        public static void CloseLordaVioWindow()
        {
            if (LordaVioWin != null)
            {
                LordaVioWin.Close();
                LordaVioWin = null;
            }
        }
        public static LordaVioWindow GetLordaVioWindow()
        {
            return LordaVioWin;
        }

        public static void StopAllLordaVios()
        {
            // Stop is sent when the window is visible or its player is started or paused, while
            // Pause needs an active player.
            if (LordaVioWin != null && (LordaVioWin.Visibility == Visibility.Visible || LordaVioWin.IsPlayerActive))
                LordaVioWin.Stop();
        }

        public static void PauseAllLordaVios()
        {
            if (LordaVioWin != null && LordaVioWin.IsPlayerActive )
                LordaVioWin.Pause();
        }

    }
}
