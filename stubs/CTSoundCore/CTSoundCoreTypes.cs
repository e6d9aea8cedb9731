// Stands in for the types of CTSoundCore.dll, the managed interface of Creative's sound-core driver.
using System;

namespace CTSoundCore
{
    [Flags]
    public enum _etEventMask : uint
    {
        malEventControlModified = 0x01,
        malEventFeatureRequery = 0x02,
        malEventLiveFlagsBooleanChange = 0x04,
        malEventLiveFlagsFloatChange = 0x08,
        malEventModeChange = 0x10,
        malEventRangeQueryChange = 0x20
    }

    public enum _etContext : uint
    {
        kctxLoudspeaker = 0,
        CONTEXT_TRUSTUDIO,
        CONTEXT_DVD,
        CONTEXT_KARAOKE,
        CONTEXT_THX,
        CONTEXT_SCOUT_MODE
    }

    public enum _etFeature : uint
    {
        ETF_THX_TruStudioPro = 1,
        ETF_THX_SurroundFX,
        ETF_THX_Crystalizer,
        ETF_THX_Bass,
        ETF_THX_DialogPlus,
        ETF_THX_SmartVolume,
        ETF_Speaker,
        ETF_ARKSys_SWFMgt,
        ETF_SpeakerCalibration,
        ETF_Mixer,
        ETF_VIP_Mic,
        ETF_VIP_MicEQ,
        ETF_VIP_VoiceFX,
        ETF_VIP_SmartVolume,
        ETF_VIP_NoiseReduction,
        ETF_VIP_EchoCancellation,
        ETF_VIP_VoxFocus,
        ETF_SBX_GraphicEQ,
        ETF_SBX_AREX,
        ETF_SBX_EAX3,
        ETF_CTENC_Encoder,
        ETF_CTENC_Decoder,
        ETF_Jack,
        ETF_Advanced,
        ETF_ScoutMode,
        ETF_HWProfile,
        ETF_DeviceControl,
        ETF_Karaoke,
        // the same effects as an SBX device names them for its hardware profiles
        ETFEATUREVSSHRD = 0x100,
        ETFEATURECRYSTALIZER,
        ETFEATUREPREMIUM,
        ETFEATUREPLAYBACKSVM,
        ETFEATUREDIALOG,
        ETFEATUREEQ,
        ETFEATUREISPFX,
        ETFEATURESMV,
        ETFEATUREISPNS,
        ETFEATUREISPAEC,
        ETFEATUREUBM
    }

    // The device reports the source by number (MixerEnumDirectMonitorSource)
    public enum _etDirectMonitorInputSource : uint
    {
    }

    // Value kinds first (Bool to Preset); the others have no value of their own
    public enum _etParamType
    {
        Bool,
        Int,
        Float,
        Preset,
        List,
        Action,
        Status
    }

    public struct _stParamInfo
    {
        public _etParamType type;
        public double min;
        public double max;
        public double defaultValue;
    }

    public struct _stCallbackParam
    {
        public _etFeature featureId;
        public uint paramId;
        public uint dwParam;
    }

    public struct _stEventData
    {
        public _stCallbackParam callbackParam;
    }

    public struct _stEventInfo
    {
        public _etEventMask eventMask;
        public _stEventData eventData;
    }

    public interface ICallback
    {
        void EventCallback(_stEventInfo eventInfo);
    }

    public struct _stSpeakerEnhancementPreset
    {
        public uint index;
        public uint speakerConfig;
    }

    public struct _stEnumSpeakerEnhancementPreset
    {
        public _stSpeakerEnhancementPreset SEPreset;
        public char[] displayName;
        public char[] imageFile;
    }

    public struct _stEnumSpeakerConfigData
    {
        public uint speakerMask;
    }

    public struct _stEnumMultiplexInputItemsData
    {
        public uint dwItem;
    }

    public struct _stPresetData
    {
        public uint presetId;
        public uint presetType;
        public char[] presetName;
    }

    public struct _stProfileInfo
    {
        public uint mainId;
        public uint subId;
        public uint avatarId;
        public bool isDefault;
        public bool isCustomizable;
    }

    public struct _stProfileEffect
    {
        public uint groupId;
        public uint effectId;
        public float value;
    }
}
