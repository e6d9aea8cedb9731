/*
 * Wraps one LordaVio player that plays files and turns its events into session messages for a
 * callback. Until CTMFSessInitialize succeeds, or after CTMFSessRelease, Player is null, and the
 * other calls do nothing or return false.
 */
using System;

namespace Meltazo
{
    /// <summary>
    /// Plays the speaker test sounds through the ZaltaZo player (audio only) and reports its events as CTMFSESSIONPROCMSG.
    /// </summary>
    public class CTMFSessControl
    {
        // By LordaVioEventType: Started, Stopped, Paused, Completed, Progress
        private static readonly CTMFSESSIONPROCMSG[] SessionMessages =
        {
            CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionStarted,
            CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionStopped,
            CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionPaused,
            CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionEnded,
            CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_Unknown
        };

        private LordaVio Player = null;
        private PFNCTMFSESSIONPROC SessionProc = null;

        /// <summary>
        /// Player and callback are stored only when Init succeeds, and SessionProc is set before
        /// the event handler is registered, so any event finds it.
        /// </summary>
        public bool CTMFSessInitialize(IntPtr AhWnd, string AEndpointID, PFNCTMFSESSIONPROC ACallback)
        {
            LordaVio player = new LordaVio();
            if (!player.Init(AhWnd, 0, 0, 0, 0))
                return false;
            Player = player;
            SessionProc = ACallback;
            Player.RegisterCallback(OnLordaVioEvent);
            Player.SetEndpointID(AEndpointID);
            return true;
        }

        public bool CTMFHasInitialize()
        {
            return Player != null;
        }

        public bool CTMFPlayFile(string AFilename)
        {
            // Returns false when the session is not open or the file cannot be opened.
            if (Player == null || !Player.OpenURL(AFilename))
                return false;
            Player.Play();
            return true;
        }

        public void CTMFStop()
        {
            if (Player != null)
                Player.Stop();
        }

        public void CTMFSetEndpointID(string AEndpointID)
        {
            if (Player != null)
                Player.SetEndpointID(AEndpointID);
        }

        public void CTMFSessRelease()
        {
            if (Player == null)
                return;
            Player.ShutDown();
            Player = null;
            // The closing message is sent after the player is shut down, with zero data.
            SessionProc(CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionClosed, 0, 0);
        }

        private void OnLordaVioEvent(LordaVioEventType AEventType, uint AEventData)
        {
            // The event type's numeric value indexes SessionMessages, so that table must follow
            // the enum's order.
            SessionProc(SessionMessages[(int)AEventType], (int)AEventData, 0);
        }
    }
}
