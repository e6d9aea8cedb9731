/*
 * Connects UI controls and feature pages to the parameters of the current sound device. Every
 * device query goes through the MeltazoControl stored by SetMeltazoControl, so it must be set
 * before any helper here that reads the device. Controls are shown, enabled, checked or given a
 * slider range depending on whether a parameter is valid and on its value. A feature page is
 * offered when any control ID in its group is valid, or by a product or mode check for some pages.
 * Factory preset and input indices become localized names through key tables, where an empty entry
 * gives an empty name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CTSoundCore;

namespace Meltazo
{
    // Helpers of MeltazoUtil that work on the device through the MeltazoControl of the main window.
    public static partial class MeltazoUtil
    {
        /// <summary>
        /// Stays null until SetMeltazoControl is called; every helper that reads the device
        /// dereferences it without a check.
        /// </summary>
        private static MeltazoControl MeltazoCtrl = null;

        /// <summary>
        /// Indexed by factory preset ID. Entry 0 is empty, so ID 0 has no name, and IDs 1 to 10 map
        /// to resource keys; for example, 1 gives the string of resStrEQPresetFlat.
        /// </summary>
        private static readonly string[] EqualizerPresetKeys = { "", "resStrEQPresetFlat", "resStrEQPresetAcoustic",
            "resStrEQPresetClassical", "resStrEQPresetCountry", "resStrEQPresetDance", "resStrEQPresetJazz",
            "resStrEQPresetNewAge", "resStrEQPresetPop", "resStrEQPresetRock", "resStrEQPresetVocal" };

        /// <summary>
        /// Indexed the same way: entry 0 is empty and IDs 1 to 18 are named.
        /// </summary>
        private static readonly string[] VoiceFXPresetKeys = { "", "resStrVoiceFXNeutral", "resStrVoiceFXFemale2Male",
            "resStrVoiceFXMale2Female", "resStrVoiceFXScrappyKid", "resStrVoiceFXElderly", "resStrVoiceFXOrc",
            "resStrVoiceFXElf", "resStrVoiceFXDwarf", "resStrVoiceFXAlienBrute", "resStrVoiceFXAlienInfiltrator",
            "resStrVoiceFXRobot", "resStrVoiceFXMarine", "resStrVoiceFXEmo", "resStrVoiceFXUnstable",
            "resStrVoiceFXFromUpNorth", "resStrVoiceFXDeepVoice", "resStrVoiceFXMunchkin", "resStrVoiceFXDemon" };

        // In the order of etPresetEAX3
        private static readonly string[] EAXPresetKeys = { "", "resStrEAXAmphitheater", "resStrEAXJazzClub", "resStrEAXOperaHall",
            "resStrEAXOrchestraPit", "resStrEAXRecitalHall", "resStrEAXRoyalHall", "resStrEAXStoneHall", "resStrEAXTheater" };

        // In the order of etMultiplexInputs
        private static readonly string[] MultiplexInputKeys = { "resStrInputRearMic", "resStrInputFrontAux",
            "resStrInputFrontMic", "resStrInputRearLineIn", "resStrInputMic", "resStrInputLineIn", "resStrInputAux" };

        public static void SetMeltazoControl(MeltazoControl AMeltazoCtrl)
        {
            MeltazoCtrl = AMeltazoCtrl;
        }

        // Every device uses the theme of the product.
        public static string GetTheme(string AHardwareID)
        {
            return ProductInfo.GetDefaultTheme();
        }

        #region Controls bound to device parameters

        // A feature is there when its parameter is valid on the current device.
        public static bool ValidateFeature(MeltazoControlID AID)
        {
            return MeltazoCtrl.ValidateParamInfo(AID);
        }

        public static void ValidateControl(MeltazoControlID AID, UIElement AControl)
        {
            // Collapsed rather than Hidden, so an absent feature takes no space in the layout.
            AControl.Visibility = ValidateFeature(AID) ? Visibility.Visible : Visibility.Collapsed;
        }

        // The control can be used when the feature is there; returns whether the feature is switched on.
        public static bool UpdateFeatureValue(MeltazoControlID AID, UIElement AControl)
        {
            bool bValue = false;
            AControl.IsEnabled = ValidateFeature(AID);
            // Short-circuits: a disabled control returns false without reading the device, and a
            // failed read also returns false whatever bValue holds.
            return AControl.IsEnabled && MeltazoCtrl.GetParamBool(AID, out bValue) && bValue;
        }

        public static void UpdateToggleButtonValue(MeltazoControlID AID, ToggleButton AButton)
        {
            bool bValue;
            // A parameter that can't be read sets the button unchecked instead of leaving its
            // previous state.
            AButton.IsChecked = MeltazoCtrl.GetParamBool(AID, out bValue) && bValue;
        }

        public static void UpdateCheckboxValue(MeltazoControlID AID, CheckBox ACheckBox)
        {
            // CheckBox derives from ToggleButton, so the toggle logic applies unchanged.
            UpdateToggleButtonValue(AID, ACheckBox);
        }

        // Range and default of the slider from the device parameter
        public static void InitializeSlider(MeltazoControlID AID, CTSlider ASlider)
        {
            double dMin, dMax, dDefault;
            // When the range can't be read, the slider keeps its existing minimum, maximum and
            // default.
            if (MeltazoCtrl.GetParamRange(AID, out dMin, out dMax, out dDefault))
            {
                ASlider.MinValue = dMin;
                ASlider.MaxValue = dMax;
                ASlider.DefaultValue = dDefault;
            }
        }

        #endregion

        #region Feature pages

        public static bool HasFeaturesPage(MeltazoFeaturesID AID)
        {
            // Most pages exist when their group has a valid control. Cinematic also shows when the
            // product supports the encoder, JackSetup needs both the product dialog and the group,
            // and unknown IDs give false.
            switch (AID)
            {
                case MeltazoFeaturesID.THXTruStudioPro: return HasGroupControl(MeltazoGroupID.THXTruStudioPro);
                case MeltazoFeaturesID.MicLineIn: return HasGroupControl(MeltazoGroupID.MicrophoneLineIn);
                case MeltazoFeaturesID.ScoutMode: return HasGroupControl(MeltazoGroupID.ScoutMode);
                case MeltazoFeaturesID.SpeakerHeadphone: return HasGroupControl(MeltazoGroupID.SpeakerHeadphone);
                case MeltazoFeaturesID.Cinematic: return ProductInfo.SupportEncoder() || HasGroupControl(MeltazoGroupID.Cinematic);
                case MeltazoFeaturesID.Mixer: return ProductInfo.SupportMixerPage();
                case MeltazoFeaturesID.Equalizer: return HasGroupControl(MeltazoGroupID.Equalizer);
                // Depends on the current mode rather than on a parameter, so the answer changes
                // when the mode changes.
                case MeltazoFeaturesID.Karaoke: return MeltazoCtrl.GetCurrentModeID() == _etContext.CONTEXT_KARAOKE;
                case MeltazoFeaturesID.JackSetup: return ProductInfo.SupportJackSetupDialog() && HasGroupControl(MeltazoGroupID.JackSetup);
                case MeltazoFeaturesID.EAXReverb: return HasGroupControl(MeltazoGroupID.EAXReverb);
                case MeltazoFeaturesID.AdvanceFeatures: return HasGroupControl(MeltazoGroupID.Advance);
                // Inverted: the upgrade page is offered only while the premium feature is missing.
                case MeltazoFeaturesID.SBUpgradePage: return !MeltazoCtrl.HasFeatureID(_etFeature.ETFEATUREPREMIUM);
                case MeltazoFeaturesID.SBGamingPage: return ProductInfo.SupportSBGamingPage();
                case MeltazoFeaturesID.HWSpkProfile: return HasHWProfiles(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
                case MeltazoFeaturesID.HWMicProfile: return HasHWProfiles(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
                default: return false;
            }
        }

        // A group holds the control IDs from group * 100 to group * 100 + 99.
        private static bool HasGroupControl(MeltazoGroupID AGroupID)
        {
            // Scans every value of the enum on each call and stops at the first valid one. For
            // example, ID 1203 gives 1203 / 100 = 12 and counts for group 12.
            foreach (MeltazoControlID id in Enum.GetValues(typeof(MeltazoControlID)))
            {
                if ((int)id / 100 == (int)AGroupID && ValidateFeature(id)) return true;
            }
            return false;
        }

        private static bool HasHWProfiles(SoundCoreObject ASoundCoreObject)
        {
            // False when there is no current playback or recording object, as well as when that
            // object lacks ProfileNum.
            return ASoundCoreObject != null && ASoundCoreObject.ValidateParamInfo(MeltazoControlID.ProfileNum);
        }

        public static bool CheckHasMeltazoControlFeature(string AEndpointID, MeltazoControlID AID)
        {
            SoundCoreObject scObject = GetSoundcoreObject(AEndpointID);
            return scObject != null && scObject.ValidateParamInfo(AID);
        }

        private static SoundCoreObject GetSoundcoreObject(string AEndpointID)
        {
            // Only the current playback and recording endpoints resolve; any other ID gives null,
            // so the feature counts as absent. If both IDs match, playback wins.
            if (AEndpointID == MeltazoCtrl.GetCurrentPlaybackEndpointID()) return MeltazoCtrl.GetCurrentPlaybackSoundcoreObject();
            if (AEndpointID == MeltazoCtrl.GetCurrentRecordingEndpointID()) return MeltazoCtrl.GetCurrentRecordingSoundcoreObject();
            return null;
        }

        // The device monitors the recording endpoint itself when it reports a direct monitor source for it.
        public static bool CheckIfSoundcoreProprietryInputMonitoringSupported(string AEndpointID, ref _etDirectMonitorInputSource AInputSource)
        {
            uint nSource;
            // AInputSource is written only after both checks pass; when the method returns false
            // here, the caller's value is kept.
            if (AEndpointID != MeltazoCtrl.GetCurrentRecordingEndpointID() ||
                !MeltazoCtrl.GetParamInt(MeltazoControlID.MixerEnumDirectMonitorSource, out nSource))
                return false;

            AInputSource = (_etDirectMonitorInputSource)nSource;
            return MeltazoCtrl.HasMeltazoControlID(ConvertToMeltazoControlID(AInputSource));
        }

        // The direct monitor sources follow the order of MixerDirectMonitorLineIn1Enable .. MixerDirectMonitorFPAux1Enable.
        public static MeltazoControlID ConvertToMeltazoControlID(_etDirectMonitorInputSource AInputSource)
        {
            // Offset from the first enable ID: source 0 gives MixerDirectMonitorLineIn1Enable and
            // source 1 the next ID, while anything past MixerDirectMonitorFPAux1Enable gives
            // Invalid.
            MeltazoControlID id = MeltazoControlID.MixerDirectMonitorLineIn1Enable + (int)AInputSource;
            return (id <= MeltazoControlID.MixerDirectMonitorFPAux1Enable) ? id : MeltazoControlID.Invalid;
        }

        #endregion

        #region Names

        private static string GetNameFromKeys(string[] AKeys, long AIndex)
        {
            // Out-of-range indices and empty keys give an empty string without a resource lookup.
            // The long parameter takes both int and uint IDs without overflow; for example, uint 7
            // against the seven input keys is simply out of range.
            return (AIndex >= 0 && AIndex < AKeys.Length && AKeys[AIndex] != "") ? GetResourceString(AKeys[AIndex]) : "";
        }

        public static string GetEqualizerFactoryPresetName(int APresetID)
        {
            return GetNameFromKeys(EqualizerPresetKeys, APresetID);
        }

        public static string GetVoiceFXFactoryPresetName(int APresetID)
        {
            return GetNameFromKeys(VoiceFXPresetKeys, APresetID);
        }

        public static string GetEAXFactoryPresetName(int APresetID)
        {
            return GetNameFromKeys(EAXPresetKeys, APresetID);
        }

        public static string GetMultiplexInputsName(uint AMultiplexInput)
        {
            // This table has no empty first entry: input 0 names the rear microphone key, and 6 is
            // the last valid index.
            return GetNameFromKeys(MultiplexInputKeys, AMultiplexInput);
        }

        #endregion
    }
}
