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
            Assert.Equal(E_UNEXPECTED, Module1.PlayerPlay(&player));
            Assert.Equal(PlayerStateReady, player.m_state);
        }

        [Fact]
        public void LordaVioWithoutPlayerIgnoresPlayAndSetVideoPosition()
        {
            LordaVio player = new LordaVio();
            player.Play();
            player.SetVideoPosition(0, 0, 398, 225);
            Assert.False(player.OpenURL("Demo.wmv"));
        }
    }
}
