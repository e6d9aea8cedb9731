/*
 * Maps the panel's names for hardware profile effects, groups and avatars onto the device's
 * module, command and avatar enums, and turns a profile's category and number into resource
 * strings for display. Categories Movie, Music, Gaming and Communication are indexed 0 to 3, and
 * each holds four profiles, so the name tables are laid out category by category. Unknown
 * categories or numbers give an empty string rather than an exception.
 */
using System;

namespace Meltazo
{
    // Effect groups of a hardware (SBX) profile: the device modules the effects belong to
    public enum SBXEffectGroup : uint
    {
        /// <summary>
        /// Each value is the module's own number, so a cast back to etCommonModule gives the module
        /// to address.
        /// </summary>
        VoiceFXGroup = (uint)etCommonModule.eSC_ModuleVIPMgr,
        SurroundGroup = (uint)etCommonModule.eSC_ModulePlaybackMgr
    }

    // Effects of the surround group: the playback manager's commands
    public enum SBXSurroundEffect : uint
    {
        /// <summary>
        /// Values are the playback manager's command numbers, so an effect can be passed to the
        /// device unchanged after a cast to uint.
        /// </summary>
        SurroundEnable = (uint)etModuleCommandPlay.eSC_ModPlayMgr_CMSS3DEnable,
        SurroundLevel = (uint)etModuleCommandPlay.eSC_ModPlayMgr_CMSS3DImmersion,
        SpeechClarityEnable = (uint)etModuleCommandPlay.eSC_ModPlayMgr_DialogPlusEnable,
        SpeechClarityLevel = (uint)etModuleCommandPlay.eSC_ModPlayMgr_DialogPlusStrength,
        VolumeLevelerEnable = (uint)etModuleCommandPlay.eSC_ModPlayMgr_SVMEnable,
        VolumeLevelerLevel = (uint)etModuleCommandPlay.eSC_ModPlayMgr_SVMStrength,
        VolumeLevelerMode = (uint)etModuleCommandPlay.eSC_ModPlayMgr_SVMMode,
        DynamicEQEnable = (uint)etModuleCommandPlay.eSC_ModPlayMgr_CrystalizerEnable,
        DynamicEQLevel = (uint)etModuleCommandPlay.eSC_ModPlayMgr_CrystalizerLevel,
        EQEnable = (uint)etModuleCommandPlay.eSC_ModPlayMgr_GraphicEQEnable,
        EQLevel = (uint)etModuleCommandPlay.eSC_ModPlayMgr_GraphicEQPreampGain,
        /// <summary>
        /// Stages count from 1 while the device's bands count from 0: EQStage1 is band 0 and
        /// EQStage10 is band 9.
        /// </summary>
        EQStage1 = (uint)etModuleCommandPlay.eSC_ModPlayMgr_GraphicEQBand0Gain,
        EQStage2 = (uint)etModuleCommandPlay.eSC_ModPlayMgr_GraphicEQBand1Gain,
        EQStage3 = (uint)etModuleCommandPlay.eSC_ModPlayMgr_GraphicEQBand2Gain,
        EQStage4 = (uint)etModuleCommandPlay.eSC_ModPlayMgr_GraphicEQBand3Gain,
        EQStage5 = (uint)etModuleCommandPlay.eSC_ModPlayMgr_GraphicEQBand4Gain,
        EQStage6 = (uint)etModuleCommandPlay.eSC_ModPlayMgr_GraphicEQBand5Gain,
        EQStage7 = (uint)etModuleCommandPlay.eSC_ModPlayMgr_GraphicEQBand6Gain,
        EQStage8 = (uint)etModuleCommandPlay.eSC_ModPlayMgr_GraphicEQBand7Gain,
        EQStage9 = (uint)etModuleCommandPlay.eSC_ModPlayMgr_GraphicEQBand8Gain,
        EQStage10 = (uint)etModuleCommandPlay.eSC_ModPlayMgr_GraphicEQBand9Gain,
        ChannelManagementEnable = (uint)etModuleCommandPlay.eSC_ModPlayMgr_BassMgtEnable,
        /// <summary>
        /// ChannelManagementLevel carries the bass management crossover frequency, and
        /// BassFreqLevel carries the XBass crossover frequency, not a strength.
        /// </summary>
        ChannelManagementLevel = (uint)etModuleCommandPlay.eSC_ModPlayMgr_BassMgtCrossoverFreq,
        BassFreqLevel = (uint)etModuleCommandPlay.eSC_ModPlayMgr_XBassCrossoverFreq,
        BassEnable = (uint)etModuleCommandPlay.eSC_ModPlayMgr_XBassEnable,
        BassLevel = (uint)etModuleCommandPlay.eSC_ModPlayMgr_XBassStrength,
        DetailActiveEQPreset = (uint)etModuleCommandPlay.eSC_ModPlayMgr_GraphicEQPreset
    }

    // Effects of the voice group: the voice (VIP) manager's commands
    public enum SBXVoiceFXEffect : uint
    {
        /// <summary>
        /// Values are the VIP manager's command numbers, so each effect is sent as the command on
        /// its right; when tracing what a value does, go by that command rather than the name.
        /// </summary>
        EchoCancelEnable = (uint)etModuleCommandVIP.eSC_ModVIPMgr_AECEnable,
        ReverberationEnable = (uint)etModuleCommandVIP.eSC_ModVIPMgr_NoiseRedEnable,
        FocusEnable = (uint)etModuleCommandVIP.eSC_ModVIPMgr_MicBeamPlusEnable,
        FocusLevel = (uint)etModuleCommandVIP.eSC_ModVIPMgr_MicBeamPlusWedgeAngle,
        VoiceFXEnable = (uint)etModuleCommandVIP.eSC_ModVIPMgr_VoiceFXEnable,
        SmartVolumeEnable = (uint)etModuleCommandVIP.eSC_ModVIPMgr_SVMEnable,
        SmartVolumeLevel = (uint)etModuleCommandVIP.eSC_ModVIPMgr_SVMStrength,
        DetailActiveVoiceFXPreset = (uint)etModuleCommandVIP.eSC_ModVIPMgr_VoiceFXPreset
    }

    // Avatars of the hardware profiles, one per profile (etProfileAvatarID)
    public enum HWProfileAvatarID : int
    {
        /// <summary>
        /// Listed in the same category and profile order as ProfileNameKeys, from the movie
        /// profiles to the voice ones.
        /// </summary>
        AvatarIndexHD665Dynamic = (int)etProfileAvatarID.AvatarIDMovieDynamicBoost,
        AvatarIndexHD665Equalizer = (int)etProfileAvatarID.AvatarIDMovieNightMode,
        AvatarIndexHD665Amplifier = (int)etProfileAvatarID.AvatarIDMovieLoudMode,
        AvatarIndexHD665Clear = (int)etProfileAvatarID.AvatarIDMovieClearDialog,
        AvatarIndexHD665Warm = (int)etProfileAvatarID.AvatarIDMusicWarmSound,
        AvatarIndexHD665Vocal = (int)etProfileAvatarID.AvatarIDMusicVocalPurity,
        AvatarIndexHD665Booming = (int)etProfileAvatarID.AvatarIDMusicExplosiveBass,
        AvatarIndexHD665Adaptive = (int)etProfileAvatarID.AvatarIDMusicSmartVolume,
        AvatarIndexHD665PostionalAudio = (int)etProfileAvatarID.AvatarIDGamingScoutMode,
        AvatarIndexHD665Cinematic = (int)etProfileAvatarID.AvatarIDGamingCinematicAction,
        AvatarIndexHD665Stadium = (int)etProfileAvatarID.AvatarIDGamingStadiumSurround,
        AvatarIndexHD665ClearComms = (int)etProfileAvatarID.AvatarIDGamingClearComms,
        AvatarIndexHD665GamingComms = (int)etProfileAvatarID.AvatarIDCommunicationGroupChat,
        AvatarIndexHD665NoiseElimination = (int)etProfileAvatarID.AvatarIDCommunicationVoiceFocus,
        AvatarIndexHD665Speech = (int)etProfileAvatarID.AvatarIDCommunicationVoiceRecognition,
        AvatarIndexHD665MorphVoice = (int)etProfileAvatarID.AvatarIDCommunicationVoiceFX
    }

    // Names of the hardware profiles: the category (main ID) and the profile in it (sub ID 1..4)
    public static class MeltazoHWProfileUtil
    {
        /// <summary>
        /// Sixteen keys, four per category in GetCategoryIndex order; a key's position is category
        /// * 4 + sub ID - 1.
        /// </summary>
        private static readonly string[] ProfileNameKeys = {
            "resStrHWProfileDynamicBoost", "resStrHWProfileNightMode", "resStrHWProfileLoudMode", "resStrHWProfileClearDialog",
            "resStrHWProfileWarmSound", "resStrHWProfileVocalPurity", "resStrHWProfileExplosiveBass", "resStrHWProfileSmartVolume",
            "resStrHWProfileScoutMode", "resStrHWProfileCinematicAction", "resStrHWProfileStadiumSurround", "resStrHWProfileClearComms",
            "resStrHWProfileGroupChat", "resStrHWProfileVoiceFocus", "resStrHWProfileVoiceRecognition", "resStrHWProfileVoiceFX" };

        /// <summary>
        /// One key per category, indexed by GetCategoryIndex.
        /// </summary>
        private static readonly string[] GroupNameKeys = { "resStrProfileMovie", "resStrProfileMusic", "resStrProfileGame", "resStrProfileVoice" };

        /// <summary>
        /// Turns a category ID into a table index from 0 to 3, or -1 for any other value.
        /// </summary>
        private static int GetCategoryIndex(uint AMainID)
        {
            switch ((etProfileCategory)AMainID)
            {
                case etProfileCategory.Movie: return 0;
                case etProfileCategory.Music: return 1;
                case etProfileCategory.Gaming: return 2;
                case etProfileCategory.Communication: return 3;
                default: return -1;
            }
        }

        public static string GetProfileGroupName(uint AMainID)
        {
            int iCategory = GetCategoryIndex(AMainID);
            // An unknown category gives "" instead of a lookup.
            return (iCategory < 0) ? "" : MeltazoUtil.GetResourceString(GroupNameKeys[iCategory]);
        }

        public static string GetHWProfileName(uint AMainID, uint ASubID)
        {
            int iCategory = GetCategoryIndex(AMainID);
            // Sub IDs outside 1 to 4 would reach another category's names, so they give "" here.
            if (iCategory < 0 || ASubID < 1 || ASubID > 4) return "";
            // Music (index 1) with sub ID 3 gives 1 * 4 + 3 - 1 = 6, which is
            // "resStrHWProfileExplosiveBass"; the text comes from the application resources, or is
            // "" when the resource is missing.
            return MeltazoUtil.GetResourceString(ProfileNameKeys[iCategory * 4 + (int)ASubID - 1]);
        }
    }
}
