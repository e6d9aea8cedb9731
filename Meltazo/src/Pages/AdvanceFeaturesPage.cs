namespace Meltazo
{
    /// <summary>
    /// Advanced features: bit-matched playback, S/PDIF out source, USB power overdrive, Bluetooth auto-connect
    /// </summary>
    public class AdvanceFeaturesPage : MeltazoFeaturePage
    {
        public AdvanceFeaturesPage(MeltazoControl ACtrl, CTAudioLibrary AAudioLib)
            : base(ACtrl, MeltazoGroupID.Advance)
        {
            // The Advance group is built from these four controls in this order; the slider's
            // second ID is MeltazoControlID.Invalid.
            AddCheckBox(MeltazoControlID.AdvBitMatch);
            AddSlider(MeltazoControlID.AdvSpdifOutSource, MeltazoControlID.Invalid, true);
            AddCheckBox(MeltazoControlID.AdvUSBPowerOverdrive);
            AddCheckBox(MeltazoControlID.AdvBluetoothAutoConnect);
        }
    }
}
