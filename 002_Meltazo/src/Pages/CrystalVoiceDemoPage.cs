namespace Meltazo
{
    /// <summary>
    /// CrystalVoice demo: plays the CrystalVoice demo clip
    /// </summary>
    public class CrystalVoiceDemoPage : MeltazoDemoPage
    {
        public CrystalVoiceDemoPage(CTAudioLibrary AAudioLib)
            : base("resStrFtCrystalVoice", "resStrDemoCrystalVoiceText", AAudioLib, "CrystalVoiceDemo.wmv")
        {
        }
    }
}
