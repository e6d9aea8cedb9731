/*
 * Lays out the speaker and headphone rows through the base feature page. The speaker configuration
 * choice is filled from the device's list, with each item valued by its speaker mask. A second row
 * with the same SpkConfig ID holds the CTSpeakers test control, so both rows refresh together
 * whenever SpkConfig changes. The SetChoice override calls PauseProfileUpdate with false before a
 * speaker configuration write and with true after it. Other writes go straight to the base class.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Speakers / headphones: the speaker configuration with its speakers to test, bass management
    /// (subwoofer crossover and boost) and the multiplexed output
    /// </summary>
    public class SpeakerHeadphonePage : MeltazoFeaturePage
    {
        private CTAudioLibrary AudioLib;
        private PauseProfileUpdateHandler PauseProfileUpdate;
        private CTSpeakers ctSpeakers = new CTSpeakers();

        public SpeakerHeadphonePage(MeltazoControl ACtrl, CTAudioLibrary AAudioLib, PauseProfileUpdateHandler APauseProfileUpdate)
            : base(ACtrl, MeltazoGroupID.SpeakerHeadphone)
        {
            AudioLib = AAudioLib;
            PauseProfileUpdate = APauseProfileUpdate;

            AddChoice(MeltazoControlID.SpkConfig, MeltazoControlID.SpkEnumSpkConfig, MeltazoControlID.Invalid, false, delegate(ItemCollection AItems)
            {
                List<CTSoundCore._stEnumSpeakerConfigData> SpkConfigList = new List<CTSoundCore._stEnumSpeakerConfigData>();
                if (MalCtrl.GetSpkConfigList(MeltazoControlID.SpkEnumSpkConfig, SpkConfigList))
                {
                    for (int i = 0; i < SpkConfigList.Count; i++)
                    {
                        string sName = MeltazoUtil.GetSpeakerConfigStr(SpkConfigList[i].speakerMask);
                        // Configurations that MeltazoUtil names with an empty string are left out
                        // of the choices.
                        if (sName != "") AddChoiceItem(AItems, SpkConfigList[i].speakerMask, sName);
                    }
                }
            });
            // The same element is both the row and its control, and there is no Initialize step;
            // each refresh only sets the endpoint and the configuration.
            AddRow(MeltazoControlID.SpkConfig, MeltazoControlID.Invalid, MeltazoControlID.Invalid, ctSpeakers, ctSpeakers, null, delegate
            {
                uint uiSpkConfig;
                // The endpoint is set before the configuration. If the configuration read fails,
                // the test control keeps its previous configuration.
                ctSpeakers.SpeakerEndpointID = AudioLib.PlaybackEndpointID;
                if (MalCtrl.GetParamInt(MeltazoControlID.SpkConfig, out uiSpkConfig)) ctSpeakers.SpeakerConfig = uiSpkConfig;
            });
            AddCheckBox(MeltazoControlID.SpkSwfMgtEnable);
            AddSlider(MeltazoControlID.SpkSwfMgtFreqValue, MeltazoControlID.SpkSwfMgtEnable, false);
            AddCheckBox(MeltazoControlID.SpkSwfBoostEnable);
            AddEnumChoice(MeltazoControlID.SpkMultiplexOutput, typeof(etMultiplexOutputs));
        }

        public void StopActivities()
        {
            // The current speaker index is reset to 0 before the speaker test is stopped.
            ctSpeakers.CurrentSpkIndex = 0;
            ctSpeakers.StopSpeakersTest();
        }

        public void UnloadPage()
        {
            ctSpeakers.UnloadControl();
        }

        // The device may switch THX Surround with the speaker configuration: that is no change of the user's profile
        protected override void SetChoice(MeltazoControlID AID, uint AValue, bool APreset)
        {
            // Only the speaker configuration is wrapped this way.
            if (AID == MeltazoControlID.SpkConfig) PauseProfileUpdate(false);
            base.SetChoice(AID, AValue, APreset);
            if (AID == MeltazoControlID.SpkConfig) PauseProfileUpdate(true);
        }
    }
}
