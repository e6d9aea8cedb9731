/*
 * Shared vocabulary for the device layer: enums for control, feature, group and product IDs, jack
 * and pin descriptors, profile categories, effect presets and module command indices, plus structs
 * and delegate signatures that carry them between callers and callbacks. No type here has methods
 * or logic; everything is plain values and handler shapes. Many enums give explicit numbers, and a
 * member without one takes the previous value plus one. Inserting a member inside an unnumbered
 * run therefore shifts every later value in that run. Several enums leave zero unnamed, which
 * matters because default(T) of any enum is zero.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace Meltazo
{
  /// <summary>
  /// Only Headphones is numbered, so BuiltInSpeakers, ExternalSpeakers and Default take 1, 2 and 3.
  /// </summary>
  public enum ApolloEightSpeakerType
  {
    Headphones = 0,
    BuiltInSpeakers,
    ExternalSpeakers,
    Default
  }

  public delegate void AudioLibMasterVolumeCallbackHandle(double AVolume, bool AMute);
  /// <summary>
  /// The float array carries one volume value per channel alongside the callback data block.
  /// </summary>
  public delegate void AudioLibAVolumeCallbackHandle(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA AData, float[] AflChannelVolumesArray);
  public delegate void AudioLibDeviceNotifyCallbackHandle(MeltazoLegacy.CTREGISTERNOTIFYPROCMSG ADeviceNotify, MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA AData);

  /// <summary>
  /// Handlers receive the sender, which kind of change occurred, and the index of the profile it
  /// concerns.
  /// </summary>
  public delegate void MeltazoHWProfileStatusChangedEventHandler<T>(object sender, MeltazoHWProfileStatusID AID, int AProfileIndex);
  public delegate void MeltazoProfileStatusChangedEventHandler<T>(MeltazoProfileStatusID AID);
  public delegate void SpeakerTestStatusChangedEventHandler<T>(SpeakerTestStatusID AID);
  public delegate void PauseProfileUpdateHandler(bool AEnable);

  /// <summary>
  /// The three kinds are numbered 0, 1 and 2 explicitly, matching their implicit order.
  /// </summary>
  public enum JackConfigExInfoType
  {
    configExHPComboJackInfo = 0x0,
    configExDuplicateJackLocationInfo = 0x1,
    configExMultiJackLinkInfo = 0x2,
  }
  /// <summary>
  /// A value type, so assigning a JackStatus copies every field, including the nested PinConfig
  /// struct; changing the copy's Config leaves the original untouched.
  /// </summary>
  public struct JackStatus
  {
    public int JackID;
    public bool Connected;
    public PinConfig Config;
    public int ConfigExOrder;   // only apply to Apollo28
    public int ConfigExCustomJack;     // only apply to Apollo28
    public int ConfigExDupLocation;    // only apply to Apollo28
  }

  /// <summary>
  /// Handlers get an event mask, the control it concerns, a raw uint parameter and the endpoint ID
  /// string it applies to.
  /// </summary>
  public delegate void MeltazoCallbackHandler(CTSoundCore._etEventMask AEventMask,
    MeltazoControlID AID, uint AParam, string AEndpointID);
  public delegate void EventCallbackHandler(CTSoundCore._stEventInfo eventInfo);
  public delegate void RecordingEndpointChangedNotify(string AEndpointID);
  public delegate void HotKeyStatusChangedEventHandle(string AEndpointID);
  public delegate void THXStatusChangedByUI();
  public delegate void UpdateTHXStatus();
  public delegate void EncoderStatusChangedEventHandle();

  /// <summary>
  /// Values run without gaps from 0 (MORB) to 10, so a stored integer in 0 to 10 always maps back
  /// to a named product.
  /// </summary>
  public enum MeltazoProductID : int
  {
    MORB = 0,
    Saturn = 1,
    Mercury = 2,
    SBReconi = 3,
    Ironman = 4,
    SW20 = 5,
    Apollo8 = 6,
    Apollo18 = 7,
    Apollo28 = 8,
    SBC2 = 9,
    Meltazo = 10
  }

  /// <summary>
  /// Only 0 means success; 1 and 2 name the step that failed, and 3 covers anything else.
  /// </summary>
  public enum MalCtrlInitResult : int
  {
    Success = 0,
    BindHardwareFail = 1,
    GetContextFail = 2,
    Unknown = 3
  }

  /// <summary>
  /// IDs are grouped in blocks of one hundred. For most blocks, integer division by 100 gives the
  /// number of the matching MeltazoGroupID, e.g. 804 / 100 = 8 = JackSetup and 1502 / 100 = 15 =
  /// Xena2Control. The 600 block of per-speaker sliders does not line up this way, since group 6 is
  /// Karaoke.
  /// </summary>
  public enum MeltazoControlID : int
  {
    #region Menu items
    THXMasterOnOff = 100,
    THXSurroundEnable = 101,
    THXSurroundValue = 102,
    THXCrystalEnable = 111,
    THXCrystalValue = 112,
    THXBassEnable = 121,
    THXBassValue = 122,
    THXBassFreqValue = 123,
    THXAllSpeakerDistanceCheckBox = 124,
    THXIndividualSpeakerDistanceCheckBox = 125,
	/// <summary>
	/// Sits at 126 in the same 1xx block as the distance check boxes it follows.
	/// </summary>
	THXControlForAllSpeaker = 126,
    THXDlgPlusEnable = 131,
    THXDlgPlusValue = 132,
    THXSmrtVolEnable = 141,
    THXSmrtVolValue = 142,
    THXSmrtVolMode = 143,
    THXSpeakerEQ = 151,
    SpkSwfMgtEnable = 201,
    SpkSwfMgtFreqValue = 202,
    SpkSwfBoostEnable = 203,
    SpkConfig = 211,
    SpkPhysicalSpkConfig = 212,
    SpkSizeSpkConfig = 213,
    SpkEnumSpkConfig = 214,
    SpkEnhancementPreset = 215,
    SpkEnumSpkEnhancementPreset = 216,
    SpkEnumMultiplexOutputs = 221,
    SpkMultiplexOutput = 222,
    /// <summary>
    /// Mixer entries use 301 and the 31x/32x ranges, leaving room between the sub-blocks.
    /// </summary>
    MixerUpdate = 301,
    MixerEnumMultiplexInputs = 311,
    MixerMultiplexInput = 312,
    MixerEnumDirectMonitorSource = 321,
    MixerDirectMonitorLineIn1Enable = 322,
    MixerDirectMonitorLineIn2Enable = 323,
    MixerDirectMonitorMic1Enable = 324,
    MixerDirectMonitorMic2Enable = 325,
    MixerDirectMonitorFPMic1Enable = 326,
    MixerDirectMonitorFPAux1Enable = 327,
    MicMasterOnOff = 400,
    MicVoiceFXEnable = 401,
    MicVoiceFXActivePreset = 402,
    MicVoiceFXEnumPreset = 403,
    MicVoiceFXSavePreset = 404,
    MicVoiceFXRemovePreset = 405,
    MicSmrtVolEnable = 411,
    MicSmrtVolValue = 412,
    MicEqEnable = 421,
    MicEqActivePreset = 422,
    MicEqEnumPreset = 423,
    MicEqSavePreset = 424,
    MicEqRemovePreset = 425,
    MicEqBand1 = 431,
    MicEqBand2 = 432,
    MicEqBand3 = 433,
    MicEqBand4 = 434,
    MicEqBand5 = 435,
    MicEqBand6 = 436,
    MicEqBand7 = 437,
    MicEqBand8 = 438,
    MicNoiseEnable = 441,
	MicEchoEnable = 451,
    MicVoiceFcsEnable = 461,
	MicVoiceFcsValue = 462,
    MicLineMic1Config = 471,
    MicLineMic2Config = 472,
	MicEnumVIPSource = 481,
	MicVIPSourceSelect = 482,
    MicWindowsDefault = 483,
    /// <summary>
    /// 501 to 505 manage the equalizer state and presets; preamp is 510 and the ten bands run 511
    /// to 520, so band n is 510 + n.
    /// </summary>
    EqualizerEnable = 501,
    EqualizerActivePreset = 502,
    EqualizerEnumPreset = 503,
    EqualizerSavePreset = 504,
    EqualizerRemovePreset = 505,
    EqualizerPreamp = 510,
    EqualizerBand1 = 511,
    EqualizerBand2 = 512,
    EqualizerBand3 = 513,
    EqualizerBand4 = 514,
    EqualizerBand5 = 515,
    EqualizerBand6 = 516,
    EqualizerBand7 = 517,
    EqualizerBand8 = 518,
    EqualizerBand9 = 519,
    EqualizerBand10 = 520,
    THXSliderFrontLeft = 601,
    THXSliderFrontRight = 602,
    THXSliderFrontCenter = 603,
    THXSliderMiddleLeft = 604,
    THXSliderMiddleRight = 605,
    THXSliderBackLeft = 606,
    THXSliderBackRight = 607,
    CineEncoderMode = 701,
    CineEncDTSEnable = 703,
    CineEncDTSRFMode = 704,
    CineEncDTSNeoPCEnable = 711,
    CineEncDTSNeoPCMode = 712,
    CineEncDTSNeoPCLevel = 713,
    CineDecDRCMode = 721,
    CineDecDPLMode = 722,
    CineDecDDExMode = 723,
    JackEnumDeviceConfig = 801,
    JackDeviceConfig = 802,
    JackLineOutConfig = 803,
    JackStatus = 804,
    JackInfo = 805,
    AdvBitMatch = 901,
    AdvSpdifOutSource = 902,
    AdvUSBPowerOverdrive = 903,
    AdvBluetoothAutoConnect = 904,
    AdvNumHWProfileTHX = 911,
    AdvSaveHWProfileTHX = 912,
    AdvSaveHWProfileTHXValid = 913,
    AdvLoadHWProfileTHX = 914,
    AdvQueryHWProfileTHX = 915,
    SimpleSurround = 1001,
    EAXEnvEnable = 1101,
    EAXEnvValue = 1102,
    EAX3ActivePreset = 1103,
    EAX3EnumPreset = 1104,
    ScoutModeOnOff = 1201,
    /// <summary>
    /// ProfileNum through ProfileRestore cover 1301 to 1309 with 1307 unused; SBXMasterOnOff at
    /// 1310 shares this block.
    /// </summary>
    ProfileNum = 1301,
    ProfileInfo = 1302,
    ProfileSave = 1303,
    ProfileLoad = 1304,
    ProfileActive = 1305,
    ProfileDetail = 1306,
    ProfileAvatarID = 1308,
    ProfileRestore = 1309,
    SBXMasterOnOff = 1310,
    DeviceControlPermissionState = 1401,
    Xena2ControlSlotcardStatus = 1501,
    Xena2ControlHeadsetStatus = 1502,
    /// <summary>
    /// The members after 1502 carry no numbers, so they count upward: Pulsation 1503, Intensity
    /// 1504, BatteryLevel 1505 and so on up to RxVersion at 1512.
    /// </summary>
    Xena2ControlPulsation,
    Xena2ControlIntensity,
    Xena2ControlBatteryLevel,
    Xena2ControlBatteryLevelStepSize,
    Xena2ControlBatteryChargingStatus,
    Xena2ControlLowBattStatus,
    Xena2ControlUSBPowered,
    Xena2ControlPollingInterval,
    Xena2ControlTxVersion,
    Xena2ControlRxVersion,
    /// <summary>
    /// Seven delay IDs follow 1600 implicitly, ending with RearRightSpeakerDelay at 1606; 1607 to
    /// 1609 are left unnamed.
    /// </summary>
    FrontLeftSpeakerDelay = 1600,
    FrontRightSpeakerDelay,
    FrontCenterSpeakerDelay,
    SideLeftSpeakerDelay,
    SideRightSpeakerDelay,
    RearLeftSpeakerDelay,
    RearRightSpeakerDelay,
    /// <summary>
    /// Level IDs restart at 1610 and count up to SubWooferLevel at 1617, the only one of the two
    /// runs with a subwoofer entry.
    /// </summary>
    FrontLeftSpeakerLevel=1610,
    FrontRightSpeakerLevel,
    FrontCenterSpeakerLevel,
    SideLeftSpeakerLevel,
    SideRightSpeakerLevel,
    RearLeftSpeakerLevel,
    RearRightSpeakerLevel,
    SubWooferLevel,
    /// <summary>
    /// -1 falls outside every block, giving a sentinel that can never collide with a real control
    /// ID.
    /// </summary>
    Invalid = -1
    #endregion

  }
  /// <summary>
  /// A separate numbering from MeltazoGroupID despite shared names: Mixer is 5 here but 3 as a
  /// group, so the two enums cannot be cast into each other.
  /// </summary>
  public enum MeltazoFeaturesID : int
  {
    #region Feature items

    THXTruStudioPro = 0,
    MicLineIn = 1,
    ScoutMode = 2,
    SpeakerHeadphone = 3,
    Cinematic = 4,
    Mixer = 5,
    Equalizer = 6,
    Karaoke = 7,
    JackSetup = 8,
    EAXReverb = 9,
    AdvanceFeatures = 10,
    SBUpgradePage = 11,
    SBGamingPage = 12,
    THXDemoPage = 13,
    CrystalVoiceDemoPage = 14,
    HWSpkProfile = 15,
    HWMicProfile = 16,
    Profile = 17,

    #endregion
  }

  /// <summary>
  /// Unknown is 0xFF (255), well away from the real entries 0 to 2.
  /// </summary>
  public enum MiniviewFeaturesId
  {
    #region Feature items

    THX = 0,
    MicSetting = 1,
    Profile = 2,
    Unknown = 0xFF
    #endregion
  }
  public enum MiniviewTHXSetting
  {
    Surround = 0,
    Crystalizer = 1,
    Bass = 2,
    SmartVolume = 3,
    DialogPlus = 4
  }
  /// <summary>
  /// The last member, AllFeaturesList, is 3 and names the union of the three lists before it.
  /// </summary>
  public enum MeltazoFeaturesListType
  {
    PlaybackFeaturesList = 0,
    RecordingFeaturesList,
    DeviceFeaturesList,
    AllFeaturesList
  };

  /// <summary>
  /// Numbering starts at 1, so default(MeltazoGroupID) is 0, which matches no group.
  /// </summary>
  public enum MeltazoGroupID : int
  {
    #region Group items
    THXTruStudioPro = 1,
    SpeakerHeadphone = 2,
    Mixer = 3,
    MicrophoneLineIn = 4,
    Equalizer = 5,
    Karaoke = 6,
    Cinematic = 7,
    JackSetup = 8,
    Advance = 9,
    SimpleSurround = 10,
    EAXReverb = 11,
    ScoutMode = 12,
    EffectsProfile = 13,
    DeviceControlPermission = 14,
    Xena2Control =15,
    SpeakerCalibration=16,
    #endregion
  }

  /// <summary>
  /// CTSliderNone is 0, so a default value means no unit; the remaining six take 1 to 6 in order.
  /// </summary>
  public enum CTSliderValueType
  {
    CTSliderNone = 0,
    CTSliderValuePercentage,
    CTSliderValueHz,
    CTSliderValuedB,
    CTSliderValuePlusdB,
    CTSliderValueDegree,
    CTSliderValueSpeakerDistance
  }

  public enum MixerCtrlDataType
  {
    MasterVolumeCtrl = 0,
    OutVolOfAudioInputCtrl
  }

  /// <summary>
  /// Copying this struct copies the IntPtr values themselves, so two copies refer to the same
  /// underlying handles; nothing here tracks which copy is responsible for them.
  /// </summary>
  public struct MixerCtrlData
  {
    public String EndpointID;
    public String FriendlyName;
    public CTMixerControl MixerSlider;
    public MixerCtrlDataType CtrlDataType;
    public IntPtr CallbackHandle;
    public IntPtr VolumeHandle;
    public IntPtr MuteHandle;
    public IntPtr VolumeChangeHandle;
    public IntPtr MuteChangeHandle;
  }

  /// <summary>
  /// The named values are sparse (0, 1, 4, 6, 15); other numbers still cast to PinSequence but
  /// Enum.IsDefined reports them as false.
  /// </summary>
  public enum PinSequence
  {
    FrontSpk = 0x00,
    CenterSub = 0x01,
    RearSpk = 0x04,
    SideSpk = 0x06,
    HP = 0x0F
  }

  /// <summary>
  /// Only 1 and 15 are named, so default(PinAssociation), 0, is unnamed.
  /// </summary>
  public enum PinAssociation
  {
    Group = 0x1,
    Standalone = 0xF,
  }

  /// <summary>
  /// Sixteen implicit members run from Unknown at 0 through White at 14 and Other at 15.
  /// </summary>
  public enum PinColor
  {
    Unknown,
    Black,
    Grey,
    Blue,
    Green,
    Red,
    Orange,
    Yellow,
    Purple,
    Pink,
    Reserved1,
    Reserved2,
    Reserved3,
    Reserved4,
    White,
    Other
  }

  /// <summary>
  /// Also sixteen implicit members, 0 to 15, with Combination at 11.
  /// </summary>
  public enum PinConnType
  {
    Unknown,
    stmo1of8,
    stmo1of4,
    ATAPIInternal,
    RCA,
    Optical,
    OtherDigital,
    OtherAnalog,
    MultichDIN,
    XLRPro,
    RJ11,
    Combination,
    Other1,
    Other2,
    Other3,
    Other4
  }

  /// <summary>
  /// Sixteen implicit members, from LineOut at 0 to Other at 15; output devices come first, inputs
  /// from LineIn at 8.
  /// </summary>
  public enum PinDefaultDevice
  {
    LineOut,
    Speaker,
    HPOut,
    CD,
    SPDIFOut,
    DigitalOtherOut,
    ModemLineSide,
    ModemHandsetSide,
    LineIn,
    AUX,
    MicIn,
    Telephony,
    SPDIFIn,
    DigitalOtherIn,
    Reserved,
    Other
  }

  /// <summary>
  /// NA is 0 and the rest count up to ATAPI at 9.
  /// </summary>
  public enum PinLocation03
  {
    NA = 0x0,
    Rear,
    Front,
    Left,
    Right,
    Top,
    Bottom,
    RearPanel,
    DriveBay,
    ATAPI
  }

  /// <summary>
  /// Four members, 0 to 3, with External as the zero value.
  /// </summary>
  public enum PinLocation45
  {
    External = 0x0,
    Internal,
    SeperateChassis,
    Other,
  }

  /// <summary>
  /// Four implicit members, Jack at 0 to JackInternal at 3.
  /// </summary>
  public enum PinConnectivity
  {
    Jack,
    NotPhysical,
    FixedIntegrated,
    JackInternal
  }

  /// <summary>
  /// A new or default PinConfig has every field zero: Sequence FrontSpk, Color Unknown, ConnType
  /// Unknown, DefDevice LineOut, Location1 NA, Location2 External, Connectivity Jack, Misc 0, and
  /// DefAssociation 0, which has no name.
  /// </summary>
  public struct PinConfig
  {
    public PinSequence Sequence;
    public PinAssociation DefAssociation;
    public uint Misc;
    public PinColor Color;
    public PinConnType ConnType;
    public PinDefaultDevice DefDevice;
    public PinLocation03 Location1;
    public PinLocation45 Location2;
    public PinConnectivity Connectivity;
  }

  /// <summary>
  /// Pairs a control ID with its effect parameter detail and a string form of that detail.
  /// </summary>
  public unsafe struct HWProfileEffectItem
  {
    public MeltazoControlID MalCtrlID;
    public stEffectsParamDetail ParamDetail;
    public String ParamDetailString;
  }

  /// <summary>
  /// All fields overlap in the same four bytes, so writing one reinterprets the others. Writing
  /// EffectFloat = 1.0f makes EffectInt 0x3F800000 under IEEE 754; on a little-endian machine
  /// EffectByte1 is then 0x00 and EffectByte4 is 0x3F.
  /// </summary>
  [StructLayout(LayoutKind.Explicit)]
  public unsafe struct UnionBytesEffect
  {
    [FieldOffset(0)]
    public byte EffectByte1;
    [FieldOffset(1)]
    public byte EffectByte2;
    [FieldOffset(2)]
    public byte EffectByte3;
    [FieldOffset(3)]
    public byte EffectByte4;
    [FieldOffset(0)]
    public float EffectFloat;
    [FieldOffset(0)]
    public int EffectInt;
  }

  public enum MalLordaVioEventType : int
  {
    PlaybackStarted = 0,        // uEventData is unused
    PlaybackStopped,            // uEventData is unused
    /// <summary>
    /// Unlike its neighbours, PlaybackPaused carries no note on uEventData.
    /// </summary>
    PlaybackPaused,
    PlaybackCompleted,          // uEventData is unused
    PlaybackProgress            // uEventData is position - played time
  }

  /// <summary>
  /// The uint data is interpreted per event type as listed on MalLordaVioEventType.
  /// </summary>
  public delegate void MalLordaVioEventDelegate(MalLordaVioEventType eventType, uint uEventData);
  public delegate void SoundCoreCallbackHandler(string AEndpointID, CTSoundCore._stEventInfo AEventInfo);

  /// <summary>
  /// Seven states numbered 0 to 6 in declaration order, with Closed as the zero and default state.
  /// </summary>
  public enum CTMFPLAYERSTATE : int
  {
    CTMFPLAYERSTATE_Closed = 0,
    CTMFPLAYERSTATE_Ready,
    CTMFPLAYERSTATE_OpenPending,
    CTMFPLAYERSTATE_Started,
    CTMFPLAYERSTATE_Paused,
    CTMFPLAYERSTATE_Stopped,
    CTMFPLAYERSTATE_Closing
  }

  /// <summary>
  /// Based on uint so that Unknown can be 0xFFFFFFFF, the largest uint; the six real messages take
  /// 0 to 5.
  /// </summary>
  public enum CTMFSESSIONPROCMSG : uint
  {
    CTMFSESSIONPROCMSG_MESessionStarted = 0,
    CTMFSESSIONPROCMSG_MESessionEnded,
    CTMFSESSIONPROCMSG_MESessionPaused,
    CTMFSESSIONPROCMSG_MESessionStopped,
    CTMFSESSIONPROCMSG_MESessionClosed,
    CTMFSESSIONPROCMSG_MEAudioSessionVolumeChanged,
    CTMFSESSIONPROCMSG_Unknown = 0xFFFFFFFF
  }

  /// <summary>
  /// Receives a session message plus two int values and returns an int.
  /// </summary>
  public delegate int PFNCTMFSESSIONPROC(CTMFSESSIONPROCMSG msgCTMFSessionProc, int lParam, int lparamUserData);

  /// <summary>
  /// Four implicit values, 0 to 3, with ProfileChanged as the default.
  /// </summary>
  public enum MeltazoProfileStatusID
  {
    ProfileChanged,
    ProfileListChanged,
    ProfileSettingChanged,
    ProfileRestoreDefault,
  }

  /// <summary>
  /// Same shape as the profile status list, numbered 0 to 3 explicitly from ProfileNameChanged.
  /// </summary>
  public enum MeltazoHWProfileStatusID
  {
    ProfileNameChanged=0,
    ProfileAvatarChanged,
    ProfileDetailChanged,
    ProfileSelectedChanged
  }

  /// <summary>
  /// Five states in order, 0 to 4, from SpeakerTestEnable to SpeakerTestEnded.
  /// </summary>
  public enum SpeakerTestStatusID
  {
    SpeakerTestEnable = 0,
    SpeakerTestDisable,
    SpeakerTestReady,
    SpeakerTestStarted,
    SpeakerTestEnded
  }

  public delegate void HideFeatureEventHandler(Object sender, bool done);
  public delegate void ProfileAvatarSelectedEventHandler(Object sender);


  /// <summary>
  /// Standard is 0, so a default value reads as a standard profile.
  /// </summary>
  public enum MeltazoProfileType
  {
    ProfileTypeStandard = 0,
    ProfileTypeCustom
  }

  public struct MeltazoProfileInfo
  {
    public MeltazoProfileType ProfileType;
    public String ProfileFileName;
    public String ProfileId;
    public String DisplayName;
  }

  /// <summary>
  /// The index is unsigned, so it cannot hold -1 as a "no selection" marker; IsDirty is a separate
  /// flag alongside it.
  /// </summary>
  public struct stActiveProfile
  {
    public uint ProfileIndex;
    public bool IsDirty;
  }

  /// <summary>
  /// Movie, Music and Gaming are 1 to 3, while Communication jumps to 0x41 (65) rather than 4.
  /// </summary>
  public enum etProfileCategory : uint
  {
    Movie = 0x1,
    Music = 0x2,
    Gaming = 0x3,
    Communication = 0x41
  }

  /// <summary>
  /// Each of the four subcategory enums numbers its entries 1 to 4, so zero is unnamed in all of
  /// them.
  /// </summary>
  public enum etProfileMovieIndex : uint
  {
    MovieSubCategoryDynamicBoost = 0x1,
    MovieSubCategoryNightMode = 0x2,
    MovieSubCategoryLoudMode = 0x3,
    MovieSubCategoryClearDialog = 0x4
  }

  public enum etProfileMusicIndex : uint
  {
    MusicSubCategoryWarmSound = 0x1,
    MusicSubCategoryVocalPurity = 0x2,
    MusicSubCategoryExplosiveBass = 0x3,
    MusicSubCategorySmartVolume = 0x4
  }

  public enum etProfileGameIndex : uint
  {
    GamingSubCategoryScoutMode = 0x1,
    GamingSubCategoryCinematicAction = 0x2,
    GamingSubCategoryStadiumSurround = 0x3,
    GamingSubCategoryClearComms = 0x4
  }

  public enum etProfileCommIndex : uint
  {
    CommunicationSubCategoryGroupChat = 0x1,
    CommunicationSubCategoryVoiceFocus = 0x2,
    CommunicationSubCategoryVoiceRecognition = 0x3,
    CommunicationSubCategoryVoiceFX = 0x4
  }

  /// <summary>
  /// Avatar IDs line up with category position and subcategory: (position - 1) * 4 + subcategory,
  /// using the order Movie, Music, Gaming, Communication and not the category values. Gaming is
  /// third and ScoutMode is 1, so (3 - 1) * 4 + 1 = 9; Communication VoiceFX gives (4 - 1) * 4 + 4
  /// = 16.
  /// </summary>
  public enum etProfileAvatarID : int
  {
    AvatarIDMovieDynamicBoost = 1,
    AvatarIDMovieNightMode = 2,
    AvatarIDMovieLoudMode = 3,
    AvatarIDMovieClearDialog = 4,
    AvatarIDMusicWarmSound = 5,
    AvatarIDMusicVocalPurity = 6,
    AvatarIDMusicExplosiveBass = 7,
    AvatarIDMusicSmartVolume = 8,
    AvatarIDGamingScoutMode = 9,
    AvatarIDGamingCinematicAction = 10,
    AvatarIDGamingStadiumSurround = 11,
    AvatarIDGamingClearComms = 12,
    AvatarIDCommunicationGroupChat = 13,
    AvatarIDCommunicationVoiceFocus = 14,
    AvatarIDCommunicationVoiceRecognition = 15,
    AvatarIDCommunicationVoiceFX = 16
  }

  /// <summary>
  /// Normal, Iphone and Phone take 0 to 2; NeedExpansion stands apart at 0xF (15).
  /// </summary>
  public enum etHeadphoneExMode
  {
    eHeadphoneExMode_Normal = 0,
    eHeadphoneExMode_Iphone,
    eHeadphoneExMode_Phone,
    eHeadphoneExMode_NeedExpansion = 0xF
  }

  /// <summary>
  /// Each value is a distinct power of two, so locations can be OR-ed, e.g. Front | Rear = 3. There
  /// is no [Flags] attribute, so ToString on 3 gives "3", not a list of names.
  /// </summary>
  public enum etDuplicateJackLocationInfo
  {
    eDuplicateJack_Front = 0x1,
    eDuplicateJack_Rear = 0x2,
    eDuplicateJack_SideLeft = 0x4,
    eDuplicateJack_SideRight = 0x8
  }

  public enum etLineOutConfig
  {
    eLineOutConfig_MultiChannel = 0,              // 0
    eLineOutConfig_StereoDualHP = 1,              // 1
    eLineOutConfig_MultiChannel_Pseudo71 = 2      // 2
  }

  /// <summary>
  /// Two explicit members, 0 and 1; any other number has no name.
  /// </summary>
  public enum etMultiplexOutputs
  {
    eMultiplexOutput_FrontPanel_Headphone = 0,
    eMultiplexOutput_BackPanel_CenterLFE = 1
  }

  public enum etLineMicConfig
  {
    eLineMicConfig_Mic = 0,
    eLineMicConfig_Line
  }

  /// <summary>
  /// Starts at 1, so a zero value names no task.
  /// </summary>
  public enum HotKeyTask : uint
  {
    ScoutModeOn = 1,
    ScoutModeOff = 2
  }

  /// <summary>
  /// Seven explicit values, 0 to 6, mixing panel-specific inputs (0 to 3) with generic ones (4 to
  /// 6).
  /// </summary>
  public enum etMultiplexInputs
  {
    eMultiplexInputs_BackPanel_Mic1 = 0,
    eMultiplexInputs_FrontPanel_Aux = 1,
    eMultiplexInputs_FrontPanel_Microphone = 2,
    eMultiplexInputs_BackPanel_LineIn1 = 3,
    eMultiplexInputs_MicIn = 4,
    eMultiplexInputs_LineIn = 5,
    eMultiplexInputs_Aux = 6
  }

  /// <summary>
  /// None is 0, followed by ten presets from Flat at 1 to Vocal at 10.
  /// </summary>
  public enum etPresetGraphicEQ
  {
    ePresetGraphicEQ_None = 0,
    ePresetGraphicEQ_Flat,
    ePresetGraphicEQ_Acoustic,
    ePresetGraphicEQ_Classical,
    ePresetGraphicEQ_Country,
    ePresetGraphicEQ_Dance,
    ePresetGraphicEQ_Jazz,
    ePresetGraphicEQ_NewAge,
    ePresetGraphicEQ_Pop,
    ePresetGraphicEQ_Rock,
    ePresetGraphicEQ_Vocal
  }

  /// <summary>
  /// Two runs: the implicit standard presets go from None at 0 to Demon at 18, and the OEM run
  /// restarts at 100, reaching Strangeaccent5 at 117. Numbers 19 to 99 have no names, so a test of
  /// value &gt;= 100 separates the runs.
  /// </summary>
  public enum etPresetVoiceFX
  {
    ePresetVoiceFX_None = 0,
    ePresetVoiceFX_Neutral,
    ePresetVoiceFX_Female2Male,
    ePresetVoiceFX_Male2Female,
    ePresetVoiceFX_ScrappyKid,
    ePresetVoiceFX_Elderly,
    ePresetVoiceFX_Orc,
    ePresetVoiceFX_Elf,
    ePresetVoiceFX_Dwarf,
    ePresetVoiceFX_AlienBrute,
    ePresetVoiceFX_AlienInfiltrator,
    ePresetVoiceFX_Robot,
    ePresetVoiceFX_Marine,
    ePresetVoiceFX_Emo,
    ePresetVoiceFX_Unstable,
    ePresetVoiceFX_FromUpNorth,
    ePresetVoiceFX_DeepVoice,
    ePresetVoiceFX_Munchkin,
    ePresetVoiceFX_Demon,
    ePresetVoiceFX_OEM_DeepVoice = 100,  //  OEM Preset Enum. 
    ePresetVoiceFX_OEM_Depressed,
    ePresetVoiceFX_OEM_Distressed,
    ePresetVoiceFX_OEM_Ducky,
    ePresetVoiceFX_OEM_Emotional,
    ePresetVoiceFX_OEM_Excited,
    ePresetVoiceFX_OEM_Femaletomale,
    ePresetVoiceFX_OEM_Kid,
    ePresetVoiceFX_OEM_Maletofemale,
    ePresetVoiceFX_OEM_Munchkin,
    ePresetVoiceFX_OEM_Nasal,
    ePresetVoiceFX_OEM_OldVoice,
    ePresetVoiceFX_OEM_Robot,
    ePresetVoiceFX_OEM_Strangeaccent1,
    ePresetVoiceFX_OEM_Strangeaccent2,
    ePresetVoiceFX_OEM_Strangeaccent3,
    ePresetVoiceFX_OEM_Strangeaccent4,
    ePresetVoiceFX_OEM_Strangeaccent5
  }

  /// <summary>
  /// None is 0 and the eight room presets take 1 to 8.
  /// </summary>
  public enum etPresetEAX3
  {
    ePresetEAX3_None = 0,
    ePresetEAX3_Amphitheater,
    ePresetEAX3_JazzClub,
    ePresetEAX3_OperaHall,
    ePresetEAX3_OrchestraPit,
    ePresetEAX3_RecitalHall,
    ePresetEAX3_RoyalHall,
    ePresetEAX3_StoneHall,
    ePresetEAX3_Theater
  }

  /// <summary>
  /// Standard is 0, so a default value reads as standard.
  /// </summary>
  public enum etPresetType
  {
    ePresetType_Standard = 0,
    ePresetType_Custom
  }

  public enum etVIPInputSource
  {
    /// <summary>
    /// Zero means no source is selected.
    /// </summary>
    eVIPInputSource_None = 0,
    eVIPInputSource_LineMic1 = 1,       // work in line mode only
    eVIPInputSource_LineMic2 = 2        // work in line mode only

  }

  /// <summary>
  /// Three consecutive values, 149 to 151, with GlobalModuleEnd directly after the playback entry.
  /// </summary>
  public enum etCommonModule
  {
    eSC_ModuleVIPMgr = 149,
    eSC_ModulePlaybackMgr = 150,
    eSC_GlobalModuleEnd = 151
  }


  /// <summary>
  /// Command indices are explicit and consecutive from 0 to 25; the preset command alone sits at
  /// 255, outside that run.
  /// </summary>
  public enum etModuleCommandPlay
  {
    //////////////////////////////////////////////////////////////////////////////////////////
    eSC_ModPlayMgr_CMSS3DEnable = 0,							// CMSS-3D Enable
    /// <summary>
    /// Each feature group takes a small run of indices, with its enable flag and level or mode
    /// values next to each other.
    /// </summary>
    eSC_ModPlayMgr_CMSS3DImmersion = 1,							// CMSS-3D Immersion

    //////////////////////////////////////////////////////////////////////////////////////////
    eSC_ModPlayMgr_DialogPlusEnable = 2,						// Dialog Plus Enable
    eSC_ModPlayMgr_DialogPlusStrength = 3,						// Dialog Plus Strength

    //////////////////////////////////////////////////////////////////////////////////////////
    eSC_ModPlayMgr_SVMEnable = 4,								// SVM Enable
    eSC_ModPlayMgr_SVMStrength = 5,								// SVM Strength
    eSC_ModPlayMgr_SVMMode = 6,								// SVM Mode

    //////////////////////////////////////////////////////////////////////////////////////////
    eSC_ModPlayMgr_CrystalizerEnable = 7,						// Crystalizer Enable
    eSC_ModPlayMgr_CrystalizerLevel = 8,						// Crystalizer Level

    //////////////////////////////////////////////////////////////////////////////////////////
    eSC_ModPlayMgr_GraphicEQEnable = 9,							// Graphic EQ Enable
    eSC_ModPlayMgr_GraphicEQPreampGain = 10,					// Graphic EQ Preamp Gain
    /// <summary>
    /// The ten band gains are 11 to 20, so band n has index 11 + n; Band4 is 15.
    /// </summary>
    eSC_ModPlayMgr_GraphicEQBand0Gain = 11,						// Graphic EQ Band0 (31Hz) Gain 
    eSC_ModPlayMgr_GraphicEQBand1Gain = 12,						// Graphic EQ Band1 (63Hz) Gain 
    eSC_ModPlayMgr_GraphicEQBand2Gain = 13,						// Graphic EQ Band2 (125Hz) Gain 
    eSC_ModPlayMgr_GraphicEQBand3Gain = 14,						// Graphic EQ Band3 (250Hz) Gain 
    eSC_ModPlayMgr_GraphicEQBand4Gain = 15,						// Graphic EQ Band4 (500Hz) Gain 
    eSC_ModPlayMgr_GraphicEQBand5Gain = 16,						// Graphic EQ Band5 (1KHz) Gain 
    eSC_ModPlayMgr_GraphicEQBand6Gain = 17,						// Graphic EQ Band6 (2KHz) Gain 
    eSC_ModPlayMgr_GraphicEQBand7Gain = 18,						// Graphic EQ Band7 (4KHz) Gain 
    eSC_ModPlayMgr_GraphicEQBand8Gain = 19,						// Graphic EQ Band8 (8KHz) Gain 
    eSC_ModPlayMgr_GraphicEQBand9Gain = 20,						// Graphic EQ Band9 (16KHz) Gain 

    //////////////////////////////////////////////////////////////////////////////////////////
    eSC_ModPlayMgr_BassMgtEnable = 21,							// Bass Mgt Enable
    eSC_ModPlayMgr_BassMgtCrossoverFreq = 22,					// Bass Mgt Crossover Frequency

    //////////////////////////////////////////////////////////////////////////////////////////
    eSC_ModPlayMgr_XBassCrossoverFreq = 23,						// XBASS Crossover Frequency
    eSC_ModPlayMgr_XBassEnable = 24,							// XBASS Enable
    eSC_ModPlayMgr_XBassStrength = 25,							// XBASS Strength

    //////////////////////////////////////////////////////////////////////////////////////////
    eSC_ModPlayMgr_GraphicEQPreset = 255						// Graphic EQ Preset
  }


  /// <summary>
  /// Indices 0 to 18 are consecutive and cover echo cancellation, noise reduction, beam forming and
  /// voice effects; the volume pair then jumps to 44 and 45, and the preset command is 255.
  /// </summary>
  public enum etModuleCommandVIP
  {
    // THX Requirement.
    // AEC Task.
    eSC_ModVIPMgr_AECEnable = 0,									//	AEC Enable
    eSC_ModVIPMgr_AECRefDelayMs = 1,								//	AEC Reference Delay. in ms.
    eSC_ModVIPMgr_AECSysRefDelayMs = 2,								//	AEC System Reference Delay. in ms.
    eSC_ModVIPMgr_AECAutoRefDelayEnable = 3,                        //    Auto measure the totoal latency from system. 
    // Noise Reduction Task.
    eSC_ModVIPMgr_NoiseRedEnable = 4,								//	Noise Reduction Enable
    eSC_ModVIPMgr_NoiseRedStrength = 5,								//	Noise Reduction Level, Strength >= 0 and <= 1. 
    // MicBeamPlus.
    eSC_ModVIPMgr_MicBeamPlusEnable = 6,							//	MicBeam Plus Enable
    eSC_ModVIPMgr_MicBeamPlusMicDistance = 7,						//	MicBeam Plus Mic Distance
    eSC_ModVIPMgr_MicBeamPlusWedgeAngle = 8,						//	MicBeam Plus Wedge Angle
    eSC_ModVIPMgr_MicBeamPlusSourceAngle = 9,						//	MicBeam Plus Source Angle
    // VoiceFx
    eSC_ModVIPMgr_VoiceFXEnable = 10,								//	Voice Fx Enable
    eSC_ModVIPMgr_VoiceFXFormant1Freq = 11,						//	Voice Fx Formant1 Freq
    eSC_ModVIPMgr_VoiceFXFormant2Freq = 12,						//	Voice Fx Formant2 Freq
    eSC_ModVIPMgr_VoiceFXFormant3Freq = 13,						//	Voice Fx Formant3 Freq
    eSC_ModVIPMgr_VoiceFXPitchMod = 14,							//	Voice Fx Pitch Mod.
    eSC_ModVIPMgr_VoiceFXEnvelopeMod = 15,						//	Voice Fx Envelope Mod.
    eSC_ModVIPMgr_VoiceFXPitchVar = 16,							//	Voice Fx Pitch Variation.
    eSC_ModVIPMgr_VoiceFXQuiverDepth = 17,						//	Voice Fx Quiver Variation.
    eSC_ModVIPMgr_VoiceFXContourDepth = 18,						//	Voice Fx Contour Variation.

    /// <summary>
    /// 19 to 43 are unnamed here, so these two cannot be reached by counting on from the voice
    /// effect entries.
    /// </summary>
    eSC_ModVIPMgr_SVMEnable				= 44,
    eSC_ModVIPMgr_SVMStrength			= 45,
    eSC_ModVIPMgr_VoiceFXPreset = 255
  }

  //Dynamix
  public enum THX_DynamX_SVM_MODE
  {
    /// <summary>
    /// Three modes, 0 to 2, with Normal as the zero value.
    /// </summary>
    THX_DynamX_SVM_MODE_NORMAL = 0x0,
    THX_DynamX_SVM_MODE_LOUD,
    THX_DynamX_SVM_MODE_NIGHT
  }
 

  //DolbyDigital DynamicRange
  public enum Mode_DolbyDigital_DynamicRange
  {
    /// <summary>
    /// Numbering starts at 1, so default(Mode_DolbyDigital_DynamicRange), 0, names no mode.
    /// </summary>
    DOLBYDIGITAL_DYNAMICRANGE_MODE_FULL = 1,
    DOLBYDIGITAL_DYNAMICRANGE_MODE_NORMAL = 2,
    DOLBYDIGITAL_DYNAMICRANGE_MODE_NIGHT = 3
  }
  //DolbyDigital
  public enum Mode_DolbyDigital_DolbyPrologic
  {
    /// <summary>
    /// Off is 0, so a default value means the setting is off; Auto is 2.
    /// </summary>
    DOLBYDIGITAL_PROLOGIC_CFG_OFF = 0,
    DOLBYDIGITAL_PROLOGIC_CFG_ON = 1,
    DOLBYDIGITAL_PROLOGIC_CFG_AUTO = 2
  }

  /// <summary>
  /// Two members, with None at 0 and Flat at 1.
  /// </summary>
  public enum ePresetMicEQ
  {
    ePresetMicEQ_None = 0,
    ePresetMicEQ_Flat
  }

}
