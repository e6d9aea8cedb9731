/*
 * Builds the equalizer page: an on/off check box, a preset choice and one slider per ID from the
 * preamp through band 10.
 */
namespace Meltazo
{
    /// <summary>
    /// Graphic equalizer: on/off, preset, preamp and the ten bands
    /// </summary>
    public class EqualizerPage : MeltazoFeaturePage
    {
        public EqualizerPage(MeltazoControl ACtrl)
            : base(ACtrl, MeltazoGroupID.Equalizer)
        {
            AddCheckBox(MeltazoControlID.EqualizerEnable);
            AddPresetChoice(MeltazoControlID.EqualizerActivePreset, MeltazoControlID.EqualizerEnumPreset, MeltazoControlID.EqualizerEnable);
            // The loop relies on the IDs from EqualizerPreamp to EqualizerBand10 being
            // consecutive, so any enum member inserted between them would also get a slider.
            for (MeltazoControlID AID = MeltazoControlID.EqualizerPreamp; AID <= MeltazoControlID.EqualizerBand10; AID++)
                AddSlider(AID, MeltazoControlID.EqualizerEnable, false);
        }
    }
}
