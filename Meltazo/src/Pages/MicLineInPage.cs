/*
 * Lays out the microphone and line-in rows through the base feature page. It adds a recording
 * device choice and a Windows default indicator that sit outside the base class's rows. Those two
 * are filled by the overrides of InitializePage and UpdatePageFeature. When the user picks a
 * different device, its endpoint ID goes to the RecordingEndpointChanged delegate rather than to
 * MalCtrl.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Microphone / line-in: the recording device, the voice effects (VoiceFX, smart volume, equalizer,
    /// noise reduction, echo cancellation, voice focus) and how the inputs are used
    /// </summary>
    public class MicLineInPage : MeltazoFeaturePage
    {
        private CTAudioLibrary AudioLib;
        private RecordingEndpointChangedNotify RecordingEndpointChanged;
        private ComboBox cboxRecDevice = new ComboBox();
        /// <summary>
        /// Only an indicator: it is never enabled, and its state comes from comparing endpoint IDs.
        /// </summary>
        private CheckBox ckboxWindowsDefault = new CheckBox() { IsEnabled = false, Margin = new Thickness(5, 4, 0, 4) };

        public MicLineInPage(MeltazoControl ACtrl, CTAudioLibrary AAudioLib, RecordingEndpointChangedNotify ARecordingEndpointChanged)
            : base(ACtrl, MeltazoGroupID.MicrophoneLineIn)
        {
            AudioLib = AAudioLib;
            RecordingEndpointChanged = ARecordingEndpointChanged;
            cboxRecDevice.SelectionChanged += new SelectionChangedEventHandler(cboxRecDevice_SelectionChanged);
            // Added before the feature rows so that it sits at the top, but outside RowList, so
            // the base refresh never touches it.
            spnlPage.Children.Add(TitledRow("resStrRecordingDevice", cboxRecDevice));
            ckboxWindowsDefault.SetResourceReference(ContentControl.ContentProperty, ControlTitleKey(MeltazoControlID.MicWindowsDefault));
            spnlPage.Children.Add(ckboxWindowsDefault);

            AddCheckBox(MeltazoControlID.MicMasterOnOff);
            AddCheckBox(MeltazoControlID.MicVoiceFXEnable);
            AddPresetChoice(MeltazoControlID.MicVoiceFXActivePreset, MeltazoControlID.MicVoiceFXEnumPreset, MeltazoControlID.MicVoiceFXEnable);
            AddCheckBox(MeltazoControlID.MicSmrtVolEnable);
            AddSlider(MeltazoControlID.MicSmrtVolValue, MeltazoControlID.MicSmrtVolEnable, false);
            AddCheckBox(MeltazoControlID.MicEqEnable);
            AddPresetChoice(MeltazoControlID.MicEqActivePreset, MeltazoControlID.MicEqEnumPreset, MeltazoControlID.MicEqEnable);
            // Relies on MicEqBand1 to MicEqBand8 being consecutive values: eight sliders, each
            // enabled by MicEqEnable.
            for (MeltazoControlID AID = MeltazoControlID.MicEqBand1; AID <= MeltazoControlID.MicEqBand8; AID++)
                AddSlider(AID, MeltazoControlID.MicEqEnable, false);
            AddCheckBox(MeltazoControlID.MicNoiseEnable);
            AddCheckBox(MeltazoControlID.MicEchoEnable);
            AddCheckBox(MeltazoControlID.MicVoiceFcsEnable);
            AddSlider(MeltazoControlID.MicVoiceFcsValue, MeltazoControlID.MicVoiceFcsEnable, false);
            // Both microphone inputs offer the same etLineMicConfig choices.
            AddEnumChoice(MeltazoControlID.MicLineMic1Config, typeof(etLineMicConfig));
            AddEnumChoice(MeltazoControlID.MicLineMic2Config, typeof(etLineMicConfig));
            AddEnumChoice(MeltazoControlID.MicVIPSourceSelect, typeof(etVIPInputSource));
        }

        // The page starts nothing that keeps running and registers no callback of its own
        public void StopActivities()
        {
        }

        public void UnloadPage()
        {
        }

        protected override void InitializePage()
        {
            // The feature rows are read first, then the device list is rebuilt.
            base.InitializePage();

            // The recording devices of the adapter; choosing one makes MainWindow bind the controls to it
            bUpdateUI = true;
            // Clearing and reselecting inside bUpdateUI keeps the current device from being
            // reported back as a new choice.
            cboxRecDevice.Items.Clear();
            List<MeltazoLegacy.CTAUDENDPOINT> AudEndpointList = new List<MeltazoLegacy.CTAUDENDPOINT>();
            // Only the active capture endpoints of this adapter are listed; if the query fails,
            // the box stays empty.
            if (MalLgcyLib.GetEndpointList(AudioLib.AdapterName,
                                   MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture,
                                   MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_MASK_All,
                                   MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active,
                                   MeltazoLegacy.CTAUDMANUFACTURER.CTAUDMANUFACTURER_All,
                                   MeltazoLegacy.CTAUDMISC.CTAUDMISC_DoNotNeedToCheckForCADISupportedDevices,
                                   AudEndpointList) == true)
            {
                for (int i = 0; i < AudEndpointList.Count; i++)
                {
                    ComboBoxItem cboxItem = new ComboBoxItem() { Content = AudEndpointList[i].lpwszDesc, Tag = AudEndpointList[i].lpwszID };
                    cboxRecDevice.Items.Add(cboxItem);
                    // The current recording device is preselected; if it isn't in the list,
                    // nothing is selected.
                    if (AudEndpointList[i].lpwszID == AudioLib.RecordingEndpointID) cboxRecDevice.SelectedItem = cboxItem;
                }
            }
            bUpdateUI = false;
            // The Windows default indicator is refreshed after the list, since it is not one of
            // the base rows.
            UpdatePageFeature(MeltazoControlID.MicWindowsDefault);
        }

        // MicWindowsDefault is no device parameter: MainWindow sends it when the Windows default recording device changes
        protected override void UpdatePageFeature(MeltazoControlID AID)
        {
            if (AID == MeltazoControlID.MicWindowsDefault) ckboxWindowsDefault.IsChecked = (AudioLib.RecordingEndpointID == AudioLib.WindowsRecordingEndpointID);
            else base.UpdatePageFeature(AID);
        }

        private void cboxRecDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bUpdateUI || cboxRecDevice.SelectedItem == null) return;

            string AEndpointID = (string)((ComboBoxItem)cboxRecDevice.SelectedItem).Tag;
            // Picking the device already in use does nothing.
            if (AEndpointID != AudioLib.RecordingEndpointID) RecordingEndpointChanged(AEndpointID);
        }
    }
}
