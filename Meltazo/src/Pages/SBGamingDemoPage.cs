namespace Meltazo
{
    /// <summary>
    /// Sound Blaster gaming: what the Sound Blaster gaming features offer
    /// </summary>
    public class SBGamingDemoPage : MeltazoDemoPage
    {
        /// <summary>
        /// A text-only demo: just the title and body resource keys.
        /// </summary>
        public SBGamingDemoPage()
            : base("resStrFtSBGaming", "resStrDemoSBGamingText", null, null)
        {
        }
    }
}
