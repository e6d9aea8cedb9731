/*
 * Fills a wrap panel with the volume sliders that CTAudioMixerMgr builds, plus one
 * direct-monitoring checkbox row for each ID in a consecutive range. InitializePage rebuilds the
 * sliders first and then lets the base class refresh the checkboxes. A MixerUpdate notification
 * triggers that whole rebuild. The manager's volume and control-change callbacks are handed to the
 * page's Dispatcher, so the sliders are changed on the UI thread.
 */
using System;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Mixer: a volume slider per playback and recording device of the adapter (built by CTAudioMixerMgr;
    /// a recording device's slider retasks its input), and the device's direct monitoring
    /// </summary>
    public class MixerPage : MeltazoFeaturePage
    {
        private CTAudioLibrary AudioLib;
        private CTAudioMixerMgr MixerMgr;
        /// <summary>
        /// Kept in a field, so the delegate passed to CTAudioMixerMgr lives as long as the page.
        /// </summary>
        private MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC ControlChangeCallback;
        private WrapPanel wpnlMixer = new WrapPanel();

        public MixerPage(MeltazoControl ACtrl, CTAudioLibrary AAudioLib)
            : base(ACtrl, MeltazoGroupID.Mixer)
        {
            AudioLib = AAudioLib;
            ControlChangeCallback = new MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC(OnControlChangeCallback);
            MixerMgr = new CTAudioMixerMgr(AudioLib, ControlChangeCallback, Guid.NewGuid());
            MixerMgr.RegisterAudioMixerVolumeCallback(new AudioLibAVolumeCallbackHandle(OnMixerVolumeCallback));
            spnlPage.Children.Add(wpnlMixer);
            // One checkbox per ID from MixerDirectMonitorLineIn1Enable to
            // MixerDirectMonitorFPAux1Enable; this relies on those IDs being consecutive.
            for (MeltazoControlID AID = MeltazoControlID.MixerDirectMonitorLineIn1Enable; AID <= MeltazoControlID.MixerDirectMonitorFPAux1Enable; AID++)
                AddCheckBox(AID);
        }

        public void UnloadPage()
        {
            MixerMgr.UnregisterAllMixerCallback();
        }

        protected override void InitializePage()
        {
            // The panel is emptied before the manager rebuilds its list, so repeated
            // initializations don't pile up sliders.
            wpnlMixer.Children.Clear();
            MixerMgr.InitializeMixerControls(AudioLib.AdapterName);
            for (int i = 0; i < MixerMgr.AudioMixerCtrlDataList.Count; i++)
            {
                MixerMgr.AudioMixerCtrlDataList[i].MixerSlider.MalCtrl = MalCtrl;   // its listening and its retask go through the device
                wpnlMixer.Children.Add(MixerMgr.AudioMixerCtrlDataList[i].MixerSlider);
            }

            base.InitializePage();
        }

        protected override void UpdatePageFeature(MeltazoControlID AID)
        {
            // A MixerUpdate means the device set may have changed, so the sliders are rebuilt
            // instead of refreshing rows.
            if (AID == MeltazoControlID.MixerUpdate) InitializePage();
            else base.UpdatePageFeature(AID);
        }

        #region Callback
        // Both come from the audio endpoint layer's own thread
        private void OnMixerVolumeCallback(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA AData, float[] AflChannelVolumesArray)
        {
            Dispatcher.BeginInvoke(new Action(delegate { MixerMgr.UpdateAudLibVolumeCallback(AData); }));
        }

        private MeltazoLegacy.CTAUDENDPOINTRESULT OnControlChangeCallback(IntPtr ACTRegisterControlChangeProcData, int lparamUserData)
        {
            Dispatcher.BeginInvoke(new Action(delegate
            {
                for (int i = 0; i < MixerMgr.AudioMixerCtrlDataList.Count; i++)
                {
                    MixerCtrlData AData = MixerMgr.AudioMixerCtrlDataList[i];
                    // Only sliders for the output volume of an audio input endpoint are refreshed
                    // here, each for both volume and mute.
                    if (AData.CtrlDataType != MixerCtrlDataType.OutVolOfAudioInputCtrl) continue;
                    MixerMgr.UpdateOutputVolumeOfAudioInputEndpointControl(AData.EndpointID, MeltazoLegacy.CTPARTSUBTYPE.CTPARTSUBTYPE_OutputVolumeOfAudioInputEndpoint);
                    MixerMgr.UpdateOutputVolumeOfAudioInputEndpointControl(AData.EndpointID, MeltazoLegacy.CTPARTSUBTYPE.CTPARTSUBTYPE_OutputMuteOfAudioInputEndpoint);
                }
            }));
            // Success is returned at once; the refresh itself runs later on the UI thread.
            return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }
        #endregion
    }
}
