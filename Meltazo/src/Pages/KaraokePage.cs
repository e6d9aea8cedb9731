namespace Meltazo
{
    /// <summary>
    /// Karaoke: the level of each speaker (front left to back right)
    /// </summary>
    public class KaraokePage : MeltazoFeaturePage
    {
        public KaraokePage(MeltazoControl ACtrl)
            : base(ACtrl, MeltazoGroupID.Karaoke)
        {
            // Every ID from THXSliderFrontLeft through THXSliderBackRight in enum order gets a
            // slider, so an ID added between them also gets one.
            for (MeltazoControlID AID = MeltazoControlID.THXSliderFrontLeft; AID <= MeltazoControlID.THXSliderBackRight; AID++)
                AddSlider(AID, MeltazoControlID.Invalid, false);
        }
    }
}
