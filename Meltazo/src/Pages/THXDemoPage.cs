namespace Meltazo
{
    /// <summary>
    /// THX TruStudio Pro demo: plays the THX demo clip
    /// </summary>
    public class THXDemoPage : MeltazoDemoPage
    {
        /// <summary>
        /// Title and text are resource keys; the clip is found by its file name.
        /// </summary>
        public THXDemoPage(CTAudioLibrary AAudioLib)
            : base("resStrFtTHXTruStudioPro", "resStrDemoTHXText", AAudioLib, "Demo.wmv")
        {
        }
    }
}
