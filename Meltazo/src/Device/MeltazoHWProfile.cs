/*
 * Keeps a cached list of the device's sound profiles read through a sound core object, tracks
 * which one is active, and raises a status event when the selection, a profile's details or its
 * avatar image changes. InitializeProfileList comes first: it stores the core object, refills the
 * list and then asks the core for the active index. Effect details for a profile load lazily
 * through InitializeHWProfile and are marked stale by UpdateHWProfileInfo, which acts only when
 * the endpoint ID matches the stored core object's. Select, save and restore just send the
 * profile's index to the core and leave the cached list alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Meltazo
{

    /// <summary>
    /// Control for SBX Profile Slot
    /// </summary>
    public class MeltazoHWProfile
    {
        /// <summary>
        /// Set by InitializeProfileList, even to null. While it is null, the active index falls
        /// back to -1, InitializeHWProfile loads nothing, and select, save and restore return
        /// false.
        /// </summary>
        private SoundCoreObject SndCoreObject = null;

        /// <summary>
        /// Created once in the constructor and only cleared or appended to afterwards, so it is
        /// never null. Entries are appended in device order, and an entry whose info read fails is
        /// left out. The active index from the device is used directly as a position in this list.
        /// </summary>
        private List<HWProfileObject> HWProfileList = null;

        /// <summary>
        /// Raised through CallMeltazoHWProfileStatusChanged with a status ID and a profile index,
        /// which is -1 when no profile is selected.
        /// </summary>
        public event MeltazoHWProfileStatusChangedEventHandler<MeltazoHWProfileStatusID> MeltazoHWProfileStatusChanged;

        private Boolean UpdateCallbackForTHXSurround = true;

        /// <summary>
        /// -1 means no selection. The public properties treat any value outside the list's range as
        /// no selection.
        /// </summary>
        private int _currenthwprofileindex = -1;

        /// <summary>
        /// Property to access the profile info selected
        /// </summary>
        public HWProfileObject CurrentHWProfile
        {
            get
            {
                // The range check covers -1 and also an active index beyond the cached list. For
                // example, index 5 with 3 cached entries gives null rather than an exception.
                if ((CurrentHWProfileIndex >= 0) && (CurrentHWProfileIndex < HWProfileList.Count))
                {
                    return HWProfileList[CurrentHWProfileIndex];
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Property to access the profile name selected
        /// </summary>
        public String CurrentHWProfileName
        {
            get 
            {
                if ((CurrentHWProfileIndex >= 0) && (CurrentHWProfileIndex < HWProfileList.Count))
                {
                    // The display name is not stored on the profile object; it is built each time
                    // from the main and sub IDs.
                    UInt32 lMainProfileID = HWProfileList[CurrentHWProfileIndex].MainIndex;
                    UInt32 lSubProfileID = HWProfileList[CurrentHWProfileIndex].SubIndex;
                    return MeltazoHWProfileUtil.GetHWProfileName(lMainProfileID, lSubProfileID);
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Property to get the avatar of profile selected
        /// </summary>
        public ImageSource CurrentHWProfileAvatar
        {
            get
            {
                // The image also depends on the master switch, which is read at the moment of the
                // call, so two reads can return different images with the same index.
                if ((CurrentHWProfileIndex >= 0) && (CurrentHWProfileIndex < HWProfileList.Count))
                    return GetHWProfileAvatarImageSource( HWProfileList[CurrentHWProfileIndex].AvatarID);
                else
                    return null;
            }
        }

        /// <summary>
        /// Method for get the SBCore control object
        /// </summary>
        /// <returns></returns>
        public SoundCoreObject GetSoundCoreObject()
        {
            return SndCoreObject;
        }

        /// <summary>
        /// Private, so the selection changes only through UpdateCurrentHWProfileIndex or the -1
        /// fallbacks in InitializeProfileList.
        /// </summary>
        private int CurrentHWProfileIndex
        {
            get
            {
                return _currenthwprofileindex;
            }

            set
            {
                // The event fires only on a real change; assigning the same value again notifies
                // nobody.
                if (_currenthwprofileindex != value)
                {
                    _currenthwprofileindex = value;

                    CallMeltazoHWProfileStatusChanged(MeltazoHWProfileStatusID.ProfileSelectedChanged, _currenthwprofileindex);
                }
            }
        }

        /// <summary>
        /// Constructor for MeltazoHWProfile object
        /// </summary>
        public MeltazoHWProfile()
        {
            // Creating the list here lets the properties and update handlers run before
            // InitializeProfileList without a null list.
            HWProfileList = new List<HWProfileObject>();
        }

        /// <summary>
        /// Initialize of the profile object with SBCore control object
        /// </summary>
        /// <param name="ASndCoreCtrl"></param>
        public void InitializeProfileList(SoundCoreObject ASndCoreCtrl)
        {
            SndCoreObject = ASndCoreCtrl;
            // The list is cleared before any checks, so a missing core, a refused permission or a
            // failed count read all leave an empty list instead of stale entries.
            HWProfileList.Clear();

            // Without device control permission nothing is read and the selection drops to -1.
            if ((ASndCoreCtrl != null) && ASndCoreCtrl.DeviceControlPermitted)
            {
                UInt32 lProfileNum;

                if (ASndCoreCtrl.GetParamInt(MeltazoControlID.ProfileNum, out lProfileNum))
                {
                    // A count of 0 gives an empty list, but the active index is still queried
                    // afterwards.
                    for (int i = 0; i < lProfileNum; i++)
                    {
                        stProfileInfo lProfileInfo = new stProfileInfo();
                        // ProfileIndex is the input for the query; the core fills the other fields
                        // through the ref struct.
                        lProfileInfo.ProfileIndex = (UInt32)i;
                        if (ASndCoreCtrl.GetProfileInfo(MeltazoControlID.ProfileInfo, ref lProfileInfo))
                        {
                            HWProfileObject lHWProfile = new HWProfileObject();
                            lHWProfile.ProfileIndex = lProfileInfo.ProfileIndex;
                            lHWProfile.MainIndex = lProfileInfo.ProfileMainID;
                            lHWProfile.SubIndex = lProfileInfo.ProfileSubID;
                            lHWProfile.IsFactoryDefault = lProfileInfo.IsDefault;
                            lHWProfile.IsCustomizable = lProfileInfo.IsCustomizable;

                            stProfileAvatarID lProfileAvatarID = new stProfileAvatarID();
                            // The avatar is read with its own struct. If that read fails, the
                            // profile is still added, keeping the object's own AvatarID value.
                            lProfileAvatarID.index = (UInt32)i;
                            if (ASndCoreCtrl.GetProfileAvatarID(MeltazoControlID.ProfileAvatarID, ref lProfileAvatarID))
                            {
                                lHWProfile.AvatarID = lProfileAvatarID.AvatarID;
                            }

                            //lastly
                            HWProfileList.Add(lHWProfile);
                        }
                    } // for loop

                    // The active index is read only after the list is filled, so the range checks
                    // in the properties see the new entries.
                    UpdateCurrentHWProfileIndex();
                }
                else
                    CurrentHWProfileIndex = -1;
            }
            else
                CurrentHWProfileIndex = -1;
        }

        /// <summary>
        /// Reads the active profile index from the core. Having no core, or a failed read, gives
        /// -1.
        /// </summary>
        public void UpdateCurrentHWProfileIndex()
        {
            if (SndCoreObject != null)
            {
                stActiveProfile lProfile = new stActiveProfile();
                if (SndCoreObject.GetActiveProfile(MeltazoControlID.ProfileActive, ref lProfile))
                {
                    CurrentHWProfileIndex = (int)lProfile.ProfileIndex;
                }
                else
                    CurrentHWProfileIndex = -1;
            }
            else
                CurrentHWProfileIndex = -1;

            // This explicit call tells listeners the selection even when the index is unchanged,
            // because the setter raises nothing in that case.
            CallMeltazoHWProfileStatusChanged(MeltazoHWProfileStatusID.ProfileSelectedChanged, CurrentHWProfileIndex);
        }

        /// <summary>
        /// Marks a cached profile stale so the next InitializeHWProfile fetches its effects again.
        /// An index outside the list is ignored, and no event is raised for it.
        /// </summary>
        private void ResetHWProfileIndex(int AProfileIndex)
        {
            if ((AProfileIndex >= 0) && (AProfileIndex < HWProfileList.Count))
            {
                HWProfileList[AProfileIndex].HasInitialized = false;

                CallMeltazoHWProfileStatusChanged(MeltazoHWProfileStatusID.ProfileDetailChanged, AProfileIndex);
            }
        }

        /// <summary>
        /// public method for get profile object collection
        /// </summary>
        /// <returns></returns>
        public List<HWProfileObject> GetHWProfileList()
        {
            // Returns the live list rather than a copy, so callers see later clears and refills.
            return HWProfileList;
        }

        private void CallMeltazoHWProfileStatusChanged(MeltazoHWProfileStatusID AID, int AProfileIndex)
        {
            // With no subscribers the event field is null, so it is checked before the call.
            if (MeltazoHWProfileStatusChanged != null)
                MeltazoHWProfileStatusChanged(this, AID, AProfileIndex);
        }

        public void PauseUpdateForTHXSurround(Boolean AEnable)
        {
            UpdateCallbackForTHXSurround = AEnable;
        }

        /// <summary>
        /// public method for initializing the profile info selected
        /// </summary>
        /// <param name="AHWProfile"></param>
        /// <returns></returns>
        public Boolean InitializeHWProfile(HWProfileObject AHWProfile)
        {
            // Returns true only when the profile's effects are cached. A profile that is already
            // loaded returns true at once, without contacting the core.
            if (AHWProfile == null)
                return false;

            if (!AHWProfile.HasInitialized)
            {
                // The list is cleared before the core check, so with no core the effect list ends
                // up empty and false is returned.
                AHWProfile.EffectItemList.Clear();
                if (SndCoreObject != null)
                {
                    List<stEffectsParamDetail> lEffectParamDetailCollection = new List<stEffectsParamDetail>();
                    // The core fills the collection passed in. If it comes back empty, the profile
                    // is still marked loaded and is not fetched again until it is marked stale.
                    SndCoreObject.GetProfileEffectList(MeltazoControlID.ProfileDetail, AHWProfile.ProfileIndex, lEffectParamDetailCollection);

                    for (int i = 0; i < lEffectParamDetailCollection.Count; i++)
                    {
                        // Each pair of effect ID and parameter ID is translated to a control ID.
                        // Pairs that map to Invalid are dropped, so the cached effects hold only
                        // known controls.
                        MeltazoControlID lMeltazoEffectID = GetEffectMeltazoID(lEffectParamDetailCollection[i].ProfileEffectID, lEffectParamDetailCollection[i].ProfileEffectParamID);
                        if (lMeltazoEffectID != MeltazoControlID.Invalid)
                            AHWProfile.AddHWProfileEffect(lMeltazoEffectID, lEffectParamDetailCollection[i]);
                    }

                    AHWProfile.HasInitialized = true;
                }
            }

            return AHWProfile.HasInitialized;
        }

        /// <summary>
        /// Requests for another endpoint are ignored. A matching request rebuilds the whole list,
        /// which discards every cached effect detail and reloads the active index.
        /// </summary>
        public void HandleFeatureRequery(String AEndpointID)
        {
            if (SndCoreObject != null)
            {
                if (SndCoreObject.EndpointID != AEndpointID)
                    return;

                InitializeProfileList(SndCoreObject);
            }
        }

        /// <summary>
        /// Dispatches a change notification for the matching endpoint. AProfileIndex is used only
        /// by the detail and restore cases, and control IDs not listed are ignored.
        /// </summary>
        public void UpdateHWProfileInfo(MeltazoControlID AID, UInt32 AProfileIndex, String AEndpointID)
        {
            if (SndCoreObject != null)
            {
                if (SndCoreObject.EndpointID != AEndpointID)
                    return;

                switch (AID)
                {
                    case MeltazoControlID.SBXMasterOnOff:
                        UpdateCurrentAvatarMasterOnOff();
                        break;
                    case MeltazoControlID.EqualizerRemovePreset:
                        UpdateHWProfileForEqualizerRemovePreset();
                        break;
                    case MeltazoControlID.EqualizerSavePreset:
                        UpdateHWProfileForEqualizerSavePreset();
                        break;
                    case MeltazoControlID.ProfileActive:
                        UpdateCurrentHWProfileIndex();
                        break;
                    case MeltazoControlID.ProfileDetail:
                    case MeltazoControlID.ProfileRestore:
                        // In an unchecked context, a UInt32 above Int32.MaxValue becomes negative
                        // here. For example, 0xFFFFFFFF becomes -1, which fails the range check in
                        // ResetHWProfileIndex.
                        ResetHWProfileIndex((int)AProfileIndex);
                        break;
                }
            }
        }

        /// <summary>
        /// Only profiles already loaded are checked, because unloaded ones fetch fresh data anyway.
        /// A loaded profile whose active equalizer preset reads as "12" is marked stale, while one
        /// reading "3" keeps its cache.
        /// </summary>
        private void UpdateHWProfileForEqualizerRemovePreset()
        {
            for (int i = 0; i < HWProfileList.Count; i++)
            {
                if (HWProfileList[i].HasInitialized)
                {
                    String lProfileValue = "";
                    if (HWProfileList[i].GetHWProfileEffectValueAsString(MeltazoControlID.EqualizerActivePreset, ref lProfileValue))
                    {
                        int lActivePresetNumber = Util.ConvertStringToInt(lProfileValue);

                        // We need to compare to number 10 since that is when users have added custom presets and removed one of them.
                        // 1st Problem: We don't whether a user has removed one of custom presets or not.
                        // 2nd Problem: So simply we force all profiles to refetch data each time whether remove or not.
                        if (lActivePresetNumber > 10)
                        {
                            // We don't need usually refetch in ProfileDetail effect. SBCore should notify the change whether current profile is updated or not.
                            HWProfileList[i].HasInitialized = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same scan as the remove case, but a preset number of 0 also marks the profile stale. For
        /// example, "0" or "11" invalidate the cache, while "5" keeps it.
        /// </summary>
        private void UpdateHWProfileForEqualizerSavePreset()
        {
            for (int i = 0; i < HWProfileList.Count; i++)
            {
                if (HWProfileList[i].HasInitialized)
                {
                    String lProfileValue = "";
                    if (HWProfileList[i].GetHWProfileEffectValueAsString(MeltazoControlID.EqualizerActivePreset, ref lProfileValue))
                    {
                        int lActivePresetNumber = Util.ConvertStringToInt(lProfileValue);

                        // We need to compare to number 10 since that is when users have added custom presets and removed one of them.
                        if ((lActivePresetNumber == 0) || (lActivePresetNumber > 10))
                        {
                            HWProfileList[i].HasInitialized = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the avatar image depends on the master switch, and GetHWProfileAvatarImageSource
        /// reads the switch on each call, so a notification is all that is needed. It is sent with
        /// the current index even when that index is -1.
        /// </summary>
        private void UpdateCurrentAvatarMasterOnOff()
        {
            CallMeltazoHWProfileStatusChanged(MeltazoHWProfileStatusID.ProfileAvatarChanged, _currenthwprofileindex);
        }

        /// <summary>
        /// Method for selecting the profile
        /// </summary>
        /// <param name="AHWProfile"></param>
        /// <returns></returns>
        public Boolean SelectHWProfile(HWProfileObject AHWProfile) // select a profile by loading it
        {
            // The result is the core's answer to the load request. The cached selection changes
            // only when UpdateCurrentHWProfileIndex runs, for example through a ProfileActive
            // notification to UpdateHWProfileInfo.
            if (AHWProfile == null)
                return false;

            if (SndCoreObject != null)
            {
                return SndCoreObject.SetParamInt(MeltazoControlID.ProfileLoad, AHWProfile.ProfileIndex);
            }

            return false;
        }

        /// <summary>
        /// Method for saving the profile
        /// </summary>
        /// <param name="AHWProfile"></param>
        /// <returns></returns>
        public Boolean SaveHWProfile(HWProfileObject AHWProfile) // save a profile
        {
            if (AHWProfile == null)
                return false;

            if (SndCoreObject != null)
            {
                // Sends only the profile's index; the cached effect details are left as they are.
                return SndCoreObject.SetParamInt(MeltazoControlID.ProfileSave, AHWProfile.ProfileIndex);
            }

            return false;
        }

        /// <summary>
        /// Method for restoring the profile
        /// </summary>
        /// <param name="AHWProfile"></param>
        /// <returns></returns>
        public Boolean RestoreHWProfile(HWProfileObject AHWProfile) // restore the profile to what recorded
        {
            if (AHWProfile == null)
                return false;

            if (SndCoreObject != null)
            {
                // The cached details are not reset here. A ProfileRestore notification to
                // UpdateHWProfileInfo marks the profile stale.
                return SndCoreObject.SetParamInt(MeltazoControlID.ProfileRestore, AHWProfile.ProfileIndex);
            }

            return false;
        }

        /// <summary>
        /// Maps a device pair of effect group and effect ID to a control ID. Only the surround
        /// group and the voice group are handled. For example, VoiceFXGroup with
        /// ReverberationEnable maps to MicNoiseEnable.
        /// </summary>
        private MeltazoControlID GetEffectMeltazoID(UInt32 AGroupID, UInt32 AEffectID)
        {
            if (AGroupID == (UInt32)SBXEffectGroup.SurroundGroup)
            {
                switch (AEffectID)
                {
                    case (UInt32)SBXSurroundEffect.SurroundEnable:
                        return MeltazoControlID.THXSurroundEnable;

                    case (UInt32)SBXSurroundEffect.SurroundLevel:
                        return MeltazoControlID.THXSurroundValue;

                    case (UInt32)SBXSurroundEffect.SpeechClarityEnable:
                        return MeltazoControlID.THXDlgPlusEnable;

                    case (UInt32)SBXSurroundEffect.SpeechClarityLevel:
                        return MeltazoControlID.THXDlgPlusValue;

                    case (UInt32)SBXSurroundEffect.VolumeLevelerEnable:
                        return MeltazoControlID.THXSmrtVolEnable;

                    case (UInt32)SBXSurroundEffect.VolumeLevelerLevel:
                        return MeltazoControlID.THXSmrtVolValue;

                    case (UInt32)SBXSurroundEffect.VolumeLevelerMode:
                        return MeltazoControlID.THXSmrtVolMode;

                    case (UInt32)SBXSurroundEffect.DynamicEQEnable:
                        return MeltazoControlID.THXCrystalEnable;

                    case (UInt32)SBXSurroundEffect.DynamicEQLevel:
                        return MeltazoControlID.THXCrystalValue;

                    case (UInt32)SBXSurroundEffect.EQEnable:
                        return MeltazoControlID.EqualizerEnable;

                    case (UInt32)SBXSurroundEffect.EQLevel:
                        return MeltazoControlID.EqualizerPreamp;

                    case (UInt32)SBXSurroundEffect.EQStage1:
                        return MeltazoControlID.EqualizerBand1;

                    case (UInt32)SBXSurroundEffect.EQStage2:
                        return MeltazoControlID.EqualizerBand2;

                    case (UInt32)SBXSurroundEffect.EQStage3:
                        return MeltazoControlID.EqualizerBand3;

                    case (UInt32)SBXSurroundEffect.EQStage4:
                        return MeltazoControlID.EqualizerBand4;

                    case (UInt32)SBXSurroundEffect.EQStage5:
                        return MeltazoControlID.EqualizerBand5;

                    case (UInt32)SBXSurroundEffect.EQStage6:
                        return MeltazoControlID.EqualizerBand6;

                    case (UInt32)SBXSurroundEffect.EQStage7:
                        return MeltazoControlID.EqualizerBand7;

                    case (UInt32)SBXSurroundEffect.EQStage8:
                        return MeltazoControlID.EqualizerBand8;

                    case (UInt32)SBXSurroundEffect.EQStage9:
                        return MeltazoControlID.EqualizerBand9;

                    case (UInt32)SBXSurroundEffect.EQStage10:
                        return MeltazoControlID.EqualizerBand10;

                    case (UInt32)SBXSurroundEffect.ChannelManagementEnable:
                        return MeltazoControlID.SpkSwfMgtEnable;

                    case (UInt32)SBXSurroundEffect.ChannelManagementLevel:
                        return MeltazoControlID.SpkSwfMgtFreqValue;

                    case (UInt32)SBXSurroundEffect.BassFreqLevel:
                        return MeltazoControlID.THXBassFreqValue;

                    case (UInt32)SBXSurroundEffect.BassEnable:
                        return MeltazoControlID.THXBassEnable;

                    case (UInt32)SBXSurroundEffect.BassLevel:
                        return MeltazoControlID.THXBassValue;

                    case (UInt32)SBXSurroundEffect.DetailActiveEQPreset:
                        return MeltazoControlID.EqualizerActivePreset;
                }
            }
            else if (AGroupID == (UInt32)SBXEffectGroup.VoiceFXGroup)
            {
                switch (AEffectID)
                {
                    case (UInt32)SBXVoiceFXEffect.EchoCancelEnable:
                        return MeltazoControlID.MicEchoEnable;

                    case (UInt32)SBXVoiceFXEffect.ReverberationEnable:
                        return MeltazoControlID.MicNoiseEnable;

                    case (UInt32)SBXVoiceFXEffect.FocusEnable:
                        return MeltazoControlID.MicVoiceFcsEnable;

                    case (UInt32)SBXVoiceFXEffect.FocusLevel:
                        return MeltazoControlID.MicVoiceFcsValue;

                    case (UInt32)SBXVoiceFXEffect.VoiceFXEnable:
                        return MeltazoControlID.MicVoiceFXEnable;

                    case (UInt32)SBXVoiceFXEffect.SmartVolumeEnable:
                        return MeltazoControlID.MicSmrtVolEnable;

                    case (UInt32)SBXVoiceFXEffect.SmartVolumeLevel:
                        return MeltazoControlID.MicSmrtVolValue;

                    case (UInt32)SBXVoiceFXEffect.DetailActiveVoiceFXPreset:
                        return MeltazoControlID.MicVoiceFXActivePreset;
                }
            }

            // Reached for an unknown group, or for an effect ID not listed in its group's switch.
            return MeltazoControlID.Invalid;
        }

        /// <summary>
        /// Defaults to on when there is no core, when the parameter does not validate, or when the
        /// read fails, so the "Over" images are used in those cases.
        /// </summary>
        private Boolean IsSBXMasterOn()
        {
            Boolean lIsSBXMasterOn = true;

            if (SndCoreObject != null)
            {
                if (SndCoreObject.ValidateParamInfo(MeltazoControlID.SBXMasterOnOff))
                {
                    Boolean bIsOn;

                    if (SndCoreObject.GetParamBool(MeltazoControlID.SBXMasterOnOff, out bIsOn))
                    {
                        lIsSBXMasterOn = bIsOn;
                    }
                }
            }

            return lIsSBXMasterOn;
        }

        /// <summary>
        /// Both tables cover the same avatar IDs: "Over" resources when the master switch reads on,
        /// "DisabledSelected" resources otherwise. Unknown IDs fall back to the default image in
        /// both. A new avatar needs an entry in each table and matching resource keys.
        /// </summary>
        private ImageSource GetHWProfileAvatarImageSource(int AAvatarID)
        {
            if (IsSBXMasterOn())
            {
                switch (AAvatarID)
                {
                    //Meltazo_Avatars_Over
                    case ((int)HWProfileAvatarID.AvatarIndexHD665Dynamic):                      
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarDynamicBoostOver");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Equalizer):                       
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarVolumeEqualizerOver");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Amplifier):                     
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarVolumeAmplifierOver");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Clear):                        
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarClearDialogOver");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Warm):                       
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarWarmSoundOver");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Vocal):                      
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarVocalPurityOver");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Booming):                      
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarBoomingBassOver");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Adaptive):                       
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarAdaptiveVolumeOver");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665PostionalAudio):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarPositionalAudioOver");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Cinematic):                 
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarCinematicActionOver");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Stadium):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarStadiumSurroundOver");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665ClearComms):            
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarClearCommsOver");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665GamingComms): 
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarVoiceCallOver");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665NoiseElimination):                      
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarNoiseEliminationOver");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Speech):                    
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarSpeechToTextOver");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665MorphVoice):               
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarVoiceMorphOver");

                    default:
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarDefault");
                }
            }
            else
            {
                switch (AAvatarID)
                {
                    //Meltazo_Avatars_disable_selcted
                    case ((int)HWProfileAvatarID.AvatarIndexHD665Dynamic):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarDynamicBoostDisabledSelected");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Equalizer):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarVolumeEqualizerDisabledSelected");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Amplifier):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarVolumeAmplifierDisabledSelected");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Clear):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarClearDialogDisabledSelected");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Warm):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarWarmSoundDisabledSelected");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Vocal):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarVocalPurityDisabledSelected");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Booming):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarBoomingBassDisabledSelected");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Adaptive):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarAdaptiveVolumeDisabledSelected");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665PostionalAudio):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarPositionalAudioDisabledSelected");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Cinematic):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarCinematicActionDisabledSelected");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Stadium):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarStadiumSurroundDisabledSelected");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665ClearComms):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarClearCommsDisabledSelected");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665GamingComms):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarVoiceCallDisabledSelected");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665NoiseElimination):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarNoiseEliminationDisabledSelected");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665Speech):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarSpeechToTextDisabledSelected");

                    case ((int)HWProfileAvatarID.AvatarIndexHD665MorphVoice):
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarVoiceMorphDisabledSelected");

                    default:
                        return MeltazoUtil.GetResourceImageBrush("ImageAvatarDefault");
                }
            }
        }
    }
}
