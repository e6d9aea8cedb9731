/*
 * Shows hardware sound profiles as tabs, one tab per distinct main index, with up to four avatar
 * slots per tab, and an info panel that lists each profile's stored effect settings. When the
 * shown profile is the manager's current one, the panel compares the stored settings with live
 * sound-core values, highlights the differences and enables Save. Loaded or ResetPage builds the
 * tabs, and checking a tab fills the avatars. UpdateHWProfilePanelInfo then marks the avatar of
 * the current profile, and ShowProfileInfo defers the actual redraw, UpdateProfileInfo, through
 * the dispatcher. The shared flag bUpdateUI suppresses avatar clicks while the page sets its own
 * controls. CurrentValueList caches live values: it is filled once after each clear and then
 * refreshed one control at a time by UpdateFeature.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using System.Collections.Generic;

namespace Meltazo
{
    public partial class HWProfilePage : MeltazoPage
    {
        /// <summary>
        /// Source of the profile list, the current profile and the sound-core object; its status
        /// events drive selection and detail redraws on this page.
        /// </summary>
        private MeltazoHWProfile HWProfileMgr = null;
        /// <summary>
        /// Signature used to queue HandleUpdateHWProfileInfo on the dispatcher with the profile as
        /// its single argument.
        /// </summary>
        private delegate void HWProfileInfoFunction(HWProfileObject AHWProfile);
        /// <summary>
        /// Four fixed avatar slots in display order; UpdateHWProfileTab never fills more than this
        /// many profiles per tab.
        /// </summary>
        private CTProfileAvatar[] ProfileAvatarList = null;
        /// <summary>
        /// Avatar whose profile matches the manager's current profile by main and sub index, or
        /// null when no visible slot holds it; mouse-leave returns the panel to it.
        /// </summary>
        private CTProfileAvatar CurrentProfileAvatar = null;
        /// <summary>
        /// Profile last drawn in the info panel; ShowProfileInfo skips a non-forced redraw when
        /// asked for this same profile again.
        /// </summary>
        private HWProfileObject CurrentHWProfile = null;

        /// <summary>
        /// True while the page writes its own control state, so avatar clicks raised during that
        /// time are ignored.
        /// </summary>
        private bool bUpdateUI = false;
        /// <summary>
        /// True until the page has been built; while it is set UpdateFeature does nothing, and the
        /// next Loaded event builds the page.
        /// </summary>
        private bool bFirstLaunch = true;
        /// <summary>
        /// Set when a value changed while the page was not to be redrawn at once; the next Loaded
        /// event redraws the panel and clears it.
        /// </summary>
        private bool PanelInfoChangeNotify = false;

        /// <summary>
        /// Live values as strings, keyed by MeltazoControlID; only keys already present can be
        /// refreshed, and a missing key reads as "0".
        /// </summary>
        private Hashtable CurrentValueList = new Hashtable();

        /// <summary>
        /// Wires the avatar slots and the manager's status event; building tabs and values waits
        /// for Loaded or ResetPage.
        /// </summary>
        public HWProfilePage(MeltazoHWProfile AHWProfileMgr)
        {
            InitializeComponent();

            HWProfileMgr = AHWProfileMgr;
            // Selection and detail changes made through the manager, including the page's own
            // clicks, come back through this handler.
            HWProfileMgr.MeltazoHWProfileStatusChanged += new MeltazoHWProfileStatusChangedEventHandler<MeltazoHWProfileStatusID>(OnMeltazoHWProfileStatusChanged);

            ProfileAvatarList = new CTProfileAvatar[4];
            ProfileAvatarList[0] = ProfileAvatar1;
            ProfileAvatarList[1] = ProfileAvatar2;
            ProfileAvatarList[2] = ProfileAvatar3;
            ProfileAvatarList[3] = ProfileAvatar4;

            // All four avatars share the same handlers, which tell them apart by the sender.
            for (int i = 0; i < ProfileAvatarList.Length; i++)
            {
                ProfileAvatarList[i].ProfileAvatarMouseClick += new ProfileAvatarSelectedEventHandler(HandleProfileAvatarMouseClick);
                ProfileAvatarList[i].MouseEnter += new System.Windows.Input.MouseEventHandler(HandleProfileAvatarMouseEnter);
                ProfileAvatarList[i].MouseLeave += new System.Windows.Input.MouseEventHandler(HandleProfileAvatarMouseLeave);
            }
        }

        /// <summary>
        /// Clicking asks the manager to select the avatar's profile and waits for
        /// ProfileSelectedChanged to redraw. A false result resets just that avatar to Unselected.
        /// Clicking the avatar that is already current does nothing.
        /// </summary>
        private void HandleProfileAvatarMouseClick(object sender)
        {
            // Clicks raised while the page itself is updating controls must not start a new
            // selection.
            if (bUpdateUI) return;

            if (sender is CTProfileAvatar)
            {
                CTProfileAvatar AProfileAvatar = sender as CTProfileAvatar;
                if (CurrentProfileAvatar != AProfileAvatar)
                {
                    if (!HWProfileMgr.SelectHWProfile(AProfileAvatar.HWProfile)) AProfileAvatar.CurrentAvatarState = CTProfileAvatar.AvatarState.Unselected;
                }
            }
        }

        /// <summary>
        /// Name and avatar changes need no panel work here. A detail change forces a redraw only
        /// when it concerns the profile on display. A selection change re-marks the avatars and the
        /// panel.
        /// </summary>
        private void OnMeltazoHWProfileStatusChanged(Object Sender, MeltazoHWProfileStatusID AID, int AProfileIndex)
        {
            switch (AID)
            {
                case MeltazoHWProfileStatusID.ProfileNameChanged:
                case MeltazoHWProfileStatusID.ProfileAvatarChanged:
                    break;
                case MeltazoHWProfileStatusID.ProfileDetailChanged:
                    // Forced, so the same-profile shortcut in ShowProfileInfo does not skip the
                    // redraw.
                    if (CurrentHWProfile != null && CurrentHWProfile.ProfileIndex == AProfileIndex) ShowProfileInfo(CurrentHWProfile, true);
                    break;
                case MeltazoHWProfileStatusID.ProfileSelectedChanged:
                    UpdateHWProfilePanelInfo();
                    break;
            }
        }

        /// <summary>
        /// Hovering previews the hovered avatar's profile in the panel and moves the arrow under
        /// it.
        /// </summary>
        private void HandleProfileAvatarMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is CTProfileAvatar)
            {
                CTProfileAvatar AProfileAvatar = sender as CTProfileAvatar;
                if (AProfileAvatar != null)
                {
                    ShowAvatarProfileInfo(AProfileAvatar);
                }
            }
        }

        /// <summary>
        /// With no current avatar, ShowAvatarProfileInfo falls back to the manager's current
        /// profile and hides the arrow.
        /// </summary>
        private void HandleProfileAvatarMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ShowAvatarProfileInfo(CurrentProfileAvatar);
        }
        #region Overload method of MeltazoPage

		/// <summary>
		/// True rebuilds at once and marks the page as built; false marks it unbuilt, so the next
		/// Loaded event rebuilds it.
		/// </summary>
		public override void ResetPage(bool AUpdateNow)
        {
            if (AUpdateNow)
            {
                bFirstLaunch = false;
                InitializePage();
            }
            else
                bFirstLaunch = true;
        }

        /// <summary>
        /// Reacts to one control changing elsewhere. The SBX master switch refreshes its button and
        /// the current avatar state, and changes in the three effect groups refresh the cached
        /// value. The panel is then redrawn now or on the next Loaded event.
        /// </summary>
        public void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {
            if (bFirstLaunch)
            {
                Util.PrintDebug("HWProfilePage: Do not need to update");
                return;
            }

            // Guards the SBX button update so avatar clicks raised meanwhile are ignored.
            bUpdateUI = true;

            if (AID == MeltazoControlID.SBXMasterOnOff)
            {
                UpdateSBXMasterOnOff();
            }
            else
            {
                switch (AGroupID)
                {
                    case MeltazoGroupID.THXTruStudioPro:
                    case MeltazoGroupID.Equalizer:
                    case MeltazoGroupID.MicrophoneLineIn:
                        // False when the ID is not cached, for example when its feature is absent
                        // or the cache has not been filled yet, so no redraw follows.
                        if (UpdateCurrentValue(AID))
                        {
                            if (AUpdateNow) ShowProfileInfo(CurrentHWProfile, true);
                            else PanelInfoChangeNotify = true;
                        }
                        break;
                }
            }

            bUpdateUI = false;
        }
        #endregion

        /// <summary>
        /// The first Loaded event builds the page. Later ones only apply a redraw deferred by
        /// UpdateFeature.
        /// </summary>
        private void HWProfilePg_Loaded(object sender, RoutedEventArgs e)
        {
            if (bFirstLaunch)
            {
                bFirstLaunch = false;
                InitializePage();
            }
            else
            {
                if (PanelInfoChangeNotify)
                {
                    ShowProfileInfo(CurrentHWProfile, true);
                    PanelInfoChangeNotify = false;
                }
            }
        }

        /// <summary>
        /// Emptying the cache lets InitializeCurrentValue refill it, because that method only runs
        /// on an empty list.
        /// </summary>
        private void ClearCurrentValueList()
        {
            CurrentValueList.Clear();
        }

        /// <summary>
        /// The SBX grid's visibility is set in InitializeControls, and UpdateControls depends on
        /// it, since UpdateSBXMasterOnOff does nothing unless the grid is visible.
        /// </summary>
        private void InitializePage()
        {
            ClearCurrentValueList();
            InitializeControls();
            UpdateControls();
        }

        private void InitializeControls()
        {
            // Tab checking during InitializeHWProfileTab can raise selection-related work; the
            // flag keeps avatar clicks out meanwhile.
            bUpdateUI = true;

            InitializeSBXMasterOnOff();
            InitializeHWProfileTab();

            bUpdateUI = false;
        }

        private void UpdateControls()
        {
            bUpdateUI = true;

            UpdateSBXMasterOnOff();

            bUpdateUI = false;
        }

        /// <summary>
        /// Removes every tab, empties all four avatars and hides the panel before the tabs are
        /// rebuilt.
        /// </summary>
        private void ClearProfilePage()
        {
            gridHWProfileTab.Children.Clear();
            for (int i = 0; i < ProfileAvatarList.Length; i++)
                ProfileAvatarList[i].AssignHWProfile(null);
            gridHWProfileInfo.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The SBX grid is shown only when the sound core validates the parameter. With no sound
        /// core its visibility is left unchanged.
        /// </summary>
        private void InitializeSBXMasterOnOff()
        {
            SoundCoreObject AScObject = HWProfileMgr.GetSoundCoreObject();
            if (AScObject != null)
            {
                gridSBXMaster.Visibility = AScObject.ValidateParamInfo(MeltazoControlID.SBXMasterOnOff) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only acts while the SBX grid is visible. A failed read disables and unchecks the button,
        /// and the current avatar then shows the SBX-off state because IsChecked is false.
        /// </summary>
        private void UpdateSBXMasterOnOff()
        {
            if (gridSBXMaster.Visibility == Visibility.Visible)
            {
                SoundCoreObject AScObject = HWProfileMgr.GetSoundCoreObject();
                if (AScObject != null)
                {
                    bool SBXOnOff;
                    if (AScObject.GetParamBool(MeltazoControlID.SBXMasterOnOff, out SBXOnOff))
                    {
                        btnSBXMaster.IsEnabled = true;
                        btnSBXMaster.IsChecked = SBXOnOff;
                    }
                    else
                    {
                        btnSBXMaster.IsEnabled = false;
                        btnSBXMaster.IsChecked = false;
                    }

                    if (CurrentProfileAvatar != null)
                    {
                        // The avatar state mirrors the button, so an unreadable switch shows as
                        // off.
                        CurrentProfileAvatar.CurrentAvatarState = (btnSBXMaster.IsChecked == true) ? CTProfileAvatar.AvatarState.SelectedWithSBXOn : CTProfileAvatar.AvatarState.SelectedWithSBXOff;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one tab per distinct MainIndex, in the order the profiles appear. Checking a tab
        /// raises its Checked event, which fills the avatars through UpdateHWProfileTab.
        /// </summary>
        private void InitializeHWProfileTab()
        {
            ClearProfilePage();

            if (HWProfileMgr != null)
            {
                List<uint> ProfileTabList = new List<uint>();

                List<HWProfileObject> AHWProfileList = HWProfileMgr.GetHWProfileList();
                if (AHWProfileList.Count > 0)
                {
                    for (int i = 0; i < AHWProfileList.Count; i++)
                    {
                        // Add new tab
                        bool bExist = false;
                        // A main index is added only the first time it is seen; for example main
                        // indexes 1, 1, 2 give the tabs 1 and 2.
                        for (int j = 0; j < ProfileTabList.Count; j++)
                        {
                            if (ProfileTabList.Contains(AHWProfileList[i].MainIndex))
                            {
                                bExist = true;
                                break;
                            }
                        }
                        if (!bExist) ProfileTabList.Add(AHWProfileList[i].MainIndex);
                    }

                    for (int i = 0; i < ProfileTabList.Count; i++)
                        gridHWProfileTab.Children.Add(CreateNewProfileTab(ProfileTabList[i]));

                    // Select the tab of the current profile, otherwise the first tab
                    HWProfileObject ACurrentHWProfile = HWProfileMgr.CurrentHWProfile;
                    // The tab of the current profile is checked if one matches; with no current
                    // profile the first tab is checked instead. If the current profile's main
                    // index has no tab, no tab is checked.
                    if (ACurrentHWProfile != null)
                    {
                        uint AMainID = ACurrentHWProfile.MainIndex;
                        for (int i = 0; i < gridHWProfileTab.Children.Count; i++)
                        {
                            // Tag holds the boxed uint set in CreateNewProfileTab, so this
                            // unboxing cast matches it.
                            if ((UInt32)(gridHWProfileTab.Children[i] as RadioButton).Tag == AMainID)
                            {
                                (gridHWProfileTab.Children[i] as RadioButton).IsChecked = true;
                                break;
                            }
                        }
                    }
                    else if (gridHWProfileTab.Children.Count > 0) (gridHWProfileTab.Children[0] as RadioButton).IsChecked = true;

                    // With a single tab the title row is hidden; when the profile list is empty
                    // this block is skipped and the title is left unchanged.
                    if (gridHWProfileTab.Children.Count <= 1) gridHWProfileTitle.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Fills the slots in list order with the profiles of this main index and clears the rest.
        /// For example, 6 matches show the first 4, and 2 matches clear slots 2 and 3. It then
        /// re-marks the current avatar.
        /// </summary>
        private void UpdateHWProfileTab(uint AMainID)
        {
            int AvatarIndex = 0;

            if (HWProfileMgr != null)
            {
                List<HWProfileObject> AHWProfileList = HWProfileMgr.GetHWProfileList();
                for (int i = 0; i < AHWProfileList.Count; i++)
                {
                    HWProfileObject AHWProfile = AHWProfileList[i];
                    if (AHWProfile.MainIndex == AMainID)
                    {
                        ProfileAvatarList[AvatarIndex].AssignHWProfile(AHWProfile);
                        AvatarIndex++;
                    }
                    // Stops once the fourth slot is filled so AvatarIndex never goes past the
                    // array.
                    if (AvatarIndex > (ProfileAvatarList.Length - 1))
                    {
                        break;
                    }
                }
            }

            for (int i = AvatarIndex; i < ProfileAvatarList.Length; i++)
            {
                ProfileAvatarList[i].AssignHWProfile(null);
            }

            UpdateHWProfilePanelInfo();
        }

        /// <summary>
        /// Hides the panel, unselects the previous avatar and marks the slot whose main and sub
        /// index equal the manager's current profile. If the current profile lives on another tab,
        /// no avatar is marked and the panel falls back to that profile. If there is no current
        /// profile, the panel stays hidden and the old avatar keeps its state.
        /// </summary>
        private void UpdateHWProfilePanelInfo()
        {
            gridHWProfileInfo.Visibility = Visibility.Hidden;
            if (HWProfileMgr != null)
            {
                HWProfileObject ACurrentHWProfile = HWProfileMgr.CurrentHWProfile;
                if (ACurrentHWProfile != null)
                {
                    if (CurrentProfileAvatar != null)
                    {
                        CurrentProfileAvatar.CurrentAvatarState = CTProfileAvatar.AvatarState.Unselected;
                        CurrentProfileAvatar = null;
                    }

                    for (int i = 0; i < ProfileAvatarList.Length; i++)
                    {
                        HWProfileObject ANewHWProfile = ProfileAvatarList[i].HWProfile;
                        if (ANewHWProfile != null && ANewHWProfile.MainIndex == ACurrentHWProfile.MainIndex && ANewHWProfile.SubIndex == ACurrentHWProfile.SubIndex)
                        {
                            CurrentProfileAvatar = ProfileAvatarList[i];
                            ProfileAvatarList[i].CurrentAvatarState = GetCurrentAvatarOnOffState();
                        }
                    }

                    // With CurrentProfileAvatar still null, the panel shows the manager's current
                    // profile and the arrow is hidden.
                    ShowAvatarProfileInfo(CurrentProfileAvatar);
                }
            }
        }

        /// <summary>
        /// Defaults to SelectedWithSBXOn when there is no sound core, the SBX parameter does not
        /// validate, or the read fails.
        /// </summary>
        private CTProfileAvatar.AvatarState GetCurrentAvatarOnOffState()
        {
            CTProfileAvatar.AvatarState ANewAvatarState = CTProfileAvatar.AvatarState.SelectedWithSBXOn;

            SoundCoreObject AScObject = HWProfileMgr.GetSoundCoreObject();
            if (AScObject != null)
            {
                if (AScObject.ValidateParamInfo(MeltazoControlID.SBXMasterOnOff))
                {
                    bool bSBXOn;
                    if (AScObject.GetParamBool(MeltazoControlID.SBXMasterOnOff, out bSBXOn))
                    {
                        if (bSBXOn) ANewAvatarState = CTProfileAvatar.AvatarState.SelectedWithSBXOn;
                        else ANewAvatarState = CTProfileAvatar.AvatarState.SelectedWithSBXOff;
                    }
                }
            }

            return ANewAvatarState;
        }

        /// <summary>
        /// Tag stores the tab id, which InitializeHWProfileTab and HandleProfileTabChecked read
        /// back as a uint.
        /// </summary>
        private RadioButton CreateNewProfileTab(uint ATabID)
        {
            RadioButton ANewProfileTab = new RadioButton();
            ANewProfileTab.Content = MeltazoHWProfileUtil.GetProfileGroupName(ATabID);
            ANewProfileTab.Tag = ATabID;
            ANewProfileTab.Style = MeltazoUtil.GetResourceStyle("TabRadioButtonStyle");
            ANewProfileTab.Checked += new RoutedEventHandler(HandleProfileTabChecked);

            return ANewProfileTab;
        }

        /// <summary>
        /// Runs whether the tab was checked by the user or by InitializeHWProfileTab.
        /// </summary>
        private void HandleProfileTabChecked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton)
            {
                UpdateHWProfileTab((uint)(sender as RadioButton).Tag);
            }
        }

        /// <summary>
        /// Uses a non-forced show, so hovering over the already-displayed profile only makes the
        /// panel visible again.
        /// </summary>
        private void ShowAvatarProfileInfo(CTProfileAvatar AProfileAvatar)
        {
            if (AProfileAvatar != null)
            {
                ShowProfileInfo(AProfileAvatar.HWProfile, false);
            }
            else
            {
                if (HWProfileMgr != null)
                {
                    ShowProfileInfo(HWProfileMgr.CurrentHWProfile, false);
                }
            }

            SetPanelPointerPosition(AProfileAvatar);
        }

        /// <summary>
        /// Places the arrow under the middle of the avatar, in gridHWProfileMain coordinates, by
        /// changing only the left margin; a null avatar hides it.
        /// </summary>
        private void SetPanelPointerPosition(CTProfileAvatar AProfileAvatar)
        {
            if (AProfileAvatar != null)
            {
                // Set position of information panel pointer
                System.Windows.Point ACriticalPoint = AProfileAvatar.TransformToAncestor(gridHWProfileMain).Transform(new System.Windows.Point(0, 0));
                // Example: an avatar at X 200 with width 100 and an arrow of width 20 gives 200 +
                // 50 - 10 - 36 = 204.
                ACriticalPoint.X += AProfileAvatar.ActualWidth / 2 - imgHWProfileArrow.Width / 2 - 36;
                // Convert.ToInt32 rounds to the nearest whole pixel, with halves going to the even
                // number.
                ACriticalPoint.X = System.Convert.ToInt32(ACriticalPoint.X);
                Thickness AThickness = imgHWProfileArrow.Margin;
                AThickness.Left = ACriticalPoint.X;
                imgHWProfileArrow.Margin = AThickness;
                imgHWProfileArrow.Visibility = Visibility.Visible;
            }
            else imgHWProfileArrow.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// An ID the profile does not hold counts as a match; otherwise the stored string must
        /// equal the cached live value, which is "0" when not cached.
        /// </summary>
        private Boolean CompareProfileValue(HWProfileObject AHWProfile, MeltazoControlID AID)
        {
            string AProfileValue = "";
            if (AHWProfile.GetHWProfileEffectValueAsString(AID, ref AProfileValue))
            {
                return (AProfileValue == GetCurrentValueAsString(AID));
            }
            return true;
        }

        /// <summary>
        /// Refreshes only IDs already cached, reading presets through GetActivePresetAsString and
        /// everything else through GetParamAsHWProfileString, the same way InitializeCurrentValue
        /// filled them. Returns false when the ID is uncached, there is no sound core, or the read
        /// fails.
        /// </summary>
        private bool UpdateCurrentValue(MeltazoControlID AID)
        {
            if (CurrentValueList.ContainsKey(AID))
            {
                SoundCoreObject AScObject = HWProfileMgr.GetSoundCoreObject();
                if (AScObject != null)
                {
                    string ACurrentValue;
                    if (AID == MeltazoControlID.EqualizerActivePreset || AID == MeltazoControlID.MicVoiceFXActivePreset)
                    {
                        if (AScObject.GetActivePresetAsString(AID, out ACurrentValue))
                        {
                            CurrentValueList[AID] = ACurrentValue;
                            return true;
                        }
                    }
                    else
                    {
                        if (AScObject.GetParamAsHWProfileString(AID, out ACurrentValue))
                        {
                            CurrentValueList[AID] = ACurrentValue;
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Hashtable.Add throws on a duplicate key. InitializeCurrentValue runs only on an empty
        /// list and adds each ID once, so no duplicate arises there. A failed read leaves the ID
        /// out, and it then reads as "0".
        /// </summary>
        private void AddCurrentValueListWithString(SoundCoreObject AScObject, MeltazoControlID AID)
        {
            string ACurrentValue;
            if (AScObject.GetParamAsHWProfileString(AID, out ACurrentValue))
                CurrentValueList.Add(AID, ACurrentValue);
        }

        private void AddCurrentValueListWithPresetString(SoundCoreObject AScObject, MeltazoControlID AID)
        {
            string ACurrentValue;
            if (AScObject.GetActivePresetAsString(AID, out ACurrentValue))
                CurrentValueList.Add(AID, ACurrentValue);
        }

        /// <summary>
        /// Fills the cache once per clear with the IDs of each feature the sound core reports. With
        /// no sound core the list stays empty and the next call tries again.
        /// </summary>
        private void InitializeCurrentValue()
        {
            if (CurrentValueList.Count == 0)
            {
                SoundCoreObject AScObject = HWProfileMgr.GetSoundCoreObject();
                if (AScObject != null)
                {
                    if (AScObject.HasFeatureID(CTSoundCore._etFeature.ETFEATUREVSSHRD))
                    {
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.THXSurroundEnable);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.THXSurroundValue);
                    }

                    if (AScObject.HasFeatureID(CTSoundCore._etFeature.ETFEATURECRYSTALIZER))
                    {
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.THXCrystalEnable);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.THXCrystalValue);
                    }

                    if (AScObject.HasFeatureID(CTSoundCore._etFeature.ETFEATUREPREMIUM))
                    {
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.THXBassEnable);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.THXBassValue);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.THXBassFreqValue);
                    }

                    if (AScObject.HasFeatureID(CTSoundCore._etFeature.ETFEATUREPLAYBACKSVM))
                    {
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.THXSmrtVolEnable);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.THXSmrtVolValue);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.THXSmrtVolMode);
                    }

                    if (AScObject.HasFeatureID(CTSoundCore._etFeature.ETFEATUREDIALOG))
                    {
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.THXDlgPlusEnable);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.THXDlgPlusValue);
                    }

                    if (AScObject.HasFeatureID(CTSoundCore._etFeature.ETFEATUREEQ))
                    {
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.EqualizerEnable);
                        // Presets are cached as preset strings, and UpdateCurrentValue refreshes
                        // these two IDs the same way.
                        AddCurrentValueListWithPresetString(AScObject, MeltazoControlID.EqualizerActivePreset);

                        AddCurrentValueListWithString(AScObject, MeltazoControlID.EqualizerPreamp);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.EqualizerBand1);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.EqualizerBand2);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.EqualizerBand3);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.EqualizerBand4);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.EqualizerBand5);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.EqualizerBand6);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.EqualizerBand7);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.EqualizerBand8);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.EqualizerBand9);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.EqualizerBand10);
                    }

                    if (AScObject.HasFeatureID(CTSoundCore._etFeature.ETFEATUREISPFX))
                    {
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.MicVoiceFXEnable);
                        AddCurrentValueListWithPresetString(AScObject, MeltazoControlID.MicVoiceFXActivePreset);
                    }

                    if (AScObject.HasFeatureID(CTSoundCore._etFeature.ETFEATURESMV))
                    {
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.MicSmrtVolEnable);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.MicSmrtVolValue);
                    }

                    if (AScObject.HasFeatureID(CTSoundCore._etFeature.ETFEATUREISPNS))
                    {
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.MicNoiseEnable);
                    }

                    if (AScObject.HasFeatureID(CTSoundCore._etFeature.ETFEATUREISPAEC))
                    {
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.MicEchoEnable);
                    }

                    if (AScObject.HasFeatureID(CTSoundCore._etFeature.ETFEATUREUBM))
                    {
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.MicVoiceFcsEnable);
                        AddCurrentValueListWithString(AScObject, MeltazoControlID.MicVoiceFcsValue);
                    }
                }
            }
        }

        /// <summary>
        /// A null profile hides the panel. The same profile without force just shows the panel
        /// again. Otherwise the profile is recorded as shown, and an uninitialized profile has its
        /// content hidden so stale numbers are not seen. The real redraw is then queued at Loaded
        /// priority.
        /// </summary>
        private void ShowProfileInfo(HWProfileObject AHWProfile, bool AForceUpdate)
        {
            if(AHWProfile != null)
            {
                if (AHWProfile == CurrentHWProfile && !AForceUpdate)
                {
                    gridHWProfileInfo.Visibility = Visibility.Visible;
                    return;
                }

                // Recorded before the queued redraw runs, so further non-forced calls for this
                // profile return early instead of queuing again.
                CurrentHWProfile = AHWProfile;

                // Need to update initial value to component for showing number
                if (!AHWProfile.HasInitialized && !AForceUpdate)
                {
                    gridHWProfileContent.Visibility = Visibility.Hidden;
                    gridHWProfileCtrls.Visibility = Visibility.Hidden;
                }

                gridHWProfileInfo.Visibility = Visibility.Visible;

                // To avoid ShowProfileInfo be called many times by UpdateHWProfilePanelInfo
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new HWProfileInfoFunction(HandleUpdateHWProfileInfo), AHWProfile);
            }
            else gridHWProfileInfo.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Adapts the dispatcher delegate to UpdateProfileInfo.
        /// </summary>
        private void HandleUpdateHWProfileInfo(HWProfileObject AHWProfile)
        {
            UpdateProfileInfo(AHWProfile);
        }

        /// <summary>
        /// Compares against live values only when the profile is the manager's current one.
        /// Otherwise every current value equals the stored one, so nothing is highlighted. Each
        /// Define call sets its labels and returns whether the values differ, and the results are
        /// combined to decide whether Save is enabled.
        /// </summary>
        private void UpdateProfileInfo(HWProfileObject AHWProfile)
        {
            if (HWProfileMgr.InitializeHWProfile(AHWProfile))
            {
                bool bShowCurrentValue = (AHWProfile == HWProfileMgr.CurrentHWProfile);
                // Does nothing when the cache is already filled.
                if (bShowCurrentValue) InitializeCurrentValue();

                bool bModified = false;

                if (gridSBXMaster.Visibility == Visibility.Visible)
                {
                    // The SBX controls are only usable while the current profile is on display.
                    gridSBXMasterCtrls.Visibility = bShowCurrentValue ? Visibility.Visible : Visibility.Hidden;
                }

                // THX TruStudio Pro
                bModified |= DefineEffectEnableValue(AHWProfile, MeltazoControlID.THXSurroundEnable, MeltazoControlID.THXSurroundValue, lblHWProfileSurround, lblHWProfileSurroundValue, "%", bShowCurrentValue);
                bModified |= DefineEffectEnableValue(AHWProfile, MeltazoControlID.THXCrystalEnable, MeltazoControlID.THXCrystalValue, lblHWProfileCrystalizer, lblHWProfileCrystalizerValue, "%", bShowCurrentValue);
                bModified |= DefineEffectEnableValue(AHWProfile, MeltazoControlID.THXBassEnable, MeltazoControlID.THXBassValue, lblHWProfileBass, lblHWProfileBassValue, "%", bShowCurrentValue);
                bModified |= DefineEffectValue(AHWProfile, MeltazoControlID.THXBassFreqValue, lblHWProfileBassFreq, lblHWProfileBassFreqValue, "Hz", bShowCurrentValue);
                bModified |= DefineEffectEnableValue(AHWProfile, MeltazoControlID.THXSmrtVolEnable, MeltazoControlID.THXSmrtVolValue, lblHWProfileSmartVol, lblHWProfileSmartVolValue, "%", bShowCurrentValue);
                // SVM Mode
                bModified |= DefineEffectPlaybackSVMMode(AHWProfile, MeltazoControlID.THXSmrtVolMode, lblHWProfileSmartVolMode, bShowCurrentValue);
                bModified |= DefineEffectEnableValue(AHWProfile, MeltazoControlID.THXDlgPlusEnable, MeltazoControlID.THXDlgPlusValue, lblHWProfileDialogPlus, lblHWProfileDialogPlusValue, "%", bShowCurrentValue);
                // A section is shown if any of its titled rows is visible; the bass frequency and
                // smart volume mode rows do not count toward this.
                gridHWProfileTHX.Visibility = (lblHWProfileSurround.Visibility == Visibility.Visible | 
                                               lblHWProfileCrystalizer.Visibility == Visibility.Visible | 
                                               lblHWProfileBass.Visibility == Visibility.Visible | 
                                               lblHWProfileSmartVol.Visibility == Visibility.Visible | 
                                               lblHWProfileDialogPlus.Visibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;

                // The speaker section is always collapsed by this method.
                gridHWProfileSpk.Visibility = Visibility.Collapsed;

                // Equalizer Profile
                bModified |= DefineEffectPreset(AHWProfile, MeltazoControlID.EqualizerEnable, MeltazoControlID.EqualizerActivePreset, null, lblHWProfileEQValue, bShowCurrentValue);
                // The equalizer has no separate title label, so the section follows the value
                // label.
                gridHWProfileEQ.Visibility = lblHWProfileEQValue.Visibility;


                // Voice Control
                bModified |= DefineEffectPreset(AHWProfile, MeltazoControlID.MicVoiceFXEnable, MeltazoControlID.MicVoiceFXActivePreset, lblHWProfileCVFX, lblHWProfileCVFXValue, bShowCurrentValue);
                bModified |= DefineEffectEnableValue(AHWProfile, MeltazoControlID.MicSmrtVolEnable, MeltazoControlID.MicSmrtVolValue, lblHWProfileCVSVol, lblHWProfileCVSVolValue, "%", bShowCurrentValue);
                bModified |= DefineEffectEnable(AHWProfile, MeltazoControlID.MicNoiseEnable, lblHWProfileCVNR, lblHWProfileCVNRValue, bShowCurrentValue);
                bModified |= DefineEffectEnable(AHWProfile, MeltazoControlID.MicEchoEnable, lblHWProfileCVAEC, lblHWProfileCVAECValue, bShowCurrentValue);
                bModified |= DefineEffectEnableValue(AHWProfile, MeltazoControlID.MicVoiceFcsEnable, MeltazoControlID.MicVoiceFcsValue, lblHWProfileCVFocus, lblHWProfileCVFocusValue, "°", bShowCurrentValue);
                gridHWProfileCV.Visibility = (lblHWProfileCVFX.Visibility == Visibility.Visible | 
                                              lblHWProfileCVSVol.Visibility == Visibility.Visible | 
                                              lblHWProfileCVNR.Visibility == Visibility.Visible | 
                                              lblHWProfileCVAEC.Visibility == Visibility.Visible | 
                                              lblHWProfileCVFocus.Visibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;

                // Reset and Save appear only for the current, customizable profile, and Save is
                // enabled only when some value differs.
                if (bShowCurrentValue && AHWProfile.IsCustomizable)
                {
                    btnHWProfileReset.Visibility = Visibility.Visible;
                    btnHWProfileSave.Visibility = Visibility.Visible;
                    btnHWProfileSave.IsEnabled = bModified;
                }
                else
                {
                    btnHWProfileReset.Visibility = Visibility.Collapsed;
                    btnHWProfileSave.Visibility = Visibility.Collapsed;
                }
            }

            // Runs even when InitializeHWProfile fails, undoing the hiding done in
            // ShowProfileInfo.
            gridHWProfileContent.Visibility = Visibility.Visible;
            gridHWProfileCtrls.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows an enable/value pair, and returns true if either string differs from the stored
        /// one. The label is hidden when the profile lacks the enable ID, and the title follows the
        /// label.
        /// </summary>
        private Boolean DefineEffectEnableValue(HWProfileObject AHWProfile, MeltazoControlID AEnableID, MeltazoControlID AValueID, Label ALableTitle, Label ALabelValue, String AValueUnit, Boolean AShowCurrentValue)
        {
            Boolean bModified = false;
            String AProfileValue = "";
            if (AHWProfile.GetHWProfileEffectValueAsString(AEnableID, ref AProfileValue))
            {
                ALabelValue.Visibility = Visibility.Visible;
                String ACurrentValue = AShowCurrentValue ? GetCurrentValueAsString(AEnableID) : AProfileValue;

                String AProfileValue2 = "";
                String ACurrentValue2 = "";
                if (AHWProfile.GetHWProfileEffectValueAsString(AValueID, ref AProfileValue2))
                    ACurrentValue2 = AShowCurrentValue ? GetCurrentValueAsString(AValueID) : AProfileValue2;

                if (ACurrentValue == "1")
                {
                    // "%" values are parsed as a float and scaled by 100, so a value of 0.75 shows
                    // as 75%; other units show the raw string.
                    if (AValueUnit == "%") ALabelValue.Content = string.Format("{0}" + AValueUnit, (Util.ConvertStringToFloat(ACurrentValue2) * 100));
                    else ALabelValue.Content = string.Format("{0}" + AValueUnit, ACurrentValue2);
                }
                else
                {
                    ALabelValue.Content = MeltazoUtil.GetResourceString("resStrOff");
                }

                // Any difference in either string highlights the label and marks the profile
                // modified.
                if (AProfileValue == ACurrentValue && AProfileValue2 == ACurrentValue2)
                {
                    ALabelValue.Foreground = MeltazoUtil.GetMainPageFontColor();
                }
                else
                {
                    Util.PrintDebug("Profile Modified " + AEnableID.ToString() + ": " + AProfileValue + " & " + ACurrentValue + " / " + AProfileValue2 + " & " + ACurrentValue2);
                    ALabelValue.Foreground = MeltazoUtil.GetMainPageHighlightFontColor();
                    bModified = true;
                }
            }
            else ALabelValue.Visibility = Visibility.Hidden;
                
            ALableTitle.Visibility = ALabelValue.Visibility;

            return bModified;
        }

        /// <summary>
        /// Shows a single value with its unit appended, for example "80" and "Hz" give "80Hz", and
        /// highlights it when it differs from the stored one.
        /// </summary>
        private Boolean DefineEffectValue(HWProfileObject AHWProfile, MeltazoControlID AValueID, Label ALableTitle, Label ALabelValue, String AValueUnit, Boolean AShowCurrentValue)
        {
            Boolean bModified = false;
            String AProfileValue = "";
            if (AHWProfile.GetHWProfileEffectValueAsString(AValueID, ref AProfileValue))
            {
                ALabelValue.Visibility = Visibility.Visible;
                String ACurrentValue = AShowCurrentValue ? GetCurrentValueAsString(AValueID) : AProfileValue;

                ALabelValue.Content = string.Format("{0}" + AValueUnit, ACurrentValue);

                if (AProfileValue == ACurrentValue)
                {
                    ALabelValue.Foreground = MeltazoUtil.GetMainPageFontColor();
                }
                else
                {
                    Util.PrintDebug("Profile Modified " + AValueID.ToString() + ": " + AProfileValue + " & " + ACurrentValue);
                    ALabelValue.Foreground = MeltazoUtil.GetMainPageHighlightFontColor();
                    bModified = true;
                }
            }
            else ALabelValue.Visibility = Visibility.Hidden;

            ALableTitle.Visibility = ALabelValue.Visibility;

            return bModified;
        }

        /// <summary>
        /// Shows On only for the string "1"; any other value, including the "0" returned for an
        /// uncached ID, shows Off.
        /// </summary>
        private Boolean DefineEffectEnable(HWProfileObject AHWProfile, MeltazoControlID AEnableID, Label ALableTitle, Label ALabelValue, Boolean AShowCurrentValue)
        {
            Boolean bModified = false;
            String AProfileValue = "";
            if (AHWProfile.GetHWProfileEffectValueAsString(AEnableID, ref AProfileValue))
            {
                ALabelValue.Visibility = Visibility.Visible;
                String ACurrentValue = AShowCurrentValue ? GetCurrentValueAsString(AEnableID) : AProfileValue;

                if (ACurrentValue == "1") ALabelValue.Content = MeltazoUtil.GetResourceString("resStrOn");
                else ALabelValue.Content = MeltazoUtil.GetResourceString("resStrOff");

                if (AProfileValue == ACurrentValue)
                {
                    ALabelValue.Foreground = MeltazoUtil.GetMainPageFontColor();
                }
                else
                {
                    Util.PrintDebug("Profile Modified " + AEnableID.ToString() + ": " + AProfileValue + " & " + ACurrentValue);
                    ALabelValue.Foreground = MeltazoUtil.GetMainPageHighlightFontColor();
                    bModified = true;
                }
            }
            else ALabelValue.Visibility = Visibility.Hidden;

            ALableTitle.Visibility = ALabelValue.Visibility;

            return bModified;
        }

        /// <summary>
        /// The mode string is parsed as an int. A mode other than the three known ones hides the
        /// label, but a difference is still highlighted and reported. No title label is passed, so
        /// none is toggled.
        /// </summary>
        private Boolean DefineEffectPlaybackSVMMode(HWProfileObject AHWProfile, MeltazoControlID AModeID, Label ALabelMode, Boolean AShowCurrentValue)
        {
            Boolean bModified = false;
            String AProfileValue = "";
            if (AHWProfile.GetHWProfileEffectValueAsString(AModeID, ref AProfileValue))
            {
                ALabelMode.Visibility = Visibility.Visible;
                String ACurrentValue = AShowCurrentValue ? GetCurrentValueAsString(AModeID) : AProfileValue;

                switch (Util.ConvertStringToInt(ACurrentValue))
                {
                    case (int)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_LOUD:
                        ALabelMode.Content = MeltazoUtil.GetResourceString("resStrFtValueLoud");
                        break;
                    case (int)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NIGHT:
                        ALabelMode.Content = MeltazoUtil.GetResourceString("resStrFtValueNight");
                        break;
                    case (int)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NORMAL:
                        ALabelMode.Content = MeltazoUtil.GetResourceString("resStrFtValueNormal");
                        break;
                    default:
                        ALabelMode.Visibility = Visibility.Hidden;
                        break;
                }

                if (AProfileValue == ACurrentValue)
                {
                    ALabelMode.Foreground = MeltazoUtil.GetMainPageFontColor();
                }
                else
                {
                    Util.PrintDebug("Profile Modified " + AModeID.ToString() + ": " + AProfileValue + " & " + ACurrentValue);
                    ALabelMode.Foreground = MeltazoUtil.GetMainPageHighlightFontColor();
                    bModified = true;
                }
            }
            else ALabelMode.Visibility = Visibility.Hidden;

            return bModified;
        }

        /// <summary>
        /// Shows an enable/preset pair by preset name; the title label may be null, as for the
        /// equalizer.
        /// </summary>
        private Boolean DefineEffectPreset(HWProfileObject AHWProfile, MeltazoControlID AEnableID, MeltazoControlID APresetID, Label ALableTitle, Label ALabelValue, Boolean AShowCurrentValue)
        {
            Boolean bModified = false;
            String AProfileValue = "";
            if (AHWProfile.GetHWProfileEffectValueAsString(AEnableID, ref AProfileValue))
            {

                ALabelValue.Visibility = Visibility.Visible;
                String ACurrentValue = AShowCurrentValue ? GetCurrentValueAsString(AEnableID) : AProfileValue;

                String AProfileValue2 = "";
                String ACurrentValue2 = "";
                Boolean bIsMatched = true;
                if (AHWProfile.GetHWProfileEffectValueAsString(APresetID, ref AProfileValue2))
                    ACurrentValue2 = AShowCurrentValue ? GetCurrentValueAsString(APresetID) : AProfileValue2;

                // For the equalizer with identical enable and preset strings where the preset is
                // "0" (custom), the preset id alone cannot tell whether the bands changed, so the
                // eleven band values are compared as well.
                if (AShowCurrentValue && APresetID == MeltazoControlID.EqualizerActivePreset && AProfileValue == ACurrentValue && AProfileValue2 == ACurrentValue2 && AProfileValue2 == "0")
                    bIsMatched = CheckEqualizerCustomValues(AHWProfile);     // Check if Custom Equilizer Preset data is changed

                if (ACurrentValue == "1")
                {
                    // Only the equalizer and voice-effect presets are named; any other preset ID
                    // leaves the label empty.
                    int nPresetID = Util.ConvertStringToInt(ACurrentValue2);
                    if (APresetID == MeltazoControlID.EqualizerActivePreset)
                        ALabelValue.Content = GetEqualizerPresetName(nPresetID);
                    else if (APresetID == MeltazoControlID.MicVoiceFXActivePreset)
                        ALabelValue.Content = MeltazoUtil.GetVoiceFXFactoryPresetName(nPresetID);
                    else ALabelValue.Content = "";
                }
                else
                {
                    ALabelValue.Content = MeltazoUtil.GetResourceString("resStrOff");
                }

                // A band mismatch from CheckEqualizerCustomValues also counts as a modification.
                if (AProfileValue == ACurrentValue && AProfileValue2 == ACurrentValue2 && bIsMatched)
                {
                    ALabelValue.Foreground = MeltazoUtil.GetMainPageFontColor();
                }
                else
                {
                    Util.PrintDebug("Profile Modified " + AEnableID.ToString() + ": " + AProfileValue + " & " + ACurrentValue + " / " + AProfileValue2 + " & " + ACurrentValue2 + " / Value Match - " + bIsMatched);
                    ALabelValue.Foreground = MeltazoUtil.GetMainPageHighlightFontColor();
                    bModified = true;
                }
            }
            else ALabelValue.Visibility = Visibility.Hidden;

            if (ALableTitle != null) ALableTitle.Visibility = ALabelValue.Visibility;

            return bModified;
        }

        /// <summary>
        /// Id 0 and any id not found in the sound core's preset list fall back to the custom
        /// string. Standard presets get their factory name by id, and other presets use the name
        /// stored in the list.
        /// </summary>
        private String GetEqualizerPresetName(int APresetID)
        {
            String APresetName = MeltazoUtil.GetResourceString("resStrCustom");
            if (APresetID == 0) return APresetName;

            SoundCoreObject AScObject = HWProfileMgr.GetSoundCoreObject();
            if (AScObject != null)
            {
                List<stEnumPresetData> APresetList = new List<stEnumPresetData>();
                if (AScObject.GetPresetList(MeltazoControlID.EqualizerEnumPreset, APresetList))
                {
                    for (int i = 0; i < APresetList.Count; i++)
                    {
                        if (APresetList[i].presetInfo.presetId == APresetID)
                        {
                            if (APresetList[i].presetInfo.presetType == etPresetType.ePresetType_Standard)
                                APresetName = MeltazoUtil.GetEqualizerFactoryPresetName(APresetID);
                            else APresetName = Util.ConvertToUnicodeString(APresetList[i].presetInfo.presetName);
                            break;
                        }
                    }
                }
            }

            return APresetName;
        }

        /// <summary>
        /// Compares the preamp and all ten bands, stopping at the first mismatch; values the
        /// profile does not hold count as matching.
        /// </summary>
        private Boolean CheckEqualizerCustomValues(HWProfileObject AHWProfile)
        {
            MeltazoControlID[] AValueIDList = new MeltazoControlID[] { MeltazoControlID.EqualizerPreamp,
                                                                       MeltazoControlID.EqualizerBand1,
                                                                       MeltazoControlID.EqualizerBand2,
                                                                       MeltazoControlID.EqualizerBand3,
                                                                       MeltazoControlID.EqualizerBand4,
                                                                       MeltazoControlID.EqualizerBand5,
                                                                       MeltazoControlID.EqualizerBand6,
                                                                       MeltazoControlID.EqualizerBand7,
                                                                       MeltazoControlID.EqualizerBand8,
                                                                       MeltazoControlID.EqualizerBand9,
                                                                       MeltazoControlID.EqualizerBand10
                                                                     };

            for (int i = 0; i < AValueIDList.Length; i++)
            {
                if (!CompareProfileValue(AHWProfile, AValueIDList[i])) return false;
            }

            return true;
        }

        /// <summary>
        /// An uncached ID reads as "0", which the Define methods show as off.
        /// </summary>
        private string GetCurrentValueAsString(MeltazoControlID AID)
        {
            if (CurrentValueList.ContainsKey(AID))
                return (String)CurrentValueList[AID];
            return "0";
        }

        /// <summary>
        /// After confirmation the manager's current profile is restored and then selected again, in
        /// that order; Cancel changes nothing.
        /// </summary>
        private void btnHWProfileReset_Click(object sender, RoutedEventArgs e)
        {
            HWProfileObject AHWProfile = HWProfileMgr.CurrentHWProfile;
            if (AHWProfile != null)
            {
                if (MessageBox.Show(string.Format(MeltazoUtil.GetResourceString("resStrConfirmToRestoreProfile"), MeltazoHWProfileUtil.GetHWProfileName(AHWProfile.MainIndex, AHWProfile.SubIndex)), App.AppTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    HWProfileMgr.RestoreHWProfile(AHWProfile);
                    HWProfileMgr.SelectHWProfile(AHWProfile);
                }
            }
        }

        /// <summary>
        /// Always saves the manager's current profile, not a profile that is only being previewed
        /// by hovering.
        /// </summary>
        private void btnHWProfileSave_Click(object sender, RoutedEventArgs e)
        {
            HWProfileObject AHWProfile = HWProfileMgr.CurrentHWProfile;
            if (AHWProfile != null)
            {
                HWProfileMgr.SaveHWProfile(AHWProfile);
            }
        }

        /// <summary>
        /// IsChecked == true maps the indeterminate null state to false before the value is
        /// written.
        /// </summary>
        private void btnSBXMaster_Click(object sender, RoutedEventArgs e)
        {
            SoundCoreObject AScObject = HWProfileMgr.GetSoundCoreObject();
            if (AScObject != null)
            {
                AScObject.SetParamBool(MeltazoControlID.SBXMasterOnOff, btnSBXMaster.IsChecked == true);
            }
        }
    }
}
