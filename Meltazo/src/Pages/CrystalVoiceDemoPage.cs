namespace Meltazo
{
    /// <summary>
    /// CrystalVoice: what the CrystalVoice voice features offer
    /// </summary>
    public class CrystalVoiceDemoPage : MeltazoDemoPage
    {
        /// <summary>
        /// Only the two resource string keys go to the base page; its last two arguments are null.
        /// </summary>
        public CrystalVoiceDemoPage(CTAudioLibrary AAudioLib)
            : base("resStrFtCrystalVoice", "resStrDemoCrystalVoiceText", null, null)
        {
        }
    }
}
