/*
 * Drives a compact view that lists THX sound effects and slides to a frame showing one of three
 * child pages: THX, microphone settings or profiles. The constructor builds those pages, and the
 * storyboard resources animate between the list and the chosen page. RefreshTHXPage takes
 * control-ID notifications and copies the matching parameter values into the toggles, the THX
 * child page and the main window's speaker calibration page. A DispatcherTimer switches to the
 * UcEQ control after 4 idle seconds, and MouseEnter brings back the last shown effect; CurrentMode
 * and LastMode hold that state, and the chosen mode is saved to the current-user registry. The
 * Loaded handler must read the feature status before InitializeTHXFeatureControls runs, because
 * ShowFeature and ShowEQOnTimer do nothing while bFeatureStatusRead is false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Threading;
using CTSoundCore;
using System.Windows.Media.Animation;
using static Meltazo.THXEffectControl;
using System.Windows.Threading;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for MiniviewSelectionPage.xaml
    /// </summary>
    public partial class MiniviewSelectionPage : Page
    {
        /// <summary>
        /// BackToMain defaults to false. BtnMiniMic_Click reads it: when it is set and the mic page
        /// is already current, the mic page is refreshed once and the flag is cleared.
        /// </summary>
        public static DependencyProperty BackToMainProperty = DependencyProperty.Register("BackToMain", typeof(bool), typeof(MiniviewSelectionPage), new PropertyMetadata(false));
        public static void SetBackToMainProperty(DependencyObject d, bool use) { d.SetValue(MiniviewSelectionPage.BackToMainProperty, use); }
        public static bool GetBackToMainProperty(DependencyObject d) { return (bool)d.GetValue(MiniviewSelectionPage.BackToMainProperty); }

        /// <summary>
        /// RefreshMiniSelectPage defaults to false and is reached through the static helper pair
        /// below.
        /// </summary>
        public static DependencyProperty RefreshMiniSelectPageProperty = DependencyProperty.Register("RefreshMiniSelectPage", typeof(bool), typeof(MiniviewSelectionPage), new PropertyMetadata(false));
        public static void SetRefreshMiniSelectPageProperty(DependencyObject d, bool use) { d.SetValue(MiniviewSelectionPage.RefreshMiniSelectPageProperty, use); }
        public static bool GetRefreshMiniSelectProperty(DependencyObject d) { return (bool)d.GetValue(MiniviewSelectionPage.RefreshMiniSelectPageProperty); }

        /// <summary>
        /// FirstTime defaults to true, so ResetPage does nothing until a caller sets this property
        /// to false on the page.
        /// </summary>
        public static DependencyProperty FirstTimeProperty = DependencyProperty.Register("FirstTime", typeof(bool), typeof(MiniviewSelectionPage), new PropertyMetadata(true));
        public static void SetFirstTimeProperty(DependencyObject d, bool use) { d.SetValue(MiniviewSelectionPage.FirstTimeProperty, use); }
        public static bool GetFirstTimeProperty(DependencyObject d) { return (bool)d.GetValue(MiniviewSelectionPage.FirstTimeProperty); }


        /// <summary>
        /// MiniviewContext defaults to kctxLoudspeaker and registers OnContextChanged as its change
        /// callback.
        /// </summary>
        public static DependencyProperty MiniviewContextProperty = DependencyProperty.Register("MiniviewContext", typeof(_etContext), typeof(MiniviewSelectionPage), new PropertyMetadata(_etContext.kctxLoudspeaker, OnContextChanged));
        public static void SetMiniviewContextProperty(DependencyObject d, _etContext use) { d.SetValue(MiniviewSelectionPage.MiniviewContextProperty, use); }
        public static _etContext GetMiniviewContextProperty(DependencyObject d) { return (_etContext)d.GetValue(MiniviewSelectionPage.MiniviewContextProperty); }

        private static void OnContextChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Opaque colour used as the foreground of feature buttons whose effect is active; inactive
        /// buttons are painted white by ChangedButtonColor.
        /// </summary>
        private Color selectedButton = Color.FromArgb(255, 51, 191, 230);

        /// <summary>
        /// Registry value name that holds the last shown THX effect mode as a decimal integer
        /// string; GetSelectedMode reads it and SetSelectedMode writes it.
        /// </summary>
        const string RegKeyItemIndex = "ItemIndex";                                             // Last Item Index
        public const int ModeEQ = 0;                                                            // EQ
        /// <summary>
        /// Feature page the frame currently shows; it starts as Unknown so the first
        /// SelectFeaturePage call always navigates.
        /// </summary>
        MiniviewFeaturesId currentId = MiniviewFeaturesId.Unknown;

        private MeltazoControl malCtrl;
        private SolidColorBrush selectedButtonBrush;

        /// <summary>
        /// Indexed by (int)MiniviewFeaturesId in SelectFeaturePage, so each slot must match the
        /// enum's numeric value: THX 0, MicSetting 1, Profile 2.
        /// </summary>
        private Page[] miniviewPageList;

        public MiniviewTHXPage MiniTHXPage;
        public MiniviewMicSettingPage MiniMicPage;
        public MiniviewProfilePage MiniProfilePage;

        /// <summary>
        /// Called without arguments at the end of GetTHXFeatureStatus, only outside internal-test
        /// mode and only when it is not null.
        /// </summary>
        public UpdateTHXStatus EventUpdateTHX = null;

        Storyboard changePage;

        /// <summary>
        /// Guards UpdateMasterOnOff: the main-page toggle is not touched until
        /// InitializeMasterOnOff has set this to true.
        /// </summary>
        private bool boolControlExist;
        /// <summary>
        /// Assigned only by the public UpdateMasterOnOff(ToggleButton); the private
        /// UpdateMasterOnOff reads and writes it.
        /// </summary>
        private ToggleButton BtnMiniMainPageApTHXOnOff;

        /// <summary>
        /// Set by GetTHXFeatureStatus; ShowFeature and ShowEQOnTimer return at once while it is
        /// false.
        /// </summary>
        public bool bFeatureStatusRead = false;
        /// <summary>
        /// The default enum value means no effect is shown (the EQ view is up); LastMode keeps the
        /// effect to restore when the pointer returns.
        /// </summary>
        public THXEffectControl.THXEffectMode CurrentMode = default(THXEffectControl.THXEffectMode);
        public THXEffectControl.THXEffectMode LastMode = default(THXEffectControl.THXEffectMode);
        /// <summary>
        /// Runs DispatcherTimer_Tick, which swaps the feature view for the EQ view after the idle
        /// interval set in ShowEQOnTimer.
        /// </summary>
        public DispatcherTimer EQTimer = new DispatcherTimer();
        /// <summary>
        /// Backing field of EQEnabled; assigning it directly skips the push to UcEQ.ControlEnabled
        /// that the property setter performs.
        /// </summary>
        public bool _EQEnabled = true;

        CTSpeakers ctSpeakers;

        /// <summary>
        /// These four main-window references are used only by DispatcherTimer_Tick, which hides the
        /// master slider and moves its open/close image when the EQ view appears.
        /// </summary>
        private Grid myGridMasterSliderColor;
        private CTVolumeSlider myCtVolumeSliderMaster;
        private Image myImageMasterOpenCloseButton;
        private MainWindow mainWindow;

        /// <summary>
        /// All three child pages share the control object aCtrl or the profile manager. No
        /// parameter values are read here; that happens in the Loaded handler.
        /// </summary>
        public MiniviewSelectionPage(MeltazoControl aCtrl, MeltazoProfile profileMng, CTSpeakers ctSpeakersTemp, Grid gridMasterSliderColor, CTVolumeSlider ctVolumeSliderMaster, Image ImgMasterOpenCloseButton , MainWindow main)
        {
            InitializeComponent();
            malCtrl = aCtrl;
            ctSpeakers = ctSpeakersTemp;

            selectedButtonBrush = new SolidColorBrush(selectedButton);

            MiniTHXPage = new MiniviewTHXPage(aCtrl, ctSpeakers);
            MiniProfilePage = new MiniviewProfilePage(profileMng);
            MiniMicPage = new MiniviewMicSettingPage(aCtrl);

            // Slot order has to follow the MiniviewFeaturesId values, because SelectFeaturePage
            // uses the enum value directly as the index.
            miniviewPageList = new Page[3];
            miniviewPageList[0] = MiniTHXPage;
            miniviewPageList[1] = MiniMicPage;
            miniviewPageList[2] = MiniProfilePage;

            myGridMasterSliderColor = gridMasterSliderColor;
            myCtVolumeSliderMaster = ctVolumeSliderMaster;
            myImageMasterOpenCloseButton = ImgMasterOpenCloseButton;
		    mainWindow = main;
        }

        /// <summary>
        /// Plays the storyboard that slides back to the list, then reloads the master switch and
        /// the feature states. It is skipped while FirstTime is still true.
        /// </summary>
        public void ResetPage()
        {
            if (!GetFirstTimeProperty(this))
            {
                DefaultToSelect();
                RefreshSelection();
            }
        }

        /// <summary>
        /// Refreshes the master switch first, so the feature buttons' enabled state is right before
        /// the per-feature checks are reloaded.
        /// </summary>
        private void RefreshSelection()
        {
            //MiniviewSelection page item is focused     
            UpdateMasterOnOff();

            //For THX page
            GetTHXFeatureStatus();
        }

        /// <summary>
        /// Handles a changed control ID. For each THX effect, the child page reloads only if it is
        /// showing that effect, then the list item and the page's enabled property take the value
        /// from UpdateFeatureValue. Speaker IDs update the main window's calibration page, and IDs
        /// not listed are ignored.
        /// </summary>
        public void RefreshTHXPage(MeltazoControlID AID)
        {
            switch (AID)
            {
                case MeltazoControlID.THXMasterOnOff:
                    // Marks the master control as present so the following UpdateMasterOnOff
                    // actually syncs the toggle and the button states.
                    InitializeMasterOnOff();
                    UpdateMasterOnOff();
                    break;
                case MeltazoControlID.THXSurroundEnable:
                case MeltazoControlID.THXSurroundValue:
                    // Example: with the page showing Crystalizer, a THXSurroundValue change skips
                    // the reload but still updates the Surround item's check and enabled property.
                    if (MiniviewTHXPage.GetTHXTypeProperty(MiniTHXPage) == MiniviewTHXSetting.Surround)
                    {
                        //Reload the right UI
                        MiniTHXPage.UpdateFeature(MeltazoControlID.THXSurroundEnable, MeltazoControlID.THXSurroundValue, THXEffectControl.THXEffectMode.THXEffectSurround);
                    }
                    if (MeltazoUtil.UpdateFeatureValue(MeltazoControlID.THXSurroundEnable, THXMiniApSurround))
                    {
                        MiniviewTHXPage.SetSurroundEnabledProperty(MiniTHXPage, true);
                        THXMiniApSurround.IsChecked = true;
                    }
                    else
                    {
                        MiniviewTHXPage.SetSurroundEnabledProperty(MiniTHXPage, false);
                        THXMiniApSurround.IsChecked = false;
                    }
                    break;
                case MeltazoControlID.THXCrystalEnable:
                case MeltazoControlID.THXCrystalValue:
                    if (MiniviewTHXPage.GetTHXTypeProperty(MiniTHXPage) == MiniviewTHXSetting.Crystalizer)
                    {
                        //Reload the right UI
                        MiniTHXPage.UpdateFeature(MeltazoControlID.THXCrystalEnable, MeltazoControlID.THXCrystalValue, THXEffectControl.THXEffectMode.THXEffectCrystalizer);
                    }
                    if (MeltazoUtil.UpdateFeatureValue(MeltazoControlID.THXCrystalEnable, THXMiniApCrystalizer))
                    {
                        MiniviewTHXPage.SetCrystalizerEnabledProperty(MiniTHXPage, true);
                        THXMiniApCrystalizer.IsChecked = true;
                    }
                    else
                    {
                        MiniviewTHXPage.SetCrystalizerEnabledProperty(MiniTHXPage, false);
                        THXMiniApCrystalizer.IsChecked = false;
                    }
                    break;
                case MeltazoControlID.THXBassEnable:
                case MeltazoControlID.THXBassValue:

                    if (MiniviewTHXPage.GetTHXTypeProperty(MiniTHXPage) == MiniviewTHXSetting.Bass)
                    {
                        //Reload the right UI
                        MiniTHXPage.UpdateFeature(MeltazoControlID.THXBassEnable, MeltazoControlID.THXBassValue, THXEffectControl.THXEffectMode.THXEffectBass);
                    }
                    if (MeltazoUtil.UpdateFeatureValue(MeltazoControlID.THXBassEnable, THXMiniApSpeaker))
                    {
                        MiniviewTHXPage.SetBassEnabledProperty(MiniTHXPage, true);
                        THXMiniApSpeaker.IsChecked = true;
                    }
                    else
                    {
                        MiniviewTHXPage.SetBassEnabledProperty(MiniTHXPage, false);
                        THXMiniApSpeaker.IsChecked = false;
                    }
                    break;
                case MeltazoControlID.THXDlgPlusEnable:
                case MeltazoControlID.THXDlgPlusValue:
                    if (MiniviewTHXPage.GetTHXTypeProperty(MiniTHXPage) == MiniviewTHXSetting.DialogPlus)
                    {
                        //Reload the right UI
                        MiniTHXPage.UpdateFeature(MeltazoControlID.THXDlgPlusEnable, MeltazoControlID.THXDlgPlusValue, THXEffectControl.THXEffectMode.THXEffectDialogPlus);
                    }
                    if (MeltazoUtil.UpdateFeatureValue(MeltazoControlID.THXDlgPlusEnable, THXMiniApDialogPlus)) 
                    {
                        MiniviewTHXPage.SetDialogPlusEnabledProperty(MiniTHXPage, true);
                        THXMiniApDialogPlus.IsChecked = true;
                    }
                    else
                    {
                        MiniviewTHXPage.SetDialogPlusEnabledProperty(MiniTHXPage, false);
                        THXMiniApDialogPlus.IsChecked = false;
                    }
                    break;
                // All three Smart Volume IDs share the same reload and enabled-state handling.
                case MeltazoControlID.THXSmrtVolEnable:
                case MeltazoControlID.THXSmrtVolValue:
                case MeltazoControlID.THXSmrtVolMode:
                    if (MiniviewTHXPage.GetTHXTypeProperty(MiniTHXPage) == MiniviewTHXSetting.SmartVolume)
                    {
                        //Reload the right UI
                        MiniTHXPage.UpdateFeature(MeltazoControlID.THXSmrtVolEnable, MeltazoControlID.THXSmrtVolValue, THXEffectControl.THXEffectMode.THXEffectSmartVolume);
                    }
                    if (MeltazoUtil.UpdateFeatureValue(MeltazoControlID.THXSmrtVolEnable, THXMiniApSmartVol)) 
                    {
                        MiniviewTHXPage.SetSmartVolEnabledProperty(MiniTHXPage, true);
                        THXMiniApSmartVol.IsChecked = true;
                    }
                    else
                    {
                        MiniviewTHXPage.SetSmartVolEnabledProperty(MiniTHXPage, false);
                        THXMiniApSmartVol.IsChecked = false;
                    }
                    // Smart Volume also recolours its button here, so UpdateFeatureValue is called
                    // a second time for the same control.
                    ChangedSmartVolColor(MeltazoUtil.UpdateFeatureValue(MeltazoControlID.THXSmrtVolEnable, THXMiniApSmartVol));
                    break;
                case MeltazoControlID.SpkSwfMgtEnable:
                    // The calibration checkbox changes only when GetParamBool reports success;
                    // otherwise it keeps its current state.
                    if (malCtrl.GetParamBool(AID, out bool bBassRedirectOn))
                        mainWindow.speakerCalibrationPage.ckBassRedirection.IsChecked = bBassRedirectOn;
                    break;
                case MeltazoControlID.SpkSwfBoostEnable:
                    if (malCtrl.GetParamBool(AID, out bool bSwfBoostOn))
                        mainWindow.speakerCalibrationPage.ckSubwooferGain.IsChecked = bSwfBoostOn;
                    break;

                case MeltazoControlID.SpkSwfMgtFreqValue:
                    // The subwoofer crossover and the THX bass frequency both write the same
                    // sliderFreq, so whichever notification arrives last sets the slider.
                    if (malCtrl.GetParamDouble(AID, out double dSwfMgtFreq))
                        mainWindow.speakerCalibrationPage.sliderFreq.Value = dSwfMgtFreq;
                    break;
                case MeltazoControlID.THXBassFreqValue:
                    if (malCtrl.GetParamDouble(AID, out double dTHXBassFreq))
                        mainWindow.speakerCalibrationPage.sliderFreq.Value = dTHXBassFreq;
                    break;

                //disatnce of speakers
                case MeltazoControlID.FrontLeftSpeakerDelay:
                case MeltazoControlID.FrontRightSpeakerDelay:
                case MeltazoControlID.FrontCenterSpeakerDelay:
                case MeltazoControlID.SideLeftSpeakerDelay:
                case MeltazoControlID.SideRightSpeakerDelay:
                case MeltazoControlID.RearLeftSpeakerDelay:
                case MeltazoControlID.RearRightSpeakerDelay:
                    // A change to any single delay reloads every speaker distance on the
                    // calibration page.
                    mainWindow.speakerCalibrationPage.GetAllSpeakerDistance();
                    break;

                //level of speakers
                case MeltazoControlID.FrontLeftSpeakerLevel:
                case MeltazoControlID.FrontRightSpeakerLevel:
                case MeltazoControlID.FrontCenterSpeakerLevel:
                case MeltazoControlID.SideLeftSpeakerLevel:
                case MeltazoControlID.SideRightSpeakerLevel:
                case MeltazoControlID.RearLeftSpeakerLevel:
                case MeltazoControlID.RearRightSpeakerLevel:
                case MeltazoControlID.SubWooferLevel:
                    // A change to any channel level, the subwoofer included, reloads every level.
                    mainWindow.speakerCalibrationPage.GetAllSpeakerLevel();
                    break;

                //restore default
                case MeltazoControlID.SpkConfig:
                    // A speaker configuration change rebuilds the calibration page's speaker
                    // selection.
                    mainWindow.speakerCalibrationPage.ReloopSpeakerSelectionWhenRestoreDefault();
                    break;
            }
        }
        private void InitializeMasterOnOff()
        {
            boolControlExist = true;
        }

        /// <summary>
        /// Sets the main-page toggle from THXMasterOnOff, then enables or disables every feature
        /// button and list item to match; a null IsChecked counts as off.
        /// </summary>
        private void UpdateMasterOnOff()
        {
            if (boolControlExist == true)
            {
                MeltazoUtil.UpdateToggleButtonValue(MeltazoControlID.THXMasterOnOff, BtnMiniMainPageApTHXOnOff);
                ChangedTHXFeatureEnable(BtnMiniMainPageApTHXOnOff.IsChecked == true);
            }
        }

        /// <summary>
        /// The order matters: the master state and the feature status are read first, setting
        /// bFeatureStatusRead, so the ShowFeature and timer calls inside
        /// InitializeTHXFeatureControls are not skipped.
        /// </summary>
        private void MiniviewSelection_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeMasterOnOff();
            UpdateMasterOnOff();

            GetTHXFeatureStatus();

            InitializeTHXFeatureControls();
        }

        /// <summary>
        /// Plays the storyboard that returns from a feature page to the list.
        /// </summary>
        private void DefaultToSelect()
        {
            changePage = (Storyboard)FindResource("PageToSelectionBackApollo");
            changePage.Begin(this);
        }

        private void GetTHXOnOffStatus()
        {
        }

        /// <summary>
        /// For each of the five effects, the value from UpdateFeatureValue is stored in the THX
        /// page's enabled property and then copied to the list item's check, so both always agree.
        /// </summary>
        private void GetTHXFeatureStatus()
        {
            //Get THX Surround status
            MiniviewTHXPage.SetSurroundEnabledProperty(MiniTHXPage, MeltazoUtil.UpdateFeatureValue(MeltazoControlID.THXSurroundEnable, THXMiniApSurround));
            THXMiniApSurround.IsChecked = MiniviewTHXPage.GetSurroundEnabledProperty(MiniTHXPage);
            bFeatureStatusRead = true;

            //Get THX Crystalizer status
            MiniviewTHXPage.SetCrystalizerEnabledProperty(MiniTHXPage, MeltazoUtil.UpdateFeatureValue(MeltazoControlID.THXCrystalEnable, THXMiniApCrystalizer));
            THXMiniApCrystalizer.IsChecked = MiniviewTHXPage.GetCrystalizerEnabledProperty(MiniTHXPage);
            bFeatureStatusRead = true;

            //Get THX Bass status
            MiniviewTHXPage.SetBassEnabledProperty(MiniTHXPage, MeltazoUtil.UpdateFeatureValue(MeltazoControlID.THXBassEnable, THXMiniApSpeaker));
            THXMiniApSpeaker.IsChecked = MiniviewTHXPage.GetBassEnabledProperty(MiniTHXPage);
            bFeatureStatusRead = true;

            //Get THX DialogPlus status
            MiniviewTHXPage.SetDialogPlusEnabledProperty(MiniTHXPage, MeltazoUtil.UpdateFeatureValue(MeltazoControlID.THXDlgPlusEnable, THXMiniApDialogPlus));
            THXMiniApDialogPlus.IsChecked = MiniviewTHXPage.GetDialogPlusEnabledProperty(MiniTHXPage);
            bFeatureStatusRead = true;

            //Get THX SmartVol status
            MiniviewTHXPage.SetSmartVolEnabledProperty(MiniTHXPage, MeltazoUtil.UpdateFeatureValue(MeltazoControlID.THXSmrtVolEnable, THXMiniApSmartVol));
            THXMiniApSmartVol.IsChecked = MiniviewTHXPage.GetSmartVolEnabledProperty(MiniTHXPage);
            bFeatureStatusRead = true;

            // Outside internal-test mode, enables the EQ control and notifies any subscriber that
            // the THX status has been reloaded.
            if (!MeltazoUtil.IsInternalTest())
            {
                UcEQ.ControlEnabled = bFeatureStatusRead;
                if (EventUpdateTHX != null)
                    EventUpdateTHX();
            }
        }

        /// <summary>
        /// Each effect button sets the THX page's effect type before showing the page, so the
        /// following Refresh loads the chosen effect's settings.
        /// </summary>
        private void BtnMiniSurround_Click(object sender, RoutedEventArgs e)
        {
            MiniviewTHXPage.SetTHXTypeProperty(MiniTHXPage, MiniviewTHXSetting.Surround);
            SelectFeaturePage(MiniviewFeaturesId.THX);
            MiniTHXPage.Refresh();
        }

        private void BtnMiniCrystalizer_Click(object sender, RoutedEventArgs e)
        {
            MiniviewTHXPage.SetTHXTypeProperty(MiniTHXPage, MiniviewTHXSetting.Crystalizer);
            SelectFeaturePage(MiniviewFeaturesId.THX);
            MiniTHXPage.Refresh();
        }

        private void BtnMiniSpeaker_Click(object sender, RoutedEventArgs e)
        {
            MiniviewTHXPage.SetTHXTypeProperty(MiniTHXPage, MiniviewTHXSetting.Bass);
            SelectFeaturePage(MiniviewFeaturesId.THX);
            MiniTHXPage.Refresh();
        }

        private void BtnSmartVol_Click(object sender, RoutedEventArgs e)
        {
            MiniviewTHXPage.SetTHXTypeProperty(MiniTHXPage, MiniviewTHXSetting.SmartVolume);
            SelectFeaturePage(MiniviewFeaturesId.THX);
            MiniTHXPage.Refresh();
        }

        private void BtnMiniDialogPlus_Click(object sender, RoutedEventArgs e)
        {
            MiniviewTHXPage.SetTHXTypeProperty(MiniTHXPage, MiniviewTHXSetting.DialogPlus);
            SelectFeaturePage(MiniviewFeaturesId.THX);
            MiniTHXPage.Refresh();
        }

        /// <summary>
        /// Only writes THXMasterOnOff; the feature buttons' enabled state changes when
        /// UpdateMasterOnOff next runs.
        /// </summary>
        private void BtnMiniApTHXOnOff_Click(object sender, RoutedEventArgs e)
        {
            if (BtnMiniApTHXOnOff.IsChecked == true)
            {
                BtnMiniTHXOnOffChecked();
            }
            else
            {
                BtnMiniTHXOnOffUnchecked();
            }
        }

        private void BtnMiniTHXOnOffChecked()
        {
            malCtrl.SetParamBool(MeltazoControlID.THXMasterOnOff, true);
        }

        private void BtnMiniTHXOnOffUnchecked()
        {
            malCtrl.SetParamBool(MeltazoControlID.THXMasterOnOff, false);
        }

        /// <summary>
        /// Toggles the five feature buttons and the five list items together, so the list and the
        /// buttons never disagree on availability.
        /// </summary>
        private void ChangedTHXFeatureEnable(bool ena)
        {
            BtnMiniApSurround.IsEnabled = ena;
            BtnMiniApCrystalizer.IsEnabled = ena;
            BtnMiniApSpeaker.IsEnabled = ena;
            BtnMiniApDialogPlus.IsEnabled = ena;
            BtnMiniApSmartVol.IsEnabled = ena;

            THXMiniApCrystalizer.ItemIsEnabled = ena;
            THXMiniApDialogPlus.ItemIsEnabled = ena;
            THXMiniApSmartVol.ItemIsEnabled = ena;
            THXMiniApSpeaker.ItemIsEnabled = ena;
            THXMiniApSurround.ItemIsEnabled = ena;
        }

        /// <summary>
        /// When BackToMain is set and the mic page is already current, SelectFeaturePage will not
        /// navigate again, so the page is refreshed here.
        /// </summary>
        private void BtnMiniMic_Click(object sender, RoutedEventArgs e)
        {
            if (GetBackToMainProperty(this) && currentId == MiniviewFeaturesId.MicSetting)
            {
                MiniMicPage.Refresh();
                SetBackToMainProperty(this, false);
            }

            SelectFeaturePage(MiniviewFeaturesId.MicSetting);
        }

        private void BtnMiniProfile_Click(object sender, RoutedEventArgs e)
        {
            SelectFeaturePage(MiniviewFeaturesId.Profile);
        }

        /// <summary>
        /// Navigates only when the requested page differs from the current one but always plays the
        /// slide-in. Example: selecting THX twice navigates once and animates both times.
        /// </summary>
        private void SelectFeaturePage(MiniviewFeaturesId id)
        {
            if (currentId != id)
            {
                currentId = id;
                MiniFeatureFrame.Navigate(miniviewPageList[(int)id]);                
            }

            changePage = (Storyboard)FindResource("SelectionToPageApollo");
            changePage.Begin(this);
        }

        /// <summary>
        /// Recolours only the button for the effect the THX page is set to, using that effect's
        /// enabled property.
        /// </summary>
        private void ChangedOneButtonColor()
        {
            switch (MiniviewTHXPage.GetTHXTypeProperty(MiniTHXPage))
            {
                case MiniviewTHXSetting.Surround:
                    ChangedSurroundColor(MiniviewTHXPage.GetSurroundEnabledProperty(MiniTHXPage));
                    break;
                case MiniviewTHXSetting.Crystalizer:
                    ChangedCrystalizerColor(MiniviewTHXPage.GetCrystalizerEnabledProperty(MiniTHXPage));
                    break;
                case MiniviewTHXSetting.Bass:
                    ChangedSpeakerColor(MiniviewTHXPage.GetBassEnabledProperty(MiniTHXPage));
                    break;
                case MiniviewTHXSetting.SmartVolume:
                    ChangedSmartVolColor(MiniviewTHXPage.GetSmartVolEnabledProperty(MiniTHXPage));
                    break;
                case MiniviewTHXSetting.DialogPlus:
                    ChangedDialogPlusColor(MiniviewTHXPage.GetDialogPlusEnabledProperty(MiniTHXPage));
                    break;
            }
        }

        private void ChangedAllButtonForeground(bool active)
        {
            ChangedSurroundColor(active);
            ChangedCrystalizerColor(active);
            ChangedSpeakerColor(active);
            ChangedDialogPlusColor(active);
            ChangedSmartVolColor(active);
        }

        /// <summary>
        /// Active buttons get the selected-colour brush and inactive ones white.
        /// </summary>
        private void ChangedButtonColor(bool active, Button changedButton)
        {
            if (active == true)
            {
                changedButton.Foreground = selectedButtonBrush;
            }
            else
            {
                changedButton.Foreground = Brushes.White;
            }
        }

        private void ChangedSurroundColor(bool active)
        {
            ChangedButtonColor(active, BtnMiniApSurround);
        }

        private void ChangedCrystalizerColor(bool active)
        {
            ChangedButtonColor(active, BtnMiniApCrystalizer);
        }

        private void ChangedSpeakerColor(bool active)
        {
            ChangedButtonColor(active, BtnMiniApSpeaker);
        }

        private void ChangedDialogPlusColor(bool active)
        {
            ChangedButtonColor(active, BtnMiniApDialogPlus);
        }

        private void ChangedSmartVolColor(bool active)
        {
            ChangedButtonColor(active, BtnMiniApSmartVol);
        }

        /// <summary>
        /// Also called by DispatcherTimer_Tick with a synthetic event. When THX was showing, its
        /// button colour is updated before sliding back to the list.
        /// </summary>
        private void BtnProfileBack_Click(object sender, RoutedEventArgs e)
        {
            if (currentId == MiniviewFeaturesId.THX)
            {
                ChangedOneButtonColor();
            }

            changePage = (Storyboard)FindResource("PageToSelectionApollo");
            changePage.Begin(this);
        }

        /// <summary>
        /// Plays the storyboard that opens the THX feature list.
        /// </summary>
        private void BtnSelectionMiniTHX_Checked(object sender, RoutedEventArgs e)
        {
            changePage = (Storyboard)FindResource("THXFeatureOpen");
            changePage.Begin(this);
        }

        /// <summary>
        /// Plays the storyboard that closes the THX feature list.
        /// </summary>
        private void BtnSelectionMiniTHX_Unchecked(object sender, RoutedEventArgs e)
        {
            changePage = (Storyboard)FindResource("THXFeatureClose");
            changePage.Begin(this);
        }

        /// <summary>
        /// The sender is cast with "as" and its Mode is read at once. The effect is shown only when
        /// it differs from the one already shown.
        /// </summary>
        private void THXFeatureItem_Button_Click(object sender, RoutedEventArgs e)
        {
            THXFeatureItem aItem = sender as THXFeatureItem;
            if (CurrentMode != aItem.Mode)
                ShowFeature(aItem.Mode);
        }

        /// <summary>
        /// First shows the clicked effect, the same as a plain click, then applies the item's new
        /// check state to that effect on the THX page.
        /// </summary>
        private void THXFeatureItem_CheckBox_Click(object sender, RoutedEventArgs e)
        {
            THXFeatureItem aItem = (THXFeatureItem)sender;
            THXFeatureItem_Button_Click(sender, e);
            MiniTHXPage.SetFeatureEnabled(aItem.Mode, aItem.IsChecked);
        }

        /// <summary>
        /// Stores the toggle from the main page and syncs it at once, which enables
        /// UpdateMasterOnOff for later calls too.
        /// </summary>
        public void UpdateMasterOnOff(ToggleButton button)
        {
            BtnMiniMainPageApTHXOnOff = button;
            InitializeMasterOnOff();
            UpdateMasterOnOff();
        }

        /// <summary>
        /// Only true turns THX on; false and null both turn it off.
        /// </summary>
        public void THXOnOff(bool? IsChecked)
        {
            if (IsChecked == true)
                BtnMiniTHXOnOffChecked();
            else
                BtnMiniTHXOnOffUnchecked();
        }

        /// <summary>
        /// Hides the back button, the master switch and its label, and the five effect buttons; the
        /// THXFeatureItem list stays visible.
        /// </summary>
        private void DisableTHXEffectButtonList()
        {
            BtnProfileBack.Visibility = Visibility.Collapsed;
            BtnMiniApTHXOnOff.Visibility = Visibility.Collapsed;
            LblMiniApTHXOnOff.Visibility = Visibility.Collapsed;
            BtnMiniApSurround.Visibility = Visibility.Collapsed;
            BtnMiniApCrystalizer.Visibility = Visibility.Collapsed;
            BtnMiniApSpeaker.Visibility = Visibility.Collapsed;
            BtnMiniApSmartVol.Visibility = Visibility.Collapsed;
            BtnMiniApDialogPlus.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Modes are assigned to the list items before ShowFeature, so later clicks report the
        /// right effect. It then restores the saved mode, shows it and starts the idle countdown.
        /// </summary>
        private void InitializeTHXFeatureControls()
        {
            DisableTHXEffectButtonList();

            // Each list item's Mode ties it to an effect; THXFeatureItem handlers read it to pick
            // the feature.
            THXMiniApCrystalizer.Mode = THXEffectMode.THXEffectCrystalizer;
            THXMiniApDialogPlus.Mode = THXEffectMode.THXEffectDialogPlus;
            THXMiniApSmartVol.Mode = THXEffectMode.THXEffectSmartVolume;
            THXMiniApSpeaker.Mode = THXEffectMode.THXEffectBass;
            THXMiniApSurround.Mode = THXEffectMode.THXEffectSurround;
            LastMode = GetSelectedMode();
            ShowFeature(LastMode);
            ShowEQOnTimer();
        }

        /// <summary>
        /// Targets CurrentMode, or LastMode when CurrentMode is the default (EQ showing), so the
        /// item last seen is still the one that loses focus. A default mode changes nothing.
        /// </summary>
        private void SetCurrentFeatureItemFocus(bool focus)
        {
            THXEffectMode modeHelper = default(THXEffectMode);
            if (CurrentMode != default(THXEffectMode))
                modeHelper = CurrentMode;
            else
                modeHelper = LastMode;

            switch (modeHelper)
            {
                case THXEffectControl.THXEffectMode.THXEffectBass:
                    THXMiniApSpeaker.ItemFocus = focus;
                    break;
                case THXEffectControl.THXEffectMode.THXEffectCrystalizer:
                    THXMiniApCrystalizer.ItemFocus = focus;                    
                    break;
                case THXEffectControl.THXEffectMode.THXEffectDialogPlus:
                    THXMiniApDialogPlus.ItemFocus = focus;
                    break;
                case THXEffectControl.THXEffectMode.THXEffectSmartVolume:
                    THXMiniApSmartVol.ItemFocus = focus;
                    break;
                case THXEffectControl.THXEffectMode.THXEffectSurround:
                    THXMiniApSurround.ItemFocus = focus;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// If the EQ view is up (CurrentMode is the default), the last effect is shown again;
        /// otherwise the countdown is stopped so the page stays while the pointer is over it.
        /// </summary>
        private void MiniviewSelection_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (EQEnabled == true)
            {
                if (CurrentMode == default(THXEffectControl.THXEffectMode))
                {
                    ShowFeature(LastMode);
                }
                else
                {
                    EQTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Restarts the idle countdown when the pointer leaves, if EQ is enabled.
        /// </summary>
        private void MiniviewSelection_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (EQEnabled == true)
                ShowEQOnTimer();
        }

        /// <summary>
        /// Slides back to the list, stops the timer and shows and starts the EQ view. In normal
        /// mode it also hides the master slider and moves its image to column 0.
        /// </summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (EQEnabled == true)
            {
                BtnProfileBack_Click(sender, new RoutedEventArgs());
                EQTimer.Stop();
                UcEQ.Visibility = Visibility.Visible;
                UcEQ.StartStopPlaying(true);
		
		if (mainWindow.isSpeakerSettingMode == false)
		{
                    myCtVolumeSliderMaster.Visibility = Visibility.Hidden;
                    myGridMasterSliderColor.Visibility = Visibility.Hidden;
                    Grid.SetColumn(myImageMasterOpenCloseButton, 0);
		}

                // Moves the shown effect into LastMode and clears CurrentMode, which tells
                // MouseEnter to restore that effect later.
                if (CurrentMode != default(THXEffectControl.THXEffectMode))
                {
                    LastMode = CurrentMode;
                    CurrentMode = default(THXEffectControl.THXEffectMode);
                }
            }
        }

        /// <summary>
        /// Always hides and stops the EQ view. The rest runs only on a mode change. Example: with
        /// CurrentMode at the default and LastMode Crystalizer, focus is removed from the
        /// Crystalizer item, the Crystalizer button handler runs, focus returns and the registry
        /// stores the mode's integer.
        /// </summary>
        public void ShowFeature(THXEffectControl.THXEffectMode mode)
        {
            if (!bFeatureStatusRead)
                return;

            UcEQ.StartStopPlaying(false);
            UcEQ.Visibility = Visibility.Collapsed;

            if (CurrentMode != mode)
            {
                SetCurrentFeatureItemFocus(false);

                // CurrentMode must be set before the second focus call so focus moves to the new
                // item rather than the old one.
                CurrentMode = mode;

                switch (mode)
                {
                    case THXEffectMode.THXEffectBass:
                        BtnMiniSpeaker_Click(this, new RoutedEventArgs());
                        break;
                    case THXEffectMode.THXEffectCrystalizer:
                        BtnMiniCrystalizer_Click(this, new RoutedEventArgs());
                        break;
                    case THXEffectMode.THXEffectDialogPlus:
                        BtnMiniDialogPlus_Click(this, new RoutedEventArgs());
                        break;
                    case THXEffectMode.THXEffectSmartVolume:
                        BtnSmartVol_Click(this, new RoutedEventArgs());
                        break;
                    case THXEffectMode.THXEffectSurround:
                        BtnMiniSurround_Click(this, new RoutedEventArgs());
                        break;
                }

                SetCurrentFeatureItemFocus(true);
                SetSelectedMode(mode);
            }
        }

        /// <summary>
        /// Shows the remembered effect; this does nothing when LastMode is already the shown mode.
        /// </summary>
        public void ShowLastSelectFeature()
        {
            ShowFeature(LastMode);
        }

        public void ShowEQOnTimer()
        {
            if (!bFeatureStatusRead)
                return;

            // Removing the handler before adding it keeps one subscription however often this
            // runs, so each tick calls DispatcherTimer_Tick once.
            EQTimer.Tick -= new EventHandler(DispatcherTimer_Tick);
            EQTimer.Tick += new EventHandler(DispatcherTimer_Tick);
            // Timer will tick after 4 seconds without mouse activity
            EQTimer.Interval = new TimeSpan(0, 0, 4);
            EQTimer.Start();
        }

        public bool EQEnabled
        {
            get { return _EQEnabled; }
            // Also pushes the flag to the EQ control, which the raw _EQEnabled field does not.
            set { _EQEnabled = value; UcEQ.ControlEnabled = _EQEnabled; }
        }

        /// <summary>
        /// Reads the saved mode. An empty value yields Surround and saves it. A number outside the
        /// Surround to DialogPlus range, for example 99, also falls back to Surround. Text that is
        /// not a number makes Convert.ToInt32 throw.
        /// </summary>
        private THXEffectMode GetSelectedMode()
        {
            THXEffectMode eqMode = THXEffectMode.THXEffectSurround;

            // See if we have a configured effect mode already
            string strEQMode = MeltazoUtil.GetCurrentUserRegistryKey("", RegKeyItemIndex, "");
            if (strEQMode != "")
            {
                int iEQMode = Convert.ToInt32(strEQMode);
                // The range check treats Surround as the lowest and DialogPlus as the highest
                // numeric mode.
                if (iEQMode > (int)THXEffectMode.THXEffectDialogPlus || iEQMode < (int)THXEffectMode.THXEffectSurround)
                    eqMode = THXEffectMode.THXEffectSurround;
                else
                    eqMode = (THXEffectMode)iEQMode;
            }
            else
            {
                eqMode = THXEffectMode.THXEffectSurround;
                SetSelectedMode(eqMode);
            }
            return eqMode;
        }

        private void SetSelectedMode(THXEffectMode mode)
        {
            // Saves the mode as its integer value in decimal text, the format GetSelectedMode
            // parses.
            MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyItemIndex, ((int)mode).ToString());
        }

        /// <summary>
        /// Passes the reset through to the EQ control.
        /// </summary>
        public void ResetEQControl()
        {
            UcEQ.ResetEQ();
        }
    }
}
