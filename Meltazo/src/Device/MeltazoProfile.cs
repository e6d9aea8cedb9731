/*
 * Keeps named sets of audio control values as XML profile files and tracks whether the device's
 * live settings still match the current profile. Files come from a factory folder and a per-user
 * save folder. LoadProfileFromXML parses a file into a Hashtable keyed first by XML names, then by
 * MeltazoControlID through UpdateXMLListToMeltazoID. That table feeds CompareMeltazoSettings and
 * CheckIDModified, which read live values from MeltazoControl, and ApplyMeltazoSettings, which
 * writes them. SaveProfileToXML reads live values back out through the Insert*Settings methods.
 * LoadLastProfile must run first for each device, and the list-based calls do nothing until
 * GetProfileList has built the list.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows;
using System.Xml;

namespace Meltazo
{
    using System.Collections.Generic;
    using System.Globalization;

    using CTSoundCore;

    /// <summary>
    /// Holds the profile state for one device at a time. When ProductInfo.SaveTHXProfileOnly() is
    /// true, loading, comparing, applying and saving are narrowed to the groups handled by the THX
    /// methods, and the registry key uses the endpoint id instead of the hardware id.
    /// </summary>
    public class MeltazoProfile
    {
        /// <summary>
        /// Set once in the constructor from ProductInfo.IsMeltazoCardProduct(). When true,
        /// ApplyEqualizerSettings writes the preamp and band values only where the live value's
        /// string differs from the file's string.
        /// </summary>
        private bool CheckPresetValueBeforeApply = false;
        /// <summary>
        /// True once GetProfileList has filled MeltazoProfileList; LoadLastProfile and
        /// ClearAllProfiles reset it so the list is rebuilt for the next device. While it is false,
        /// the index, save, delete, import and export calls return early, and GetProfileDisplayName
        /// takes the name from MalXMLList instead of the list.
        /// </summary>
        private bool HasInitialize = false;
        /// <summary>
        /// A latched flag: once true, CheckModified stops comparing until ClearProfileModified,
        /// RestoreDefault, LoadLastProfile or SetProfileIndex clears it. SetProfileIndex also sets
        /// it while it writes values, so any CheckModified call made during that write returns
        /// without comparing.
        /// </summary>
        private bool HasModified = false;
        /// <summary>
        /// Known profiles as built by InitializeProfileList: the factory entries, then the user
        /// entries. The public index methods use 1-based positions into this list, where 0 means no
        /// profile.
        /// </summary>
        private List<MeltazoProfileInfo> MeltazoProfileList = new List<MeltazoProfileInfo>();
        /// <summary>
        /// Contents of the current profile file. Keys are of mixed types. Info fields and settings
        /// element names stay as strings; an element that has attributes maps to "" and acts as a
        /// group marker. Attributes that UpdateXMLListToMeltazoID recognizes are rekeyed to
        /// MeltazoControlID. Values are the raw strings from the file.
        /// </summary>
        private Hashtable MalXMLList = new Hashtable();
        /// <summary>
        /// Set through PauseUpdateForTHXSurround. While it is false, CheckModified ignores changes
        /// to THX surround enable and level, so those changes never mark the profile modified.
        /// </summary>
        private bool UpdateCallbackForTHXSurround = true;

        /// <summary>
        /// The only route to the device's live settings. It is read for comparing and saving, and
        /// written when a profile is applied.
        /// </summary>
        private MeltazoControl MalCtrl;
        private CTAudioLibrary AudioLibrary;

        /// <summary>
        /// Per-user folder set by SetProfileSaveFolder. Custom profiles are saved, imported and
        /// listed from here.
        /// </summary>
        private string ProfileSaveFolder;
        /// <summary>
        /// Holds the factory profiles, which are listed as standard and which DeleteProfileIndex
        /// refuses to remove, plus Profile.ini naming the default profile.
        /// </summary>
        private string ProfileFactoryFolder;
        /// <summary>
        /// Full path of the profile the live settings currently follow, or "" for none. Assign
        /// through CurrentProfileFullName when the choice should also persist in the registry.
        /// </summary>
        private string _CurrentProfileFullName = "";
        /// <summary>
        /// Full path of the avatar image, or "" when none is set or the file is missing. Only
        /// SetAvatar assigns it.
        /// </summary>
        private string _Avatar = "";
        /// <summary>
        /// Device id given to LoadLastProfile. It is written into saved files as device_id and
        /// matched by CheckCompatibility. An empty value turns off registry writes and makes
        /// SaveProfileToXML refuse to save.
        /// </summary>
        private string CurrentHardwareID;
        /// <summary>
        /// Endpoint id given to LoadLastProfile. It is used only for the registry key in
        /// SaveTHXProfileOnly mode.
        /// </summary>
        private string CurrentEndpointID;
        /// <summary>
        /// Written as the version field of every saved profile. Loading stores that field but never
        /// checks it.
        /// </summary>
        private string CurrentXMLVersion = "1.0";

        /// <summary>
        /// XML element and attribute names of the profile format. A settings attribute is looked up
        /// as element name + "_" + attribute name, for example "thx_surround_level". Changing any
        /// of these strings therefore changes both the file format and the key matching in
        /// UpdateXMLListToMeltazoID.
        /// </summary>
        private string strXMLHeader = "profile";
        private string strXMLInfo = "info";
        private string strXMLAvatar = "avatar";
        private string strXMLDeviceID = "device_id";
        private string strXMLProfileID = "profile_id";
        private string strXMLProfileName = "profile_name";
        private string strXMLVersion = "version";
        private string strXMLSettings = "settings";
        private string strXMLEnable = "enable";
        private string strXMLLevel = "level";
        private string strXMLCrossoverFreq = "cross_freq";
        private string strXMLMode = "mode";
        private string strXMLPreset = "preset";
        /// <summary>
        /// Band attributes are numbered from 0 in the file, while the field names and control IDs
        /// count from 1. So EqualizerBand1 is stored as the "band0" attribute.
        /// </summary>
        private string strXMLBand1 = "band0";
        private string strXMLBand2 = "band1";
        private string strXMLBand3 = "band2";
        private string strXMLBand4 = "band3";
        private string strXMLBand5 = "band4";
        private string strXMLBand6 = "band5";
        private string strXMLBand7 = "band6";
        private string strXMLBand8 = "band7";
        private string strXMLBand9 = "band8";
        private string strXMLBand10 = "band9";
        private string strXMLGain = "gain";
        private string strXMLPhySpkCfg = "phy_spk";
        private string strXMLSpkSize = "spk_sz";
        private string strXMLPreamp = "preamp";
        private string strXMLIndex = "index";
        /// <summary>
        /// Boolean settings are written with these two words. On load, StringToBool accepts only a
        /// case-insensitive "true"; any other text becomes false.
        /// </summary>
        private string strXMLTrue = "true";
        private string strXMLFalse = "false";

        /// <summary>
        /// Each of these elements stores enable and level attributes. Bass also stores cross_freq,
        /// and smart volume also stores mode.
        /// </summary>
        private string strXMLSurround      = "thx_surround";
        private string strXMLCrystalizer   = "thx_crystalizer";
        private string strXMLBass          = "thx_bass";
        private string strXMLSmartVolume   = "thx_svm";
        private string strXMLDialogPlus    = "thx_dlgplus";
        /// <summary>
        /// The enable attribute of the setting element is copied to two speaker-distance check box
        /// IDs on load, and control_for_all_speakers maps to a third ID.
        /// </summary>
        private string strXMLSetting       = "setting";
        private string strXMLControlForAllSpeaker = "control_for_all_speakers";

        /// <summary>
        /// Microphone-side group names. They are rekeyed, compared and applied only outside
        /// SaveTHXProfileOnly mode.
        /// </summary>
        private string strXMLVoiceFX       = "voicefx";
        private string strXMLVIPSmartVolume = "vip_svm";
        private string strXMLNoiseReduction = "noise_reduction";
        private string strXMLAEC            = "aec";
        private string strXMLVoiceFcs       = "voice_fcs";
        private string strXMLScoutMode = "scout_mode";        
        /// <summary>
        /// Speaker configuration and subwoofer names. The gain attribute of swf_mgt holds the boost
        /// switch as true/false, not a level.
        /// </summary>
        private string strXMLSpkCfg = "spkcfg";
        private string strXMLSwfMgt = "swf_mgt";

        private string strXMLEqualizer = "graphic_eq";

        /// <summary>
        /// Decoder element names; each one carries a single mode attribute.
        /// </summary>
        private string strXMLDecDRC  = "dolby_drc";
        private string strXMLDecDPL = "dolby_dpl";
        private string strXMLDecDDEx = "dolby_ex";
        /// <summary>
        /// UpdateXMLListToMeltazoID does not rekey the attributes under these names, so after a
        /// load they stay under their string keys.
        /// </summary>
        private string strXMLInputRetask = "input_retask";
        private string strXMLJackSetup = "jack_setup";
        private string strXMLBitMatch    = "bit_match";
        private string strXMLSpdifOutSource = "spdif_out_src";

        /// <summary>
        /// Environment reverb element: enable and level, plus preset when the EAX3 feature is
        /// present.
        /// </summary>
        private string strXMLEAXEnv = "eax_effects";

        /// <summary>
        /// Raised through CallMeltazoProfileStatusChanged with ProfileChanged,
        /// ProfileSettingChanged, ProfileListChanged or ProfileRestoreDefault.
        /// </summary>
        public event MeltazoProfileStatusChangedEventHandler<MeltazoProfileStatusID> MeltazoProfileStatusChanged;

        public bool ProfileSupported
        {
            get
            {
                // Compares against the empty id that ClearAllProfiles stores and that
                // LoadLastProfile may receive. The same empty id also suppresses the registry
                // writes in this class.
                return CurrentHardwareID != "";
            }
        }

        /// <summary>
        /// Assigning this property also stores the path under the "Profile" value of
        /// GetRegistryProfileKey(), which LoadLastProfile reads back later. LoadLastProfile and
        /// ClearAllProfiles write _CurrentProfileFullName directly so that the registry value stays
        /// untouched.
        /// </summary>
        private string CurrentProfileFullName
        {
            get { return this._CurrentProfileFullName; }
            set
            {
                this._CurrentProfileFullName = value;
                if (CurrentHardwareID != "")
                    MeltazoUtil.SetCurrentUserRegistryKey(GetRegistryProfileKey(), "Profile", _CurrentProfileFullName);
            }
        }

        /// <summary>
        /// Assigning the current value does nothing. A new value goes through SetAvatar, which may
        /// store "" instead when the file is missing, so reading the property back can return
        /// something other than what was assigned.
        /// </summary>
        public string Avatar
        {
            get { return this._Avatar; }
            set
            {
                if (value != this._Avatar)
                {
                    SetAvatar(value);
                    Util.PrintDebug("Profile settings mismatch: Avatar");
                }
            }
        }

        /// <summary>
        /// Resolves and stores the avatar path. A bare file name such as "me.png" has no directory
        /// part, so it is joined to AvatarDialog.UserAvatarFolder by plain concatenation after the
        /// folder is ensured. This is how the bare names written by SaveProfileToXML become full
        /// paths again. A path whose file does not exist, and an empty input, both clear the
        /// avatar.
        /// </summary>
        private void SetAvatar(string ANewAvatar)
        {
            if (ANewAvatar != "")
            {
                if (Path.GetDirectoryName(ANewAvatar) == "")
                {
                    AvatarDialog.CheckAndCreateAvatarFolder();
                    ANewAvatar = AvatarDialog.UserAvatarFolder + ANewAvatar;
                }

                if (File.Exists(ANewAvatar))
                {
                    this._Avatar = ANewAvatar;
                }
                else
                    this._Avatar = "";
            }
            else
                this._Avatar = "";
            // The result is stored even when it is "". It becomes the "Avatar" value that
            // LoadLastProfile falls back on when no profile matches the device.
            if (CurrentHardwareID != "")
                MeltazoUtil.SetCurrentUserRegistryKey(GetRegistryProfileKey(), "Avatar", _Avatar);
        }

        /// <summary>
        /// Wires the control and encoder manager, and fixes the factory folder as "profile" under
        /// the application base directory. Hardware-dependent state waits for LoadLastProfile.
        /// </summary>
        public MeltazoProfile(MeltazoControl ACtrl, CTAudioLibrary AudioLib, EncoderManager AEncoderMgr)
        {
            // The product check runs once here, so the equalizer apply mode stays fixed for this
            // instance's lifetime.
            CheckPresetValueBeforeApply = ProductInfo.IsMeltazoCardProduct();

            MalCtrl = ACtrl;
            AudioLibrary = AudioLib;
            // An encoder status change is checked as a CineEncoderMode change. This is the only
            // change source wired up inside this class; other IDs reach CheckModified from
            // callers.
            AEncoderMgr.EncoderStatusChanged += OnEncoderStatusChanged;

            if (ProductInfo.SaveTHXProfileOnly())
                ProfileFactoryFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "profile");
            else
                ProfileFactoryFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "profile");
        }

        /// <summary>
        /// AEnable true lets THX surround changes mark the profile modified; false makes
        /// CheckModified skip those two IDs until re-enabled.
        /// </summary>
        public void PauseUpdateForTHXSurround(bool AEnable)
        {
            UpdateCallbackForTHXSurround = AEnable;
        }

        /// <summary>
        /// Builds the user folder under LocalApplicationData from a fixed vendor folder, App.AppID
        /// and "profile". Outside SaveTHXProfileOnly mode the hardware id is appended as a
        /// subfolder, so each device keeps its own custom profiles. For example, id "HW1" gives
        /// ...\profile\HW1. In SaveTHXProfileOnly mode every device shares ...\profile\, with a
        /// trailing separator.
        /// </summary>
        public void SetProfileSaveFolder(string AHardwareID)
        {
            string sProfileSavePath;

            if (ProductInfo.SaveTHXProfileOnly())
                sProfileSavePath = Path.Combine(@"Creative\" + App.AppID, @"profile\");
            else
                sProfileSavePath = Path.Combine(@"Creative\" + App.AppID, @"profile\" + AHardwareID);

            ProfileSaveFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), sProfileSavePath);
        }

        /// <summary>
        /// Registry subkey holding the remembered "Profile" and "Avatar" values. It is per endpoint
        /// in SaveTHXProfileOnly mode and per hardware id otherwise, so it must be called only
        /// after LoadLastProfile has set those ids.
        /// </summary>
        public string GetRegistryProfileKey()
        {
            if (ProductInfo.SaveTHXProfileOnly())
                return "Settings\\" + CurrentEndpointID;
            else
                return "Settings\\" + CurrentHardwareID;
        }

        /// <summary>
        /// Forgets the device: the list must be rebuilt, and the empty ids stop registry writes and
        /// saving until LoadLastProfile runs again. Subscribers get ProfileChanged so they can
        /// redraw with no profile.
        /// </summary>
        public void ClearAllProfiles()
        {
            HasInitialize = false;
            this.MeltazoProfileList.Clear();
            this.CurrentHardwareID = "";
            this.CurrentEndpointID = "";
            // The backing field is cleared instead of the property, so the profile last stored in
            // the registry survives for the next LoadLastProfile.
            this._CurrentProfileFullName = "";
            this.CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileChanged);
        }

        private void OnEncoderStatusChanged()
        {
            CheckModified(MeltazoControlID.CineEncoderMode);
        }

        /// <summary>
        /// Marks the current profile as modified when control AID now differs from the value loaded
        /// from the file. It does nothing if the profile is already marked modified or if no
        /// profile is current. The first mismatch raises ProfileSettingChanged once; later changes
        /// are ignored until the flag is cleared.
        /// </summary>
        public void CheckModified(MeltazoControlID AID)
        {
            if (!this.HasModified && this.CurrentProfileFullName != "")
            {
                if (!UpdateCallbackForTHXSurround && (AID == MeltazoControlID.THXSurroundEnable || AID == MeltazoControlID.THXSurroundValue))
                    return;

                // The active equalizer preset is never compared, here or in
                // CompareMeltazoSettings, so changing only the preset never marks the profile
                // modified. The individual band values are still compared.
                if (AID == MeltazoControlID.EqualizerActivePreset)
                    return;

                // The bass crossover is saved to files but excluded from this check and from
                // CompareMeltazoSettings, so changing it never marks the profile modified.
                if (AID == MeltazoControlID.THXBassFreqValue)
                    return;

                if (CheckIDModified(AID))
                {
                    SetProfileModified();
                }
            }
        }

        public void ClearProfileModified()
        {
            this.HasModified = false;
        }

        /// <summary>
        /// Returns true only when the file supplied a value for AID and the control reports a
        /// different string. If the ID is missing from the file, or the control cannot give a
        /// value, the result is false, so absent settings never count as modified. The comparison
        /// is exact and case-sensitive, so GetParamAsString must produce the same text the
        /// Insert*Settings methods wrote, for example "true" or an invariant-culture float such as
        /// "0.5".
        /// </summary>
        private bool CheckIDModified(MeltazoControlID AID)
        {
            if (MalXMLList.ContainsKey(AID))
            {
                string value;
                if (MalCtrl.GetParamAsString(AID, out value))
                {
                    if ((string)MalXMLList[AID] != value)
                    {
                        Util.PrintDebug("Profile settings mismatch: " + AID.ToString());
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the latch before raising the event, so a CheckModified call made from an event
        /// handler returns at its first test.
        /// </summary>
        private void SetProfileModified()
        {
            this.HasModified = true;
            CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileSettingChanged);
        }

        /// <summary>
        /// Reads DefaultProfile from the [Settings] section of Profile.ini in the factory folder
        /// and returns it combined with that folder. It returns "" when the ini file is missing or
        /// the key is empty. LoadLastProfile uses this value when the registry has no remembered
        /// profile.
        /// </summary>
        private string GetFactoryDefaultProfileName()
        {
            string ADefaultProfileName = "";
            string sIniFilename = Path.Combine(this.ProfileFactoryFolder, "Profile.ini");
            if (File.Exists(sIniFilename))
            {
                string sDefaultProfile = Util.GetIniFileString(sIniFilename, "Settings", "DefaultProfile", ADefaultProfileName);
                if (sDefaultProfile != "")
                {
                    return Path.Combine(this.ProfileFactoryFolder, sDefaultProfile);
                }
                else
                    return ADefaultProfileName;
            }
            else
                return ADefaultProfileName;
        }

        /// <summary>
        /// Binds this instance to a device and decides which profile, if any, the current live
        /// settings correspond to. The remembered profile, or else the factory default, counts as
        /// current only if it loads and every setting it covers already equals the live value. This
        /// call never applies settings. Whatever the outcome, subscribers get ProfileChanged.
        /// </summary>
        public void LoadLastProfile(string AHardwareID, string AEndpointID)
        {
            // Reset first so the next GetProfileList rebuilds the list from the new device's
            // folders.
            HasInitialize = false;
            this.CurrentHardwareID = AHardwareID;
            this.CurrentEndpointID = AEndpointID;
            SetProfileSaveFolder(AHardwareID);

            bool bLoaded = false;

            if (AHardwareID != "")
            {
                // The third argument is the fallback used when the registry holds no "Profile"
                // value. A first run on a device therefore tries the factory default named in
                // Profile.ini.
                string sCurrentProfile = MeltazoUtil.GetCurrentUserRegistryKey(GetRegistryProfileKey(), "Profile", GetFactoryDefaultProfileName());
                if (sCurrentProfile != "" && File.Exists(sCurrentProfile))
                {
                    // No device id check and no message boxes. A file that fails to parse simply
                    // leads to the not-loaded branch below.
                    if (LoadProfileFromXML(sCurrentProfile, MalXMLList, false, false))
                    {
                        // A mismatch means the device settings have moved away from the file, so
                        // the profile is not claimed as current, even though MalXMLList now holds
                        // its contents.
                        if (CompareMeltazoSettings(MalXMLList))
                        {
                            // Writes the backing field, not the property, because this path came
                            // from the registry and is already stored there.
                            this._CurrentProfileFullName = sCurrentProfile;
                            SetCurrentProfileAvatar();
                            this.HasModified = false;
                            bLoaded = true;
                        }
                    }
                }
            }

            // With no matching profile, the settings count as custom. HasModified is set true so
            // CheckModified does not compare against the stale MalXMLList, and the avatar comes
            // from the registry on its own.
            if (!bLoaded)
            {
                this._CurrentProfileFullName = "";
                this.HasModified = true;

                string sAvatarFullName = "";
                if (CurrentHardwareID != "")
                    sAvatarFullName = MeltazoUtil.GetCurrentUserRegistryKey(GetRegistryProfileKey(), "Avatar", "");
                SetAvatar(sAvatarFullName);
            }

            CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileChanged);
        }

        /// <summary>
        /// Only clears the modified latch and tells subscribers; resetting the actual control
        /// values is left to whoever handles ProfileRestoreDefault.
        /// </summary>
        public void RestoreDefault()
        {
            this.HasModified = false;
            CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileRestoreDefault);
        }

        /// <summary>
        /// Takes the avatar named in the loaded file's info section. A file without one clears the
        /// avatar, and SetAvatar resolves a bare name against the user avatar folder.
        /// </summary>
        private void SetCurrentProfileAvatar()
        {
            string sAvatarFullName = "";
            if (MalXMLList.ContainsKey(strXMLAvatar))
            {
                try
                {
                    sAvatarFullName = (string)MalXMLList[strXMLAvatar];
                }
                catch
                {
                }
            }

            SetAvatar(sAvatarFullName);
        }

        /// <summary>
        /// Name to show for the current state. It is "" when no device id is set,
        /// MeltazoUtil.GetCustomPresetName() when no profile is current, and otherwise the
        /// profile's name.
        /// </summary>
        public string GetProfileDisplayName()
        {
            string sName = MeltazoUtil.GetCustomPresetName();
            if (this.CurrentProfileFullName != "")
            {
                // Before the list exists, the name is derived from the loaded table. It is the
                // localized factory name when profile_id is known, otherwise profile_name.
                if (!HasInitialize)
                {
                    sName = GetProfileName(MalXMLList);
                }
                else
                {
                    // Matches paths case-insensitively and keeps the last match. If the current
                    // path is not in the list, the custom preset name remains.
                    string sTmpPath = this.CurrentProfileFullName.ToLower();
                    for (int i = 0; i < MeltazoProfileList.Count; i++)
                    {
                        if (MeltazoProfileList[i].ProfileFileName.ToLower() == sTmpPath)
                            sName = MeltazoProfileList[i].DisplayName;
                    }
                }
            }
            else if (CurrentHardwareID == "")
                sName = "";
            return sName;
        }

        /// <summary>
        /// Sort order of the list. Standard profiles come before custom ones, and within a type the
        /// display names are compared with string.CompareTo, which is culture-sensitive. For
        /// example, standard "Movie" sorts before custom "Alpha".
        /// </summary>
        private int ProfileComparisonFunction(MeltazoProfileInfo p1, MeltazoProfileInfo p2)
        {
            if (p1.ProfileType == p2.ProfileType)
                return p1.DisplayName.CompareTo(p2.DisplayName);
            else if (p1.ProfileType == MeltazoProfileType.ProfileTypeStandard)
                return -1;
            else
                return 1;
        }

        /// <summary>
        /// Inserts in front of the first entry that sorts after the new one, so an entry equal to
        /// existing ones goes after them. For example, inserting custom "C" into [standard "A",
        /// custom "B", custom "D"] stops at index 2 and gives A, B, C, D. This keeps the list
        /// ordered only where the existing entries are already in that order.
        /// </summary>
        private void InsertProfileToProfileList(List<MeltazoProfileInfo> AProfileList, MeltazoProfileInfo AProfileInfo)
        {
            int i = AProfileList.Count;
            for (int j = 0; j < AProfileList.Count; j++)
            {
                if (ProfileComparisonFunction(AProfileList[j], AProfileInfo) > 0)
                {
                    i = j;
                    break;
                }
            }
            AProfileList.Insert(i, AProfileInfo);
        }

        /// <summary>
        /// Factory folder first, then the user folder, so the standard entries come first. Within
        /// each folder entries are appended in the order Directory.GetFiles returns them, not
        /// sorted.
        /// </summary>
        private void InitializeProfileList()
        {
            MeltazoProfileList.Clear();
            LoadProfileList(ProfileFactoryFolder, MeltazoProfileList, true);
            LoadProfileList(this.ProfileSaveFolder, this.MeltazoProfileList, false);
        }

        /// <summary>
        /// Rebuilds the list in the same way as InitializeProfileList but leaves HasInitialize
        /// unchanged. Before the first GetProfileList call, the index methods therefore still
        /// return early.
        /// </summary>
        public void ResetProfileList()
        {
            MeltazoProfileList.Clear();
            LoadProfileList(ProfileFactoryFolder, MeltazoProfileList, true);
            LoadProfileList(this.ProfileSaveFolder, this.MeltazoProfileList, false);
        }

        /// <summary>
        /// Builds the list lazily on first use and returns the field itself. Callers see later
        /// inserts and removals and must not assume they hold a copy.
        /// </summary>
        public List<MeltazoProfileInfo> GetProfileList()
        {
            if (!HasInitialize)
            {
                HasInitialize = true;
                InitializeProfileList();
            }
            return this.MeltazoProfileList;
        }

        /// <summary>
        /// Adds every file with a ".xml" extension (any case) that CheckValidProfileXML accepts. A
        /// missing folder adds nothing. Any exception, such as a directory that cannot be read,
        /// silently ends the scan and keeps the entries added so far.
        /// </summary>
        private void LoadProfileList(string AProfileFolder, List<MeltazoProfileInfo> AList, bool AFactory)
        {
            if (!Directory.Exists(AProfileFolder)) return;

            try
            {
                string[] fileNames = Directory.GetFiles(AProfileFolder);

                for (int i = 0; i < fileNames.Length; i++)
                {
                    string sFileExt = Path.GetExtension(fileNames[i]);
                    if (sFileExt.ToLower() == ".xml")
                    {
                        string sProfileId = "";
                        string sDisplayName = "";

                        // Factory files skip the device id check, while user files must match the
                        // current device. No message boxes appear during a scan, so a bad file is
                        // just left out.
                        if (CheckValidProfileXML(fileNames[i], AFactory, false, ref sProfileId, ref sDisplayName))
                        {
                            MeltazoProfileInfo AInfo = new MeltazoProfileInfo();
                            AInfo.ProfileFileName = fileNames[i];
                            AInfo.ProfileId = sProfileId;
                            AInfo.DisplayName = sDisplayName;
                            if (AFactory)
                                AInfo.ProfileType = MeltazoProfileType.ProfileTypeStandard;
                            else
                                AInfo.ProfileType = MeltazoProfileType.ProfileTypeCustom;
                            AList.Add(AInfo);
                        }
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Parses into a temporary table, so MalXMLList and the current profile stay untouched. A
        /// file is valid only if it parses, passes the optional device id check, and yields a
        /// non-empty display name. The profile id and name are returned through the ref parameters.
        /// </summary>
        private bool CheckValidProfileXML(string AFilename, bool AFactory, bool APromptError, ref string AProfileId, ref string ADisplayName)
        {
            Hashtable ATmpList = new Hashtable();
            if (LoadProfileFromXML(AFilename, ATmpList, !AFactory, APromptError))
            {
                AProfileId = GetProfileId(ATmpList);
                ADisplayName = GetProfileName(ATmpList);
                if (ADisplayName != "")
                    return true;

                // This message covers only the missing-name case; parse and compatibility failures
                // were already reported inside LoadProfileFromXML.
                if (APromptError)
                    MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrProfileCorrupted"), App.AppTitle);
                else
                    Util.PrintDebug(MeltazoUtil.GetResourceString("resStrErrProfileCorrupted") + ": " + AFilename);
            }
            return false;
        }

        /// <summary>
        /// Maps the profile_id values "1" to "8" to localized resource names. Any other id returns
        /// "", which makes GetProfileName fall back to the profile_name stored in the file.
        /// </summary>
        private string GetFactoryProfileName(string AProfileID)
        {
            switch (AProfileID)
            {
                case "1":
                    return MeltazoUtil.GetResourceString("resStrProfileMusic");

                case "2":
                    return MeltazoUtil.GetResourceString("resStrProfileMovie");

                case "3":
                    return MeltazoUtil.GetResourceString("resStrProfileGame");

                case "4":
                    return MeltazoUtil.GetResourceString("resStrProfileVoice");

                case "5":
                    return MeltazoUtil.GetResourceString("resStrProfileDrivingSimulation");

                case "6":
                    return MeltazoUtil.GetResourceString("resStrProfileFatal1ty");

                case "7":
                    return MeltazoUtil.GetResourceString("resStrProfileFirstPersonShooter");

                case "8":
                    return MeltazoUtil.GetResourceString("resStrProfileRealTimeStrategy");

                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns the file's profile_id, or "100" when the file has none. The catch only guards
        /// the cast from the untyped Hashtable.
        /// </summary>
        private string GetProfileId(Hashtable AContentList)
        {
            string sProfileId = "100";
            if (AContentList.ContainsKey(strXMLProfileID))
            {
                try
                {
                    sProfileId = (string)AContentList[strXMLProfileID];
                }
                catch
                {
                }
            }
            return sProfileId;
        }

        /// <summary>
        /// A known factory id wins over the stored profile_name, so factory profiles show localized
        /// names whatever name their file carries. "" means neither source gave a name, which
        /// CheckValidProfileXML treats as corrupt.
        /// </summary>
        private string GetProfileName(Hashtable AContentList)
        {
            string sProfileName = "";
            if (AContentList.ContainsKey(strXMLProfileID))
            {
                try
                {
                    string sProfileId = (string)AContentList[strXMLProfileID];
                    sProfileName = GetFactoryProfileName(sProfileId);
                }
                catch
                {
                }
            }

            if (sProfileName == "")
            {
                if (AContentList.ContainsKey(strXMLProfileName))
                {
                    try
                    {
                        sProfileName = (string)AContentList[strXMLProfileName];
                    }
                    catch
                    {
                    }
                }
            }

            return sProfileName;
        }

        /// <summary>
        /// 1-based position of the current profile in the list. It is 0 when the list is not built
        /// yet, when no profile is current, or when the path is not listed. Paths are compared
        /// case-insensitively and the last match wins.
        /// </summary>
        public int GetProfileIndex()
        {
            int nIndex = 0;
            if (!HasInitialize)
                return nIndex;
            if (this.CurrentProfileFullName != "")
            {
                string sTmpPath = this.CurrentProfileFullName.ToLower();
                for (int i = 0; i < this.MeltazoProfileList.Count; i++)
                {
                    if (MeltazoProfileList[i].ProfileFileName.ToLower() == sTmpPath)
                        nIndex = i + 1;
                }
                return nIndex;
            }
            else
                return nIndex;
        }

        /// <summary>
        /// Converts the 1-based index used by the public methods back into a list position. Index 0
        /// returns "", meaning no profile.
        /// </summary>
        private string GetProfileFullName(int AIndex)
        {
            AIndex--;
            if (AIndex < 0)
                return "";
            else
                return MeltazoProfileList[AIndex].ProfileFileName;
        }

        /// <summary>
        /// Makes the profile at the 1-based AIndex current and writes its values to the device. The
        /// file is loaded without the device id check. ProfileChanged is raised even when AIndex is
        /// 0 or the load fails; in those cases the current profile stays the same.
        /// </summary>
        public void SetProfileIndex(int AIndex)
        {
            if (!HasInitialize)
                return;
            string sFullName = GetProfileFullName(AIndex);
            if (sFullName != "")
            {
                if (LoadProfileFromXML(sFullName, MalXMLList, false, false))
                {
                    // Latched on during the apply so any CheckModified call triggered while values
                    // are written returns immediately, then cleared once the new profile is
                    // recorded. The reload into MalXMLList has already happened, so later
                    // comparisons use the new file.
                    HasModified = true;
                    ApplyMeltazoSettings(MalXMLList);
                    this.CurrentProfileFullName = sFullName;
                    SetCurrentProfileAvatar();
                    HasModified = false;
                }
            }

            CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileChanged);
        }

        /// <summary>
        /// Saves the live settings as a new custom profile named AName, makes it current and
        /// inserts it into the list in sort order. It returns false when the list is not built,
        /// when the user declines to overwrite a same-named custom profile, or when writing fails.
        /// </summary>
        public bool SaveAsProfile(string AName)
        {
            bool bResult = false;
            if (!HasInitialize)
                return bResult;
            if (CheckDuplicatedProfileName(AName))
            {
                if (!Directory.Exists(ProfileSaveFolder))
                    Directory.CreateDirectory(ProfileSaveFolder);
                // Files get generated names from Util.GetSaveGuidFullName; the display name lives
                // only inside the XML. This is why duplicate checks compare display names and not
                // file names.
                string sFileFullName = Util.GetSaveGuidFullName(this.ProfileSaveFolder, ".xml");
                if (SaveProfileToXML(sFileFullName, AName, false))
                {
                    MeltazoProfileInfo AInfo = new MeltazoProfileInfo();
                    AInfo.ProfileFileName = sFileFullName;
                    AInfo.DisplayName = AName;
                    AInfo.ProfileType = MeltazoProfileType.ProfileTypeCustom;
                    InsertProfileToProfileList(this.MeltazoProfileList, AInfo);
                    this.CurrentProfileFullName = sFileFullName;
                    bResult = true;
                    // Reloads what was just written so that later CheckModified comparisons run
                    // against the saved values, not against a table from an earlier profile.
                    LoadProfileFromXML(sFileFullName, MalXMLList, false, false);
                    CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileListChanged);
                }
            }
            return bResult;
        }

        /// <summary>
        /// Deletes the custom profile at the 1-based AIndex, both its file and its list entry.
        /// Standard profiles are left alone. The entry is removed only if the file is really gone
        /// afterwards. If the deleted profile was current, the current profile and avatar are
        /// cleared through their properties, which also updates the registry.
        /// </summary>
        public void DeleteProfileIndex(int AIndex)
        {
            if (!HasInitialize)
                return;
            AIndex--;
            if (AIndex < this.MeltazoProfileList.Count)
            {
                if (MeltazoProfileList[AIndex].ProfileType == MeltazoProfileType.ProfileTypeStandard)
                    return;
                string sFileName = MeltazoProfileList[AIndex].ProfileFileName;
                if (sFileName != "")
                {
                    File.Delete(sFileName);
                    if (!File.Exists(sFileName))
                    {
                        MeltazoProfileList.RemoveAt(AIndex);
                        if (CurrentProfileFullName.ToLower() == sFileName.ToLower())
                        {
                            CurrentProfileFullName = "";
                            Avatar = "";
                        }
                        CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileListChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Copies nothing and takes no lock; handlers run synchronously on the caller's thread.
        /// </summary>
        public void CallMeltazoProfileStatusChanged(MeltazoProfileStatusID AID)
        {
            if (MeltazoProfileStatusChanged != null)
                MeltazoProfileStatusChanged(AID);
        }

        /// <summary>
        /// Builds a random 32-character lowercase hex file name by dropping the dashes from a Guid.
        /// It retries until the name is not taken. ProfileSaveFolder is prefixed by plain
        /// concatenation, so the separator has to be part of that string.
        /// </summary>
        private string GetProfileSaveFullName()
        {
            string sGuid = Guid.NewGuid().ToString().ToLower().Replace("-", "");
            string sFullName = this.ProfileSaveFolder + sGuid + ".xml";
            while (File.Exists(sFullName))
            {
                sGuid = Guid.NewGuid().ToString().ToLower().Replace("-", "");
                sFullName = this.ProfileSaveFolder + sGuid + ".xml";
            }
            return sFullName;
        }

        /// <summary>
        /// Copies an external profile file into the user folder as a new custom entry. Unlike a
        /// scan, this validates with the device id check and shows message boxes on failure. The
        /// copied file keeps its own profile_name, so its display name is the one inside the file.
        /// It is neither made current nor applied.
        /// </summary>
        public void ImportProfile(string AFilename)
        {
            if (!HasInitialize)
                return;
            string sProfileId = "";
            string sDisplayName = "";
            if (CheckValidProfileXML(AFilename, false, true, ref sProfileId, ref sDisplayName))
            {
                if (CheckDuplicatedProfileName(sDisplayName))
                {
                    if (!Directory.Exists(ProfileSaveFolder))
                        Directory.CreateDirectory(ProfileSaveFolder);
                    string sSaveFilename = Util.GetSaveGuidFullName(ProfileSaveFolder, ".xml");
                    // The file is copied byte for byte, so an avatar or device_id inside it stays
                    // as written. The later existence check decides whether the entry is added.
                    File.Copy(AFilename, sSaveFilename, true);
                    if (File.Exists(sSaveFilename))
                    {
                        MeltazoProfileInfo AInfo = new MeltazoProfileInfo();
                        AInfo.ProfileFileName = sSaveFilename;
                        AInfo.ProfileId = sProfileId;
                        AInfo.DisplayName = sDisplayName;
                        AInfo.ProfileType = MeltazoProfileType.ProfileTypeCustom;
                        InsertProfileToProfileList(MeltazoProfileList, AInfo);
                        CallMeltazoProfileStatusChanged(MeltazoProfileStatusID.ProfileListChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when it is fine to save or import under ANewName. Names are compared
        /// case-insensitively and only against custom profiles, so a name equal to a standard
        /// profile's is allowed. On a clash the user is asked; Yes deletes the old custom profile
        /// first, No returns false.
        /// </summary>
        private bool CheckDuplicatedProfileName(string ANewName)
        {
            int nIndex = -1;

            for (int i = 0; i < this.MeltazoProfileList.Count; i++)
            {
                if (MeltazoProfileList[i].DisplayName.ToLower() == ANewName.ToLower() &&
                    MeltazoProfileList[i].ProfileType == MeltazoProfileType.ProfileTypeCustom)
                {
                    nIndex = i;
                    break;
                }
            }

            if (nIndex >= 0)
            {
                if (MessageBox.Show(MeltazoUtil.GetResourceString("resStrConfirmOverwriteProfile"), App.AppTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // The loop found a 0-based list position, and DeleteProfileIndex expects a
                    // 1-based index, hence the +1.
                    DeleteProfileIndex(nIndex + 1);
                    return true;
                }
                else
                    return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Writes the live settings to any path the caller chooses. The profile name is that path's
        /// file name without extension, and the avatar is left out because AExport is true.
        /// </summary>
        public void ExportProfile(string AFilename)
        {
            if (!HasInitialize)
                return;
            SaveProfileToXML(AFilename, Path.GetFileNameWithoutExtension(AFilename), true);
        }

        /// <summary>
        /// The text is set through the node's Value, so characters such as '&amp;' or '&lt;' in a
        /// profile name are escaped when the document is saved.
        /// </summary>
        private static XmlElement CreateChildTextNode(XmlDocument AxmlDoc, string ATitle, string AValue)
        {
            XmlElement xmlEle = AxmlDoc.CreateElement(ATitle);
            XmlText xmlText = AxmlDoc.CreateTextNode("");
            xmlText.Value = AValue;
            xmlEle.AppendChild(xmlText);
            return xmlEle;
        }

        /// <summary>
        /// Writes a profile with root "profile", an info element (avatar, device_id, profile_name,
        /// version) and a settings element filled by InsertMeltazoSettings. It returns false
        /// without a device id or on any exception, which is only logged. The save folder is
        /// created even when AFilename points elsewhere, as it does for an export.
        /// </summary>
        private bool SaveProfileToXML(string AFilename, string AProfileName, bool AExport)
        {
            if (CurrentHardwareID == "")
                return false;

            bool AResult = false;
            try
            {
                if (Directory.Exists(ProfileSaveFolder) == false)
                    Directory.CreateDirectory(ProfileSaveFolder);

                // The old file is deleted first, so the Load below is expected to throw
                // FileNotFoundException. The catch then writes a skeleton file holding only the
                // root element and loads that instead. A missing target folder throws a different
                // exception, which reaches the outer catch.
                if (File.Exists(AFilename))
                    File.Delete(AFilename);

                XmlDocument xmlDoc = new XmlDocument();
                XmlTextWriter xmlTW;
                try
                {
                    xmlDoc.Load(AFilename);
                }
                catch (FileNotFoundException)
                {
                    xmlTW = new XmlTextWriter(AFilename, System.Text.Encoding.UTF8);
                    xmlTW.Formatting = Formatting.Indented;
                    xmlTW.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                    xmlTW.WriteStartElement(strXMLHeader);
                    xmlTW.Close();

                    xmlDoc.Load(AFilename);
                }

                // Insert Avatar and profile info
                XmlNode xmlRoot = xmlDoc.DocumentElement;
                XmlElement xmlEle = xmlDoc.CreateElement(strXMLInfo);
                xmlRoot.AppendChild(xmlEle);
                if (!AExport)
                    xmlEle.AppendChild(CreateChildTextNode(xmlDoc, strXMLAvatar, Path.GetFileName(this.Avatar)));
                // Stored so that LoadProfileFromXML can reject files from other devices when a
                // compatibility check is requested.
                xmlEle.AppendChild(CreateChildTextNode(xmlDoc, strXMLDeviceID, this.CurrentHardwareID));
                xmlEle.AppendChild(CreateChildTextNode(xmlDoc, strXMLProfileName, AProfileName));
                xmlEle.AppendChild(CreateChildTextNode(xmlDoc, strXMLVersion, CurrentXMLVersion));

                xmlEle = xmlDoc.CreateElement(strXMLSettings);
                xmlRoot.AppendChild(xmlEle);

                // Settings are read live from MalCtrl at this moment, not taken from MalXMLList.
                InsertMeltazoSettings(xmlDoc, xmlEle);

                xmlDoc.Save(AFilename);
                AResult = true;
            }
            catch
            {
                Util.PrintDebug("Error in saving profile name: " + AFilename);
            }
            return AResult;
        }

        /// <summary>
        /// Fills AHashList from a profile file and rekeys it by control ID. The table is cleared
        /// first, so on failure it may still hold entries read before the error. It returns false
        /// for a missing file, a parse error, or a device id check failure. With APromptError,
        /// failures show a message box; otherwise they are only logged.
        /// </summary>
        private bool LoadProfileFromXML(string AFilename, Hashtable AHashList, bool ACheckHardwareID, bool APromptError)
        {
            AHashList.Clear();

            if (File.Exists(AFilename))
            {
                XmlTextReader xmlRead = new XmlTextReader(AFilename);
                // DTDs are skipped and no external resource is resolved, so parsing reads only
                // this file.
                xmlRead.DtdProcessing = DtdProcessing.Ignore;
                xmlRead.XmlResolver = null;

                try
                {
                    // Skips everything up to the first node whose name is "profile" in any case. A
                    // file without that node reads to the end and yields an empty table that still
                    // loads.
                    while (xmlRead.Read())
                    {
                        if (xmlRead.Name.ToLower() == strXMLHeader)
                            break;
                    }

                    while (xmlRead.Read())
                    {
                        switch (xmlRead.NodeType)
                        {
                            case XmlNodeType.Element:
                                if (!xmlRead.IsEmptyElement)
                                {
                                    // Each child of info is stored as name → trimmed text. A
                                    // repeated child name makes Hashtable.Add throw, and that
                                    // lands in the catch as a corrupt file.
                                    if (xmlRead.Name == strXMLInfo)
                                    {
                                        bool bFind = true;
                                        while (bFind && xmlRead.Read())
                                        {
                                            switch (xmlRead.NodeType)
                                            {
                                                case XmlNodeType.Element:
                                                    // For example, <profile_name> Gaming </profile_name>
                                                    // is stored as "profile_name" → "Gaming".
                                                    AHashList.Add(xmlRead.Name, (xmlRead.ReadString()).Trim());
                                                    break;
                                                case XmlNodeType.EndElement:
                                                    bFind = false;
                                                    break;
                                            }
                                        }
                                    }

                                    // Each child of settings is stored under its element name,
                                    // plus one key per attribute. For example, <thx_surround
                                    // enable="true" level="0.5"/> yields "thx_surround" → "",
                                    // "thx_surround_enable" → "true" and "thx_surround_level" →
                                    // "0.5". An element without attributes stores its text under
                                    // its name.
                                    if (xmlRead.Name == strXMLSettings)
                                    {
                                        bool bFind = true;
                                        while (bFind && xmlRead.Read())
                                        {
                                            switch (xmlRead.NodeType)
                                            {
                                                case XmlNodeType.Element:
                                                    string sName = xmlRead.Name;
                                                    // Added as "" first so the element name always
                                                    // exists as a group marker. A repeated element name
                                                    // throws here and fails the whole load.
                                                    AHashList.Add(sName, "");

                                                    if (xmlRead.HasAttributes)
                                                    {
                                                        for (int i = 0; i < xmlRead.AttributeCount; i++)
                                                        {
                                                            xmlRead.MoveToAttribute(i);
                                                            AHashList.Add(sName + "_" + xmlRead.Name, xmlRead.Value);
                                                        }
                                                        xmlRead.ReadString();
                                                    }
                                                    else
                                                        AHashList[sName] = xmlRead.ReadString();
                                                    break;
                                                case XmlNodeType.EndElement:
                                                    bFind = false;
                                                    break;
                                            }
                                        }
                                    }

                                }
                                break;
                        }

                    }

                    xmlRead.Close();
                }
                catch
                {
                    xmlRead.Close();

                    if (APromptError)
                        MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrProfileCorrupted"), App.AppTitle);
                    else
                        Util.PrintDebug(MeltazoUtil.GetResourceString("resStrErrProfileCorrupted") + ": " + AFilename);
                    return false;
                }

                // The id check is skipped in SaveTHXProfileOnly mode. Otherwise a file without
                // device_id is rejected just like an incompatible one.
                if (ACheckHardwareID && !ProductInfo.SaveTHXProfileOnly())
                {
                    if ((!AHashList.Contains(strXMLDeviceID)) || (!CheckCompatibility((string)AHashList[strXMLDeviceID])))
                    {
                        if (APromptError)
                            MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrProfileIncompatible"), App.AppTitle);
                        else
                            Util.PrintDebug(MeltazoUtil.GetResourceString("resStrErrProfileIncompatible") + ": " + AFilename);
                        return false;
                    }
                }

                // Runs only after a successful parse. This makes control-ID keys available to
                // CompareMeltazoSettings, CheckIDModified and the apply methods.
                UpdateXMLListToMeltazoID(AHashList);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Decides whether a profile saved with device id ADeviceID fits the current device; the
        /// stored id's prefix (case-sensitive) picks the rule. "USB" ids must match exactly,
        /// ignoring case. "HDAUDIO" and "PCI" ids must match up to their last "SUBSYS_" part. Any
        /// other prefix is always accepted.
        /// </summary>
        private bool CheckCompatibility(string ADeviceID)
        {
            if (ADeviceID.StartsWith("USB"))
                return (ADeviceID.ToUpper() == CurrentHardwareID.ToUpper());
            else if (ADeviceID.StartsWith("HDAUDIO") || ADeviceID.StartsWith("PCI"))
            {
                // the IDs without their subsystem part, where they have one
                int nSubsys1 = ADeviceID.LastIndexOf("SUBSYS_");
                // For example, "PCI\VEN_AAAA&DEV_BBBB&SUBSYS_1111" and
                // "PCI\VEN_AAAA&DEV_BBBB&SUBSYS_2222" both become "PCI\VEN_AAAA&DEV_BBBB&" and
                // match. An id without "SUBSYS_" is compared whole.
                int nSubsys2 = CurrentHardwareID.LastIndexOf("SUBSYS_");
                string sDeviceBaseID = nSubsys1 < 0 ? ADeviceID : ADeviceID.Remove(nSubsys1);
                string sCurrentBaseID = nSubsys2 < 0 ? CurrentHardwareID : CurrentHardwareID.Remove(nSubsys2);
                return (sDeviceBaseID.ToUpper() == sCurrentBaseID.ToUpper());
            }
            else
                return true;
        }

        /// <summary>
        /// Moves a value from its string key to its control-ID key. A missing key is skipped, which
        /// leaves that control unset by apply and uncompared by CheckIDModified. The Add throws if
        /// the ID key already exists.
        /// </summary>
        private void ReplaceHashListKey(Hashtable AHashList, string AOriginalKey, MeltazoControlID ANewKey)
        {
            if (AHashList.ContainsKey(AOriginalKey))
            {
                AHashList.Add(ANewKey, AHashList[AOriginalKey]);
                AHashList.Remove(AOriginalKey);
            }
        }

        /// <summary>
        /// Rekeys "element_attribute" strings to control IDs. Keys not listed here stay as strings,
        /// and the lookups by control ID never see them. The THX groups are always mapped; in
        /// SaveTHXProfileOnly mode the method returns before mapping the other groups.
        /// </summary>
        private void UpdateXMLListToMeltazoID(Hashtable AHashList)
        {
            // THX Tru
            ReplaceHashListKey(AHashList, strXMLSurround + "_" + strXMLEnable, MeltazoControlID.THXSurroundEnable);
            ReplaceHashListKey(AHashList, strXMLSurround + "_" + strXMLLevel, MeltazoControlID.THXSurroundValue);
            ReplaceHashListKey(AHashList, strXMLCrystalizer + "_" + strXMLEnable, MeltazoControlID.THXCrystalEnable);
            ReplaceHashListKey(AHashList, strXMLCrystalizer + "_" + strXMLLevel, MeltazoControlID.THXCrystalValue);
            ReplaceHashListKey(AHashList, strXMLBass + "_" + strXMLEnable, MeltazoControlID.THXBassEnable);
            ReplaceHashListKey(AHashList, strXMLBass + "_" + strXMLLevel, MeltazoControlID.THXBassValue);
            ReplaceHashListKey(AHashList, strXMLBass + "_" + strXMLCrossoverFreq, MeltazoControlID.THXBassFreqValue);
            ReplaceHashListKey(AHashList, strXMLSmartVolume + "_" + strXMLEnable, MeltazoControlID.THXSmrtVolEnable);
            ReplaceHashListKey(AHashList, strXMLSmartVolume + "_" + strXMLLevel, MeltazoControlID.THXSmrtVolValue);
            ReplaceHashListKey(AHashList, strXMLSmartVolume + "_" + strXMLMode, MeltazoControlID.THXSmrtVolMode);
            ReplaceHashListKey(AHashList, strXMLDialogPlus + "_" + strXMLEnable, MeltazoControlID.THXDlgPlusEnable);
            ReplaceHashListKey(AHashList, strXMLDialogPlus + "_" + strXMLLevel, MeltazoControlID.THXDlgPlusValue);

            // The value is copied to the all-speaker key before the original string key is moved
            // to the individual-speaker key, because ReplaceHashListKey removes the string key.
            if (AHashList.ContainsKey(strXMLSetting + "_" + strXMLEnable))     // the one attribute maps to both check boxes
                AHashList.Add(MeltazoControlID.THXAllSpeakerDistanceCheckBox, AHashList[strXMLSetting + "_" + strXMLEnable]);
            ReplaceHashListKey(AHashList, strXMLSetting + "_" + strXMLEnable, MeltazoControlID.THXIndividualSpeakerDistanceCheckBox);
            ReplaceHashListKey(AHashList, strXMLSetting + "_" + strXMLControlForAllSpeaker, MeltazoControlID.THXControlForAllSpeaker);
            
            // THX Tru
            if (ProductInfo.SaveTHXProfileOnly())
                return;
            
            // VIP
            ReplaceHashListKey(AHashList, strXMLVoiceFX + "_" + strXMLEnable, MeltazoControlID.MicVoiceFXEnable);
            // VoiceFX preset is stored as a number and is later applied through SetActivePreset,
            // not as a plain parameter.
            ReplaceHashListKey(AHashList, strXMLVoiceFX + "_" + strXMLPreset, MeltazoControlID.MicVoiceFXActivePreset);
            ReplaceHashListKey(AHashList, strXMLVIPSmartVolume + "_" + strXMLEnable, MeltazoControlID.MicSmrtVolEnable);
            ReplaceHashListKey(AHashList, strXMLVIPSmartVolume + "_" + strXMLLevel, MeltazoControlID.MicSmrtVolValue);
            ReplaceHashListKey(AHashList, strXMLNoiseReduction + "_" + strXMLEnable, MeltazoControlID.MicNoiseEnable);
            ReplaceHashListKey(AHashList, strXMLAEC + "_" + strXMLEnable, MeltazoControlID.MicEchoEnable);
            ReplaceHashListKey(AHashList, strXMLVoiceFcs + "_" + strXMLEnable, MeltazoControlID.MicVoiceFcsEnable);
            ReplaceHashListKey(AHashList, strXMLVoiceFcs + "_" + strXMLLevel, MeltazoControlID.MicVoiceFcsValue);

            // Speaker
            ReplaceHashListKey(AHashList, strXMLSpkCfg + "_" + strXMLMode, MeltazoControlID.SpkConfig);
            // The speaker configuration keys are mapped and applied from files, but
            // CompareMeltazoSettings does not check them.
            ReplaceHashListKey(AHashList, strXMLSpkCfg + "_" + strXMLPhySpkCfg, MeltazoControlID.SpkPhysicalSpkConfig);
            ReplaceHashListKey(AHashList, strXMLSpkCfg + "_" + strXMLSpkSize, MeltazoControlID.SpkSizeSpkConfig);
            ReplaceHashListKey(AHashList, strXMLSwfMgt + "_" + strXMLEnable, MeltazoControlID.SpkSwfMgtEnable);
            ReplaceHashListKey(AHashList, strXMLSwfMgt + "_" + strXMLCrossoverFreq, MeltazoControlID.SpkSwfMgtFreqValue);
            // swf_mgt_gain holds a true/false string, so it maps to the boost switch.
            ReplaceHashListKey(AHashList, strXMLSwfMgt + "_" + strXMLGain, MeltazoControlID.SpkSwfBoostEnable);

            // Cinematic
            ReplaceHashListKey(AHashList, strXMLDecDRC + "_" + strXMLMode, MeltazoControlID.CineDecDRCMode);
            ReplaceHashListKey(AHashList, strXMLDecDPL + "_" + strXMLMode, MeltazoControlID.CineDecDPLMode);
            ReplaceHashListKey(AHashList, strXMLDecDDEx + "_" + strXMLMode, MeltazoControlID.CineDecDDExMode);

            // Graphic EQ
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLEnable, MeltazoControlID.EqualizerEnable);
            // Mapped so the preset can be applied; CheckModified and CompareMeltazoSettings never
            // compare it.
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLPreset, MeltazoControlID.EqualizerActivePreset);
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLPreamp, MeltazoControlID.EqualizerPreamp);
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLBand1, MeltazoControlID.EqualizerBand1);
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLBand2, MeltazoControlID.EqualizerBand2);
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLBand3, MeltazoControlID.EqualizerBand3);
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLBand4, MeltazoControlID.EqualizerBand4);
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLBand5, MeltazoControlID.EqualizerBand5);
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLBand6, MeltazoControlID.EqualizerBand6);
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLBand7, MeltazoControlID.EqualizerBand7);
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLBand8, MeltazoControlID.EqualizerBand8);
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLBand9, MeltazoControlID.EqualizerBand9);
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLBand10, MeltazoControlID.EqualizerBand10);

            // EAX Env Recerb
            ReplaceHashListKey(AHashList, strXMLEAXEnv + "_" + strXMLEnable, MeltazoControlID.EAXEnvEnable);
            // Same preset handling as VoiceFX. InsertEAXReverbSettings writes this attribute only
            // when the EAX3 feature is present, so older files may lack it.
            ReplaceHashListKey(AHashList, strXMLEAXEnv + "_" + strXMLLevel, MeltazoControlID.EAXEnvValue);
            ReplaceHashListKey(AHashList, strXMLEAXEnv + "_" + strXMLPreset, MeltazoControlID.EAX3ActivePreset);
        }

        /// <summary>
        /// Returns true only if every setting the file covers already equals the live value; the
        /// first difference returns false. Most groups are checked only when their element-name
        /// marker is in the table. Noise reduction, echo cancellation and the decoder modes are
        /// checked directly, which is harmless because CheckIDModified returns false for IDs the
        /// file lacks. In SaveTHXProfileOnly mode the check stops after the THX groups.
        /// </summary>
        private bool CompareMeltazoSettings(Hashtable AHashList)
        {
            // THX Tru
            if (AHashList.ContainsKey(strXMLSurround))
            {
                // Each CheckIDModified call asks the control for its live value, so the cost grows
                // with the number of groups in the file.
                if (CheckIDModified(MeltazoControlID.THXSurroundEnable))
                    return false;
                if (CheckIDModified(MeltazoControlID.THXSurroundValue))
                    return false;
            }

            if (AHashList.ContainsKey(strXMLCrystalizer))
            {
                if (CheckIDModified(MeltazoControlID.THXCrystalEnable))
                    return false;
                if (CheckIDModified(MeltazoControlID.THXCrystalValue))
                    return false;
            }
            
            if (AHashList.ContainsKey(strXMLBass))
            {
                if (CheckIDModified(MeltazoControlID.THXBassEnable))
                    return false;
                if (CheckIDModified(MeltazoControlID.THXBassValue))
                    return false;
            }

            if (AHashList.ContainsKey(strXMLSmartVolume))
            {
                if (CheckIDModified(MeltazoControlID.THXSmrtVolEnable))
                    return false;
                if (CheckIDModified(MeltazoControlID.THXSmrtVolValue))
                    return false;
                if (CheckIDModified(MeltazoControlID.THXSmrtVolMode))
                    return false;
            }

            if (AHashList.ContainsKey(strXMLDialogPlus))
            {
                if (CheckIDModified(MeltazoControlID.THXDlgPlusEnable))
                    return false;
                if (CheckIDModified(MeltazoControlID.THXDlgPlusValue))
                    return false;
            }


            // THX Tru
            if (ProductInfo.SaveTHXProfileOnly())
                return true;
            
            // VIP
            if (AHashList.ContainsKey(strXMLVoiceFX))
            {
                if (CheckIDModified(MeltazoControlID.MicVoiceFXEnable))
                    return false;
                if (CheckIDModified(MeltazoControlID.MicVoiceFXActivePreset))
                    return false;
            }

            if (AHashList.ContainsKey(strXMLVIPSmartVolume))
            {
                if (CheckIDModified(MeltazoControlID.MicSmrtVolEnable))
                    return false;
                if (CheckIDModified(MeltazoControlID.MicSmrtVolValue))
                    return false;
            }

            // No group guard is needed here: if the file has no aec or noise_reduction element,
            // CheckIDModified finds no key and returns false.
            if (CheckIDModified(MeltazoControlID.MicNoiseEnable))
                return false;
            if (CheckIDModified(MeltazoControlID.MicEchoEnable))
                return false;


            if (AHashList.ContainsKey(strXMLVoiceFcs))
            {
                if (CheckIDModified(MeltazoControlID.MicVoiceFcsEnable))
                    return false;
                if (CheckIDModified(MeltazoControlID.MicVoiceFcsValue))
                    return false;
            }

            if (AHashList.ContainsKey(strXMLSwfMgt))
            {
                if (CheckIDModified(MeltazoControlID.SpkSwfMgtEnable))
                    return false;
                if (CheckIDModified(MeltazoControlID.SpkSwfMgtFreqValue))
                    return false;
                if (CheckIDModified(MeltazoControlID.SpkSwfBoostEnable))
                    return false;
            }

            // Cinematic
            if (CheckIDModified(MeltazoControlID.CineDecDRCMode))
                return false;
            // The decoder modes are compared as their integer strings, for example "0" against
            // "0".
            if (CheckIDModified(MeltazoControlID.CineDecDPLMode))
                return false;
            if (CheckIDModified(MeltazoControlID.CineDecDDExMode))
                return false;



            // Graphic EQ
            if (AHashList.ContainsKey(strXMLEqualizer))
            {
                // The preset is skipped on purpose in both places; see CheckModified. Only the
                // enable, preamp and band values decide the match.
                if (CheckIDModified(MeltazoControlID.EqualizerEnable))
                    return false;
                if (CheckIDModified(MeltazoControlID.EqualizerPreamp))
                    return false;
                if (CheckIDModified(MeltazoControlID.EqualizerBand1))
                    return false;
                if (CheckIDModified(MeltazoControlID.EqualizerBand2))
                    return false;
                if (CheckIDModified(MeltazoControlID.EqualizerBand3))
                    return false;
                if (CheckIDModified(MeltazoControlID.EqualizerBand4))
                    return false;
                if (CheckIDModified(MeltazoControlID.EqualizerBand5))
                    return false;
                if (CheckIDModified(MeltazoControlID.EqualizerBand6))
                    return false;
                if (CheckIDModified(MeltazoControlID.EqualizerBand7))
                    return false;
                if (CheckIDModified(MeltazoControlID.EqualizerBand8))
                    return false;
                if (CheckIDModified(MeltazoControlID.EqualizerBand9))
                    return false;
                if (CheckIDModified(MeltazoControlID.EqualizerBand10))
                    return false;
            }

            // EAX Env Recerb
            if (AHashList.ContainsKey(strXMLEAXEnv))
            {
                // The preset ID is compared only if the file had a preset attribute, since a
                // missing key never counts as modified.
                if (CheckIDModified(MeltazoControlID.EAXEnvEnable))
                    return false;
                if (CheckIDModified(MeltazoControlID.EAXEnvValue))
                    return false;
                if (CheckIDModified(MeltazoControlID.EAX3ActivePreset))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Case-insensitive: "True" and "TRUE" give true, and any other text, including "1", gives
        /// false.
        /// </summary>
        private bool StringToBool(string AValue)
        {
            return AValue.ToLower() == "true";
        }

        /// <summary>
        /// Parses with Convert.ToUInt32 and maps any failure to 0. For example, "-1" overflows and
        /// "abc" is not a number, and both give 0. A bad value in a file therefore becomes 0
        /// instead of an error.
        /// </summary>
        private uint StringToUInt(string AValue)
        {
            try
            {
                return Convert.ToUInt32(AValue);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// This and the three setters below write only IDs the file supplied, so settings missing
        /// from a file keep their live values.
        /// </summary>
        private void SetMeltazoValueAsBool(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                MalCtrl.SetParamBool(AID, StringToBool((string)AHashList[AID]));
            }
        }

        private void SetMeltazoValueAsInt(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                MalCtrl.SetParamInt(AID, StringToUInt((string)AHashList[AID]));
            }
        }

        /// <summary>
        /// Sets a preset by number through SetActivePreset, which is a different call from
        /// SetParamInt.
        /// </summary>
        private void SetMeltazoValueAsPreset(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                MalCtrl.SetActivePreset(AID, StringToUInt((string)AHashList[AID]));
            }
        }

        /// <summary>
        /// Float text is parsed by Util.ConvertStringToFloat. The saved text is in invariant
        /// culture, for example "0.5".
        /// </summary>
        private void SetMeltazoValueAsFloat(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                MalCtrl.SetParamFloat(AID, Util.ConvertStringToFloat((string)AHashList[AID]));
            }
        }

        /// <summary>
        /// Compares the file text to the live text first and writes only on a difference. If the
        /// live value cannot be read, nothing is written.
        /// </summary>
        private void CheckAndSetMeltazoValueAsFloat(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                string sValue = (string)AHashList[AID];
                string sCurrentValue;

                if (MalCtrl.GetParamAsString(AID, out sCurrentValue))
                {
                    if (sCurrentValue != sValue)
                    {
                        float fValue = Util.ConvertStringToFloat(sValue);
                        MalCtrl.SetParamFloat(AID, fValue);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the file's values to the device in a fixed order: speaker, THX, microphone,
        /// decoder, equalizer, reverb. In SaveTHXProfileOnly mode only the THX groups are written.
        /// Each group writes only the keys present in the table.
        /// </summary>
        private void ApplyMeltazoSettings(Hashtable AHashList)
        {
            if (!ProductInfo.SaveTHXProfileOnly())
            {
                ApplySpeakerSettings(AHashList);
            }

            ApplyTHXTruStudioSettings(AHashList);

            if (!ProductInfo.SaveTHXProfileOnly())
            {
                ApplyVIPSettings(AHashList);
                ApplyCinematicSettings(AHashList);
                ApplyEqualizerSettings(AHashList);
                ApplyEAXReverbSettings(AHashList);
            }
        }

        /// <summary>
        /// Each group is written only when its element name is in the table, that is, only when the
        /// file had that element.
        /// </summary>
        private void ApplyTHXTruStudioSettings(Hashtable AHashList)
        {
            // THX Tru
            if (AHashList.ContainsKey(strXMLSurround))
            {
                SetMeltazoValueAsBool(AHashList, MeltazoControlID.THXSurroundEnable);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.THXSurroundValue);
            }

            if (AHashList.ContainsKey(strXMLCrystalizer))
            {
                SetMeltazoValueAsBool(AHashList, MeltazoControlID.THXCrystalEnable);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.THXCrystalValue);
            }
            
            if (AHashList.ContainsKey(strXMLBass))
            {
                SetMeltazoValueAsBool(AHashList, MeltazoControlID.THXBassEnable);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.THXBassValue);
            }

            if (AHashList.ContainsKey(strXMLSmartVolume))
            {
                SetMeltazoValueAsBool(AHashList, MeltazoControlID.THXSmrtVolEnable);
                // The mode is written before the level, so the level is the last value written for
                // this group.
                SetMeltazoValueAsInt(AHashList, MeltazoControlID.THXSmrtVolMode);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.THXSmrtVolValue);
            }

            if (AHashList.ContainsKey(strXMLDialogPlus))
            {
                SetMeltazoValueAsBool(AHashList, MeltazoControlID.THXDlgPlusEnable);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.THXDlgPlusValue);
            }
        }

        /// <summary>
        /// VoiceFX and microphone smart volume are guarded by group markers. Noise reduction, echo
        /// cancellation and voice focus are written whenever their ID keys exist.
        /// </summary>
        private void ApplyVIPSettings(Hashtable AHashList)
        {
            // VIP
            if (AHashList.ContainsKey(strXMLVoiceFX))
            {
                SetMeltazoValueAsBool(AHashList, MeltazoControlID.MicVoiceFXEnable);
                SetMeltazoValueAsPreset(AHashList, MeltazoControlID.MicVoiceFXActivePreset);
            }

            if (AHashList.ContainsKey(strXMLVIPSmartVolume))
            {
                SetMeltazoValueAsBool(AHashList, MeltazoControlID.MicSmrtVolEnable);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicSmrtVolValue);
            }

            SetMeltazoValueAsBool(AHashList, MeltazoControlID.MicNoiseEnable);
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.MicEchoEnable);
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.MicVoiceFcsEnable);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFcsValue);
        }

        /// <summary>
        /// Writes the ScoutModeOnOff entry if the table has it; UpdateXMLListToMeltazoID never
        /// creates that key.
        /// </summary>
        private void ApplyScoutModeSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.ScoutModeOnOff);
        }

        /// <summary>
        /// The speaker configuration IDs are written only when an spkcfg element was present, and
        /// the subwoofer IDs only when swf_mgt was present.
        /// </summary>
        private void ApplySpeakerSettings(Hashtable AHashList)
        {
            if (AHashList.ContainsKey(strXMLSpkCfg))
            {
                SetMeltazoValueAsInt(AHashList, MeltazoControlID.SpkConfig);
                SetMeltazoValueAsInt(AHashList, MeltazoControlID.SpkPhysicalSpkConfig);
                SetMeltazoValueAsInt(AHashList, MeltazoControlID.SpkSizeSpkConfig);
            }

            if (AHashList.ContainsKey(strXMLSwfMgt))
            {
                SetMeltazoValueAsBool(AHashList, MeltazoControlID.SpkSwfMgtEnable);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.SpkSwfMgtFreqValue);
                SetMeltazoValueAsBool(AHashList, MeltazoControlID.SpkSwfBoostEnable);
            }
        }

        /// <summary>
        /// No group guard: each decoder mode is written whenever its ID key exists, and the keys
        /// exist only if the file had the element.
        /// </summary>
        private void ApplyCinematicSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsInt(AHashList, MeltazoControlID.CineDecDRCMode);
            SetMeltazoValueAsInt(AHashList, MeltazoControlID.CineDecDPLMode);
            SetMeltazoValueAsInt(AHashList, MeltazoControlID.CineDecDDExMode);
        }

        /// <summary>
        /// Guarded by the input_retask marker, but the MixerMultiplexInput key itself is not
        /// produced by UpdateXMLListToMeltazoID.
        /// </summary>
        private void ApplyMixerInputDeviceSettings(Hashtable AHashList)
        {
            if (AHashList.ContainsKey(strXMLInputRetask))
            {
                SetMeltazoValueAsInt(AHashList, MeltazoControlID.MixerMultiplexInput);
            }
        }

        /// <summary>
        /// The enable and preset are written before the preamp and bands, so the file's band values
        /// are the last ones written.
        /// </summary>
        private void ApplyEqualizerSettings(Hashtable AHashList)
        {
            if (AHashList.ContainsKey(strXMLEqualizer))
            {
                SetMeltazoValueAsBool(AHashList, MeltazoControlID.EqualizerEnable);
                SetMeltazoValueAsPreset(AHashList, MeltazoControlID.EqualizerActivePreset);
                // In the checked mode only values whose text differs are written; in the other
                // mode every value present is written.
                if (CheckPresetValueBeforeApply)
                {
                    CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerPreamp);
                    CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand1);
                    CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand2);
                    CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand3);
                    CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand4);
                    CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand5);
                    CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand6);
                    CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand7);
                    CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand8);
                    CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand9);
                    CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand10);
                }
                else
                {
                    SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerPreamp);
                    SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand1);
                    SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand2);
                    SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand3);
                    SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand4);
                    SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand5);
                    SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand6);
                    SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand7);
                    SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand8);
                    SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand9);
                    SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand10);
                }
            }
        }

        /// <summary>
        /// Enable, level and preset are all written under the eax_effects marker; a file without
        /// the preset attribute leaves the live preset unchanged.
        /// </summary>
        private void ApplyEAXReverbSettings(Hashtable AHashList)
        {
            if (AHashList.ContainsKey(strXMLEAXEnv))
            {
                SetMeltazoValueAsBool(AHashList, MeltazoControlID.EAXEnvEnable);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EAXEnvValue);
                SetMeltazoValueAsPreset(AHashList, MeltazoControlID.EAX3ActivePreset);
            }
        }

        /// <summary>
        /// Writes JackDeviceConfig if the table holds that ID key; UpdateXMLListToMeltazoID never
        /// adds it.
        /// </summary>
        private void ApplyJackSetupSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsInt(AHashList, MeltazoControlID.JackDeviceConfig);
        }

        /// <summary>
        /// Writes the bit-match switch and S/PDIF source if the table holds those ID keys;
        /// UpdateXMLListToMeltazoID never adds them.
        /// </summary>
        private void ApplyAdvanceSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.AdvBitMatch);
            SetMeltazoValueAsInt(AHashList, MeltazoControlID.AdvSpdifOutSource);
        }

        /// <summary>
        /// Fills the settings element from live values. The THX groups are always written; in
        /// SaveTHXProfileOnly mode nothing else is. The call order fixes the element order in the
        /// file: THX, microphone, speaker, decoder, equalizer, reverb.
        /// </summary>
        private void InsertMeltazoSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            InsertTHXTruStudioSettings(xmlDoc, xmlEle);

            if (ProductInfo.SaveTHXProfileOnly())
                return;

            InsertVIPSettings(xmlDoc, xmlEle);
            InsertSpeakerSettings(xmlDoc, xmlEle);

            InsertCinematicSettings(xmlDoc, xmlEle);
            InsertEqualizerSettings(xmlDoc, xmlEle);
            InsertEAXReverbSettings(xmlDoc, xmlEle);
        }

        /// <summary>
        /// Writes one element per THX feature the control reports. Each attribute is written only
        /// if its getter succeeds, so an element can end up with no attributes. On load, such an
        /// element still sets the group marker, but it supplies no values.
        /// </summary>
        private void InsertTHXTruStudioSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            bool bValue;
            float fValue;
            uint iValue;
            XmlElement xmlTmpEle;

            // THX Tru
            if (MalCtrl.HasFeatureID(_etFeature.ETF_THX_SurroundFX))
            {
                xmlTmpEle = xmlDoc.CreateElement(strXMLSurround);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXSurroundEnable, out bValue))
                    xmlTmpEle.SetAttribute(strXMLEnable, (bValue ? strXMLTrue : strXMLFalse));
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXSurroundValue, out fValue))
                    xmlTmpEle.SetAttribute(strXMLLevel, fValue.ToString(CultureInfo.InvariantCulture));
                xmlEle.AppendChild(xmlTmpEle);
            }

            if (MalCtrl.HasFeatureID(_etFeature.ETF_THX_Crystalizer))
            {
                xmlTmpEle = xmlDoc.CreateElement(strXMLCrystalizer);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXCrystalEnable, out bValue))
                    xmlTmpEle.SetAttribute(strXMLEnable, (bValue ? strXMLTrue : strXMLFalse));
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXCrystalValue, out fValue))
                    xmlTmpEle.SetAttribute(strXMLLevel, fValue.ToString(CultureInfo.InvariantCulture));
                xmlEle.AppendChild(xmlTmpEle);
            }

            if (MalCtrl.HasFeatureID(_etFeature.ETF_THX_Bass))
            {
                xmlTmpEle = xmlDoc.CreateElement(strXMLBass);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXBassEnable, out bValue))
                    xmlTmpEle.SetAttribute(strXMLEnable, (bValue ? strXMLTrue : strXMLFalse));
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXBassValue, out fValue))
                    xmlTmpEle.SetAttribute(strXMLLevel, fValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXBassFreqValue, out fValue))
                    xmlTmpEle.SetAttribute(strXMLCrossoverFreq, fValue.ToString(CultureInfo.InvariantCulture));
                xmlEle.AppendChild(xmlTmpEle);
            }

            if (MalCtrl.HasFeatureID(_etFeature.ETF_THX_SmartVolume))
            {
                xmlTmpEle = xmlDoc.CreateElement(strXMLSmartVolume);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXSmrtVolEnable, out bValue))
                    xmlTmpEle.SetAttribute(strXMLEnable, (bValue ? strXMLTrue : strXMLFalse));
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXSmrtVolValue, out fValue))
                    xmlTmpEle.SetAttribute(strXMLLevel, fValue.ToString(CultureInfo.InvariantCulture));
                // The mode is an unsigned integer written with ToString(), for example "2".
                if (MalCtrl.GetParamInt(MeltazoControlID.THXSmrtVolMode, out iValue))
                    xmlTmpEle.SetAttribute(strXMLMode, iValue.ToString());
                xmlEle.AppendChild(xmlTmpEle);
            }

            if (MalCtrl.HasFeatureID(_etFeature.ETF_THX_DialogPlus))
            {
                xmlTmpEle = xmlDoc.CreateElement(strXMLDialogPlus);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXDlgPlusEnable, out bValue))
                    xmlTmpEle.SetAttribute(strXMLEnable, (bValue ? strXMLTrue : strXMLFalse));
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXDlgPlusValue, out fValue))
                    xmlTmpEle.SetAttribute(strXMLLevel, fValue.ToString(CultureInfo.InvariantCulture));
                xmlEle.AppendChild(xmlTmpEle);
            }
        }

        /// <summary>
        /// Microphone features. Noise reduction and echo cancellation carry only an enable
        /// attribute, while VoiceFX stores a preset number instead of a level.
        /// </summary>
        private void InsertVIPSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            bool bValue;
            float fValue;
            uint iValue;
            XmlElement xmlTmpEle;

            // VIP
            if (MalCtrl.HasFeatureID(_etFeature.ETF_VIP_VoiceFX))
            {
                xmlTmpEle = xmlDoc.CreateElement(strXMLVoiceFX);
                if (MalCtrl.GetParamBool(MeltazoControlID.MicVoiceFXEnable, out bValue))
                    xmlTmpEle.SetAttribute(strXMLEnable, (bValue ? strXMLTrue : strXMLFalse));
                if (MalCtrl.GetActivePreset(MeltazoControlID.MicVoiceFXActivePreset, out iValue))
                    xmlTmpEle.SetAttribute(strXMLPreset, iValue.ToString());
                xmlEle.AppendChild(xmlTmpEle);
            }

            if (MalCtrl.HasFeatureID(_etFeature.ETF_VIP_SmartVolume))
            {
                xmlTmpEle = xmlDoc.CreateElement(strXMLVIPSmartVolume);
                if (MalCtrl.GetParamBool(MeltazoControlID.MicSmrtVolEnable, out bValue))
                    xmlTmpEle.SetAttribute(strXMLEnable, (bValue ? strXMLTrue : strXMLFalse));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicSmrtVolValue, out fValue))
                    xmlTmpEle.SetAttribute(strXMLLevel, fValue.ToString(CultureInfo.InvariantCulture));
                xmlEle.AppendChild(xmlTmpEle);
            }

            if (MalCtrl.HasFeatureID(_etFeature.ETF_VIP_NoiseReduction))
            {
                xmlTmpEle = xmlDoc.CreateElement(strXMLNoiseReduction);
                if (MalCtrl.GetParamBool(MeltazoControlID.MicNoiseEnable, out bValue))
                    xmlTmpEle.SetAttribute(strXMLEnable, (bValue ? strXMLTrue : strXMLFalse));
                xmlEle.AppendChild(xmlTmpEle);
            }

            if (MalCtrl.HasFeatureID(_etFeature.ETF_VIP_EchoCancellation))
            {
                xmlTmpEle = xmlDoc.CreateElement(strXMLAEC);
                if (MalCtrl.GetParamBool(MeltazoControlID.MicEchoEnable, out bValue))
                    xmlTmpEle.SetAttribute(strXMLEnable, (bValue ? strXMLTrue : strXMLFalse));
                xmlEle.AppendChild(xmlTmpEle);
            }

            if (MalCtrl.HasFeatureID(_etFeature.ETF_VIP_VoxFocus))
            {
                xmlTmpEle = xmlDoc.CreateElement(strXMLVoiceFcs);
                if (MalCtrl.GetParamBool(MeltazoControlID.MicVoiceFcsEnable, out bValue))
                    xmlTmpEle.SetAttribute(strXMLEnable, (bValue ? strXMLTrue : strXMLFalse));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFcsValue, out fValue))
                    xmlTmpEle.SetAttribute(strXMLLevel, fValue.ToString(CultureInfo.InvariantCulture));
                xmlEle.AppendChild(xmlTmpEle);
            }
        }

        /// <summary>
        /// Writes a scout_mode element only when the control has the ID and its value can be read,
        /// so no empty element is produced.
        /// </summary>
        private void InsertScoutModeSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            if (MalCtrl.HasMeltazoControlID(MeltazoControlID.ScoutModeOnOff))
            {
                bool bValue;
                if (MalCtrl.GetParamBool(MeltazoControlID.ScoutModeOnOff, out bValue))
                {
                    XmlElement xmlTmpEle = xmlDoc.CreateElement(strXMLScoutMode);
                    xmlTmpEle.SetAttribute(strXMLEnable, (bValue ? strXMLTrue : strXMLFalse));
                    xmlEle.AppendChild(xmlTmpEle);
                }
            }
        }

        /// <summary>
        /// Writes only subwoofer management (enable, crossover and boost). The gain attribute
        /// receives the boost switch as true/false.
        /// </summary>
        private void InsertSpeakerSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            if (MalCtrl.HasFeatureID(_etFeature.ETF_ARKSys_SWFMgt))
            {
                bool bValue;
                float fValue;
                XmlElement xmlTmpEle = xmlDoc.CreateElement(strXMLSwfMgt);
                if (MalCtrl.GetParamBool(MeltazoControlID.SpkSwfMgtEnable, out bValue))
                    xmlTmpEle.SetAttribute(strXMLEnable, (bValue ? strXMLTrue : strXMLFalse));
                if (MalCtrl.GetParamFloat(MeltazoControlID.SpkSwfMgtFreqValue, out fValue))
                    xmlTmpEle.SetAttribute(strXMLCrossoverFreq, fValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamBool(MeltazoControlID.SpkSwfBoostEnable, out bValue))
                    xmlTmpEle.SetAttribute(strXMLGain, (bValue ? strXMLTrue : strXMLFalse));
                xmlEle.AppendChild(xmlTmpEle);
            }
        }

        /// <summary>
        /// Unlike the THX groups, each decoder element is created only when its mode can be read,
        /// so these elements are never written empty.
        /// </summary>
        private void InsertCinematicSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            if (MalCtrl.HasFeatureID(_etFeature.ETF_CTENC_Decoder))
            {
                uint iValue;
                XmlElement xmlTmpEle;
                if (MalCtrl.GetParamInt(MeltazoControlID.CineDecDRCMode, out iValue))
                {
                    xmlTmpEle = xmlDoc.CreateElement(strXMLDecDRC);
                    xmlTmpEle.SetAttribute(strXMLMode, iValue.ToString());
                    xmlEle.AppendChild(xmlTmpEle);
                }

                if (MalCtrl.GetParamInt(MeltazoControlID.CineDecDPLMode, out iValue))
                {
                    xmlTmpEle = xmlDoc.CreateElement(strXMLDecDPL);
                    xmlTmpEle.SetAttribute(strXMLMode, iValue.ToString());
                    xmlEle.AppendChild(xmlTmpEle);
                }

                if (MalCtrl.GetParamInt(MeltazoControlID.CineDecDDExMode, out iValue))
                {
                    xmlTmpEle = xmlDoc.CreateElement(strXMLDecDDEx);
                    xmlTmpEle.SetAttribute(strXMLMode, iValue.ToString());
                    xmlEle.AppendChild(xmlTmpEle);
                }
            }
        }

        /// <summary>
        /// Writes input_retask with an index attribute when the multiplex input can be read; the
        /// apply side expects the "input_retask" marker.
        /// </summary>
        private void InsertMixerInputDeviceSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            if (MalCtrl.HasMeltazoControlID(MeltazoControlID.MixerMultiplexInput))
            {
                uint iValue;
                if (MalCtrl.GetParamInt(MeltazoControlID.MixerMultiplexInput, out iValue))
                {
                    XmlElement xmlTmpEle = xmlDoc.CreateElement(strXMLInputRetask);
                    xmlTmpEle.SetAttribute(strXMLIndex, iValue.ToString());
                    xmlEle.AppendChild(xmlTmpEle);
                }
            }
        }

        /// <summary>
        /// One graphic_eq element holds the enable, the preset number, the preamp and ten band
        /// attributes, band0 to band9. Each attribute is written only if its getter succeeds.
        /// </summary>
        private void InsertEqualizerSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            if (MalCtrl.HasFeatureID(_etFeature.ETF_SBX_GraphicEQ))
            {
                bool bValue;
                float fValue;
                uint iValue;
                XmlElement xmlTmpEle = xmlDoc.CreateElement(strXMLEqualizer);
                if (MalCtrl.GetParamBool(MeltazoControlID.EqualizerEnable, out bValue))
                    xmlTmpEle.SetAttribute(strXMLEnable, (bValue ? strXMLTrue : strXMLFalse));
                if (MalCtrl.GetActivePreset(MeltazoControlID.EqualizerActivePreset, out iValue))
                    xmlTmpEle.SetAttribute(strXMLPreset, iValue.ToString());
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerPreamp, out fValue))
                    xmlTmpEle.SetAttribute(strXMLPreamp, fValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand1, out fValue))
                    xmlTmpEle.SetAttribute(strXMLBand1, fValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand2, out fValue))
                    xmlTmpEle.SetAttribute(strXMLBand2, fValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand3, out fValue))
                    xmlTmpEle.SetAttribute(strXMLBand3, fValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand4, out fValue))
                    xmlTmpEle.SetAttribute(strXMLBand4, fValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand5, out fValue))
                    xmlTmpEle.SetAttribute(strXMLBand5, fValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand6, out fValue))
                    xmlTmpEle.SetAttribute(strXMLBand6, fValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand7, out fValue))
                    xmlTmpEle.SetAttribute(strXMLBand7, fValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand8, out fValue))
                    xmlTmpEle.SetAttribute(strXMLBand8, fValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand9, out fValue))
                    xmlTmpEle.SetAttribute(strXMLBand9, fValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand10, out fValue))
                    xmlTmpEle.SetAttribute(strXMLBand10, fValue.ToString(CultureInfo.InvariantCulture));
                xmlEle.AppendChild(xmlTmpEle);
            }
        }

        /// <summary>
        /// Enable and level are written whenever the reverb feature exists. The preset is added
        /// only when EAX3 is also present, so files from other devices may lack it.
        /// </summary>
        private void InsertEAXReverbSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            if (MalCtrl.HasFeatureID(_etFeature.ETF_SBX_AREX))
            {
                bool bValue;
                float fValue;
                uint iValue;

                XmlElement xmlTmpEle = xmlDoc.CreateElement(strXMLEAXEnv);
                if (MalCtrl.GetParamBool(MeltazoControlID.EAXEnvEnable, out bValue))
                    xmlTmpEle.SetAttribute(strXMLEnable, (bValue ? strXMLTrue : strXMLFalse));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EAXEnvValue, out fValue))
                    xmlTmpEle.SetAttribute(strXMLLevel, fValue.ToString(CultureInfo.InvariantCulture));
                if (MalCtrl.HasFeatureID(_etFeature.ETF_SBX_EAX3))
                {
                    if (MalCtrl.GetActivePreset(MeltazoControlID.EAX3ActivePreset, out iValue))
                        xmlTmpEle.SetAttribute(strXMLPreset, iValue.ToString());
                }

                xmlEle.AppendChild(xmlTmpEle);
            }
        }

        /// <summary>
        /// Writes jack_setup with a mode attribute when the control has the ID and the value can be
        /// read.
        /// </summary>
        private void InsertJackSetupSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            if (MalCtrl.HasMeltazoControlID(MeltazoControlID.JackDeviceConfig))
            {
                uint iValue;
                if (MalCtrl.GetParamInt(MeltazoControlID.JackDeviceConfig, out iValue))
                {
                    XmlElement xmlTmpEle = xmlDoc.CreateElement(strXMLJackSetup);
                    xmlTmpEle.SetAttribute(strXMLMode, iValue.ToString());
                    xmlEle.AppendChild(xmlTmpEle);
                }
            }
        }

        /// <summary>
        /// Bit match is stored as an enable flag and the S/PDIF source as an index attribute, each
        /// only when its ID exists and can be read.
        /// </summary>
        private void InsertAdvanceSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            bool bValue;
            uint iValue;
            XmlElement xmlTmpEle;

            if (MalCtrl.HasMeltazoControlID(MeltazoControlID.AdvBitMatch))
            {
                if (MalCtrl.GetParamBool(MeltazoControlID.AdvBitMatch, out bValue))
                {
                    xmlTmpEle = xmlDoc.CreateElement(strXMLBitMatch);
                    xmlTmpEle.SetAttribute(strXMLEnable, (bValue ? strXMLTrue : strXMLFalse));
                    xmlEle.AppendChild(xmlTmpEle);
                }
            }

            if (MalCtrl.HasMeltazoControlID(MeltazoControlID.AdvSpdifOutSource))
            {
                if (MalCtrl.GetParamInt(MeltazoControlID.AdvSpdifOutSource, out iValue))
                {
                    xmlTmpEle = xmlDoc.CreateElement(strXMLSpdifOutSource);
                    xmlTmpEle.SetAttribute(strXMLIndex, iValue.ToString());
                    xmlEle.AppendChild(xmlTmpEle);
                }
            }
        }
    }
}
