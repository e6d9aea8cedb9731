/*
 * The tests call Module1.PlayerPlay on a CMFPlayer built on the stack and check the result code
 * and the player state it leaves. One test gives the player a hand-built COM session whose Start
 * sets the player's state to started before returning. That test checks PlayerPlay keeps this
 * state. The last test checks a LordaVio that has opened nothing.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace Meltazo.Tests
{
    public unsafe class ZaltaZoTests
    {
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
        private const int PlayerStateReady = 2;
        private const int PlayerStateStarted = 3;

        [Fact]
        public void PlayerPlayRefusesAPlayerAlreadyStarted()
        {
            CMFPlayer player = new CMFPlayer { m_state = PlayerStateStarted };
            Assert.Equal(E_FAIL, Module1.PlayerPlay(&player));
        }

        [Fact]
        public void PlayerPlayWithoutSessionAndSourceIsUnexpected()
        {
            CMFPlayer player = new CMFPlayer { m_state = PlayerStateReady };
            // With no session or source, PlayerPlay returns E_UNEXPECTED and leaves the state at
            // ready.
            Assert.Equal(E_UNEXPECTED, Module1.PlayerPlay(&player));
            Assert.Equal(PlayerStateReady, player.m_state);
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int SessionStartProc(IntPtr ASession, IntPtr ATimeFormat, IntPtr AStartPosition);
        /// <summary>
        /// The native Start callback has no way to reach the player, so this static pointer carries
        /// it there.
        /// </summary>
        private static CMFPlayer* StartingPlayer;

        // the session's worker reports started before its Start call returns
        private static int StartReportingStarted(IntPtr ASession, IntPtr ATimeFormat, IntPtr AStartPosition)
        {
            StartingPlayer->m_state = PlayerStateStarted;
            return 0;
        }

        [Fact]
        public void PlayerPlayKeepsAStartReportedBeforeStartReturns()
        {
            SessionStartProc start = StartReportingStarted;
            // Slot 9 of this table holds the Start pointer. The session is one word that points to
            // the table, the COM object layout. The same pointer serves as session and source, so
            // both are non-null.
            IntPtr* vtable = stackalloc IntPtr[10];
            vtable[9] = Marshal.GetFunctionPointerForDelegate(start);     // IMFMediaSession::Start
            IntPtr* session = stackalloc IntPtr[1];
            session[0] = (IntPtr)vtable;
            CMFPlayer player = new CMFPlayer { m_state = PlayerStateReady, m_pSession = session, m_pSource = session };
            StartingPlayer = &player;
            try
            {
                Assert.Equal(0, Module1.PlayerPlay(&player));
            }
            catch (DllNotFoundException) { }    // the wait for the start is kernel32's: Windows only
            catch (EntryPointNotFoundException) { }
            // The function pointer does not keep its delegate alive, so this keeps start reachable
            // until the native call is over.
            GC.KeepAlive(start);
            Assert.Equal(PlayerStateStarted, player.m_state);
        }

        [Fact]
        public void LordaVioWithoutPlayerIgnoresPlayAndSetVideoPosition()
        {
            // A LordaVio that has opened nothing takes Play and SetVideoPosition without throwing,
            // and OpenURL("Demo.wmv") returns false here.
            LordaVio player = new LordaVio();
            player.Play();
            player.SetVideoPosition(0, 0, 398, 225);
            Assert.False(player.OpenURL("Demo.wmv"));
        }
    }
}
