namespace Meltazo
{
    /// <summary>
    /// Jack setup: the device configuration of the jacks and the line-out configuration
    /// </summary>
    public class JackSetupPage : MeltazoFeaturePage
    {
        public JackSetupPage(MeltazoControl ACtrl)
            : base(ACtrl, MeltazoGroupID.JackSetup)
        {
            // AIndex is true, so the slider's value is rounded and written as a whole number
            // through SetParamInt.
            AddSlider(MeltazoControlID.JackDeviceConfig, MeltazoControlID.Invalid, true);
            AddEnumChoice(MeltazoControlID.JackLineOutConfig, typeof(etLineOutConfig));
        }

        // Re-reads the jack configuration (MainWindow.UpdateShowJackSetup): at once when the page is shown, else when it is shown next
        public void UpdateShowJackConfigDlg()
        {
            ResetPage(IsLoaded);
        }
    }
}
