namespace Meltazo
{
    /// <summary>
    /// EAX effects: the environment effect on/off, its level and the EAX preset
    /// </summary>
    public class EAXReverbPage : MeltazoFeaturePage
    {
        public EAXReverbPage(MeltazoControl ACtrl)
            : base(ACtrl, MeltazoGroupID.EAXReverb)
        {
            AddCheckBox(MeltazoControlID.EAXEnvEnable);
            // The slider and the preset choice both take EAXEnvEnable as their linked control, so
            // the checkbox is added first.
            AddSlider(MeltazoControlID.EAXEnvValue, MeltazoControlID.EAXEnvEnable, false);
            AddPresetChoice(MeltazoControlID.EAX3ActivePreset, MeltazoControlID.EAX3EnumPreset, MeltazoControlID.EAXEnvEnable);
        }
    }
}
