using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for THXTruStudioProPage.xaml
    /// </summary>
    public partial class THXTruStudioProPage : MeltazoPage
    {
        /// <summary>
        /// Bare file name; THXTruStudioPg_Initialized joins it to the application base directory to
        /// build THXDemoFilename, which PlayVideo opens.
        /// </summary>
        private const string THXDemo =  "Demo.wmv";

        #region Private members

        /// <summary>
        /// Parameter store passed to the constructor; every Get/SetParam call on the page goes
        /// through it.
        /// </summary>
        private MeltazoControl MalCtrl;
        /// <summary>
        /// Player window fetched on the first PlayVideo(true) and released in the Unloaded handler;
        /// while null, the next play fetches and sets it up again.
        /// </summary>
        private LordaVioWindow winCTMPlayer = null;
        /// <summary>
        /// Backing field for the EffectWindow property; left null until that property is first
        /// read.
        /// </summary>
        private THXEffectWindow winTHXEffect = null;

        /// <summary>
        /// True only while values are pushed into the controls, so slider ValueChanged handlers
        /// skip writing them back to MalCtrl.
        /// </summary>
        private bool bUpdateUI = false;
        /// <summary>
        /// While true, UpdateFeature ignores change notifications; it is cleared by the first
        /// Loaded or by ResetPage(true), and set again by ResetPage(false) so the next Loaded
        /// re-initializes.
        /// </summary>
        private bool bFirstLaunch = true;
        private string THXDemoFilename;

        /// <summary>
        /// One delegate instance is kept so that the instance passed to UnRegisterLordaVioCallback
        /// is the same one that was registered.
        /// </summary>
        private MalLordaVioEventDelegate LordaVioCallback = null;
        #endregion

        #region Constructor

        public THXTruStudioProPage(MeltazoControl ACtrl)
        {
            InitializeComponent();

            MalCtrl = ACtrl;

            // With the brand flag set, a different logo is shown and the demo play/stop controls
            // are hidden.
            if (ProductInfo.ShowXFiBrand() == true)
            {
                imgTHXLogo.Source = MeltazoUtil.GetResourceImageBrush("ImageTHXBkgndLogoSB");
                gridTHXDemoCtrls.Visibility = Visibility.Hidden;
            }

            LordaVioCallback = new MalLordaVioEventDelegate(OnLordaVioCallback);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// With AUpdateNow, stops any playing demo and refreshes every control at once; otherwise
        /// only flags the page so its next Loaded event does the refresh.
        /// </summary>
        public override void ResetPage(bool AUpdateNow)
        {
            if (AUpdateNow)
            {
                bFirstLaunch = false;

                if (VideoIsPlaying() == true)
                    PlayVideo(false);

                InitializePage();
            }
            else
            {
                bFirstLaunch = true;
            }
        }

        /// <summary>
        /// Applies a change notification for one control: notifications for other groups, and any
        /// that arrive before the first refresh, are dropped. The matching Initialize/Update pair
        /// then runs with bUpdateUI raised, e.g. a THXBassFreqValue change runs InitializeBass then
        /// UpdateBass, which reload both bass sliders. IDs with no case are ignored.
        /// </summary>
        public void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {
            if (AGroupID != MeltazoGroupID.THXTruStudioPro)
                return;

            if (bFirstLaunch == true)
            {
                Util.PrintDebug("THXTruStudioProPage: Do not need to update");
                return;
            }

            bUpdateUI = true;

            switch (AID)
            {
                case MeltazoControlID.THXMasterOnOff:
                    InitializeMasterOnOff();
                    UpdateMasterOnOff();
                    break;

                case MeltazoControlID.THXSurroundEnable:
                case MeltazoControlID.THXSurroundValue:
                    InitializeSurround();
                    UpdateSurround();
                    break;

                case MeltazoControlID.THXCrystalEnable:
                case MeltazoControlID.THXCrystalValue:
                    InitializeCrystalizer();
                    UpdateCrystalizer();
                    break;

                case MeltazoControlID.THXBassEnable:
                case MeltazoControlID.THXBassValue:
                case MeltazoControlID.THXBassFreqValue:
                    InitializeBass();
                    UpdateBass();
                    break;

                case MeltazoControlID.THXDlgPlusEnable:
                case MeltazoControlID.THXDlgPlusValue:
                    InitializeDialogPlus();
                    UpdateDialogPlus();
                    break;

                case MeltazoControlID.THXSmrtVolEnable:
                case MeltazoControlID.THXSmrtVolValue:
                case MeltazoControlID.THXSmrtVolMode:
                    InitializeSmartVolume();
                    UpdateSmartVolume();
                    break;

                default:
                    break;
            }
            bUpdateUI = false;
        }
        #endregion

        #region Private methods

        #region Page
        private void THXTruStudioPg_Initialized(object sender, EventArgs e)
        {
            // Resolved here rather than from the working directory, so the demo path does not
            // depend on where the process was started.
            THXDemoFilename = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, THXDemo);
        }

        private void THXTruStudioPg_Loaded(object sender, RoutedEventArgs e)
        {
            if (bFirstLaunch == true)
            {
                bFirstLaunch = false;
                InitializePage();
            }

            // The stop button starts disabled on every load; the player callback enables it once
            // playback has started.
            btnTHXStop.IsEnabled = false;
        }

        /// <summary>
        /// Stops the demo and drops the player so no callbacks reach the page after it leaves the
        /// screen; the next play fetches a player again.
        /// </summary>
        private void THXTruStudioPg_Unloaded(object sender, RoutedEventArgs e)
        {
            if (VideoIsPlaying() == true)
                PlayVideo(false);

            if (winCTMPlayer != null)
            {
                winCTMPlayer.UnRegisterLordaVioCallback(LordaVioCallback);
                winCTMPlayer.Hide();
                winCTMPlayer = null;
            }
        }

        /// <summary>
        /// Creates the effect preview window on first use, owned by the main window and kept out of
        /// the taskbar. The Initialize* methods read this property, so the window exists once any
        /// effect control has been initialized.
        /// </summary>
        private THXEffectWindow EffectWindow
        {
            get
            {
                if (winTHXEffect == null)
                {
                    winTHXEffect = new THXEffectWindow();
                    winTHXEffect.ShowInTaskbar = false;
                    winTHXEffect.Owner = Application.Current.MainWindow;
                }
                return winTHXEffect;
            }

        }

        /// <summary>
        /// Initialization has to come before the update pass, because each Update* method tests the
        /// visibility that its Initialize* method has just settled.
        /// </summary>
        private void InitializePage()
        {
            InitializeControls();
            UpdateControls();
            // The effect area starts hidden; ShowTHXEffect runs the show storyboard when the user
            // hovers over or focuses an effect control.
            gridTHXEffect.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Sets ranges and visibility only; current values are loaded afterwards by UpdateControls.
        /// </summary>
        private void InitializeControls()
        {
            bUpdateUI = true;

            InitializeMasterOnOff();
            InitializeSurround();
            InitializeCrystalizer();
            InitializeBass();
            InitializeDialogPlus();
            InitializeSmartVolume();

            bUpdateUI = false;
        }

        private void UpdateControls()
        {
            bUpdateUI = true;

            UpdateMasterOnOff();
            UpdateSurround();
            UpdateCrystalizer();
            UpdateBass();
            UpdateDialogPlus();
            UpdateSmartVolume();

            bUpdateUI = false;
        }

        private void InitializeMasterOnOff()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.THXMasterOnOff, btnTHXPower);
        }

        private void InitializeSurround()
        {
            // The visibility test that follows depends on the grid's state after this call; a
            // hidden grid skips slider and normalizer setup.
            MeltazoUtil.ValidateControl(MeltazoControlID.THXSurroundEnable, gridTHXSurround);
            if (gridTHXSurround.Visibility == Visibility.Visible)
            {
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXSurroundValue, sldrTHXSurround);

                // Passes the slider's own range to the preview window so it can scale the later
                // Set*Level values.
                EffectWindow.InitializeNormalizer(THXEffectControl.THXEffectMode.THXEffectSurround,
                            sldrTHXSurround.MinValue, sldrTHXSurround.MaxValue);
            }
        }

        private void InitializeCrystalizer()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.THXCrystalEnable, gridTHXCrystalizer);
            if (gridTHXCrystalizer.Visibility == Visibility.Visible)
            {
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXCrystalValue, sldrTHXCrystalizer);

                EffectWindow.InitializeNormalizer(THXEffectControl.THXEffectMode.THXEffectCrystalizer,
                                sldrTHXCrystalizer.MinValue, sldrTHXCrystalizer.MaxValue);
            }
        }

        private void InitializeBass()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.THXBassEnable, gridTHXBass);
            if (gridTHXBass.Visibility == Visibility.Visible)
            {
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXBassValue, sldrTHXBass);
                EffectWindow.InitializeNormalizer(THXEffectControl.THXEffectMode.THXEffectBass,
                                sldrTHXBass.MinValue, sldrTHXBass.MaxValue);

                // The frequency slider is set up but gets no normalizer, since its handler sends
                // nothing to the preview window.
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXBassFreqValue, sldrTHXBassFreq);
            }
        }

        private void InitializeDialogPlus()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.THXDlgPlusEnable, gridTHXDialogPlus);
            if (gridTHXDialogPlus.Visibility == Visibility.Visible)
            {
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXDlgPlusValue, sldrTHXDialogPlus);
                EffectWindow.InitializeNormalizer(THXEffectControl.THXEffectMode.THXEffectDialogPlus,
                                sldrTHXDialogPlus.MinValue, sldrTHXDialogPlus.MaxValue);
            }
        }

        private void InitializeSmartVolume()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.THXSmrtVolEnable, gridTHXSmartVolume);
            if (gridTHXSmartVolume.Visibility == Visibility.Visible)
            {
                // The mode group is checked only when the smart volume grid itself is visible.
                MeltazoUtil.ValidateControl(MeltazoControlID.THXSmrtVolMode, gridTHXSVMode);
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXSmrtVolValue, sldrTHXSmartVol);
                EffectWindow.InitializeNormalizer(THXEffectControl.THXEffectMode.THXEffectSmartVolume,
                                sldrTHXSmartVol.MinValue, sldrTHXSmartVol.MaxValue);
            }
        }

        private void UpdateMasterOnOff()
        {
            if (btnTHXPower.Visibility == Visibility.Visible)
            {
                MeltazoUtil.UpdateToggleButtonValue(MeltazoControlID.THXMasterOnOff, btnTHXPower);
            }
        }

        /// <summary>
        /// Loads the enable checkbox and level; when the level cannot be read, the slider falls
        /// back to 0 rather than keeping a stale value.
        /// </summary>
        private void UpdateSurround()
        {
            if (gridTHXSurround.Visibility == Visibility.Visible)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.THXSurroundEnable, ckboxTHXSurround);
                double dValue;
                if (MalCtrl.GetParamDouble(MeltazoControlID.THXSurroundValue, out dValue) == true)
                    sldrTHXSurround.Value = dValue;
                else
                    sldrTHXSurround.Value = 0;
            }
        }

        private void UpdateCrystalizer()
        {
            if (gridTHXCrystalizer.Visibility == Visibility.Visible)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.THXCrystalEnable, ckboxTHXCrystalizer);
                double dValue;

                if (MalCtrl.GetParamDouble(MeltazoControlID.THXCrystalValue, out dValue) == true)
                    sldrTHXCrystalizer.Value = dValue;
                else
                    sldrTHXCrystalizer.Value = 0;
            }
        }

        private void UpdateBass()
        {
            if (gridTHXBass.Visibility == Visibility.Visible)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.THXBassEnable, ckboxTHXBass);
                double dValue;

                if (MalCtrl.GetParamDouble(MeltazoControlID.THXBassValue, out dValue) == true)
                    sldrTHXBass.Value = dValue;
                else
                    sldrTHXBass.Value = 0;

                // Relies on the bass checkbox having been loaded two steps earlier: the frequency
                // slider is enabled only when its value reads back and bass is checked, and is
                // disabled at 0 when the read fails.
                if (MalCtrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out dValue) == true)
                {
                    sldrTHXBassFreq.Value = dValue;
                    sldrTHXBassFreq.IsEnabled = (ckboxTHXBass.IsChecked == true);
                }
                else
                {
                    sldrTHXBassFreq.Value = 0;
                    sldrTHXBassFreq.IsEnabled = false;
                }
            }
        }

        private void UpdateDialogPlus()
        {
            if (ckboxTHXDialogPlus.Visibility == Visibility.Visible)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.THXDlgPlusEnable, ckboxTHXDialogPlus);
                double dValue;

                if (MalCtrl.GetParamDouble(MeltazoControlID.THXDlgPlusValue, out dValue) == true)
                    sldrTHXDialogPlus.Value = dValue;
                else
                    sldrTHXDialogPlus.Value = 0;
            }
        }

        /// <summary>
        /// Loads the enable state, level and mode, then sets what can be edited from the checkbox
        /// state.
        /// </summary>
        private void UpdateSmartVolume()
        {
            double dValue;
            uint uiValue;

            if (ckboxTHXSmartVol.Visibility == Visibility.Visible)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.THXSmrtVolEnable, ckboxTHXSmartVol);

                if (MalCtrl.GetParamDouble(MeltazoControlID.THXSmrtVolValue, out dValue) == true)
                    sldrTHXSmartVol.Value = dValue;
                else
                    sldrTHXSmartVol.Value = 0;

                if (MalCtrl.GetParamInt(MeltazoControlID.THXSmrtVolMode, out uiValue) == true)
                {
                    gridTHXSVMode.IsEnabled = true;
                    // Maps the stored mode onto a radio button; any value outside the three known
                    // modes selects Normal.
                    switch (uiValue)
                    {
                        case (uint)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_LOUD:
                            rbtnTHXSVLoud.IsChecked = true;
                            break;
                        case (uint)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NIGHT:
                            rbtnTHXSVNight.IsChecked = true;
                            break;
                        case (uint)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NORMAL:
                            rbtnTHXSVNormal.IsChecked = true;
                            break;
                        default:
                            rbtnTHXSVNormal.IsChecked = true;
                            break;

                    }

                }
                else
                {
                    gridTHXSVMode.IsEnabled = false;
                }
            }

            // Runs whether or not the checkbox is visible, and overrides the IsEnabled set above.
            // The level slider is editable only in Normal mode; for example, checked with Night
            // selected enables the mode grid but disables the slider.
            if (ckboxTHXSmartVol.IsChecked == true)
            {
                gridTHXSVMode.IsEnabled = true;
                sldrTHXSmartVol.IsEnabled = (rbtnTHXSVNormal.IsChecked == true);
            }
            else
            {
                gridTHXSVMode.IsEnabled = false;
                sldrTHXSmartVol.IsEnabled = false;
            }
        }

        /// <summary>
        /// Click is raised by user interaction, so the enable state is written to MalCtrl only when
        /// the user toggles the box.
        /// </summary>
        private void ckboxTHXSurround_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.THXSurroundEnable, (ckboxTHXSurround.IsChecked == true));
        }

        /// <summary>
        /// Playback state is read from the play button: it is disabled from the moment play is
        /// requested until stop, completion, pause or a failed start re-enables it.
        /// </summary>
        private bool VideoIsPlaying()
        {
            return !btnTHXPlay.IsEnabled;

        }

        private void PlayVideo(bool APlay)
        {
            if (APlay == true)
            {
                // Disabled first so repeated clicks cannot start playback twice while the player
                // is being set up.
                btnTHXPlay.IsEnabled = false;

                if (winCTMPlayer == null)
                {
                    try
                    {
                        // A player is set up only on the first play after the page loads; later
                        // plays reuse it without reopening the file or moving it.
                        winCTMPlayer = CTSingleMediaPlayerMgr.GetLordaVioWindow();
                        if (winCTMPlayer != null)
                        {
                            winCTMPlayer.RegisterLordaVioCallback(LordaVioCallback);
                            winCTMPlayer.OpenURL(THXDemoFilename);

                            // Places the player one pixel inside gridTHXDemo on each side,
                            // relative to the main window; for example, a 322 by 242 grid at (10,
                            // 20) gives a 320 by 240 player at (11, 21).
                            Point point = gridTHXDemo.TranslatePoint(new Point(0, 0), Application.Current.MainWindow);
                            winCTMPlayer.SetPlayerRelativePoint(point.X + 1, point.Y + 1);
                            winCTMPlayer.SetPlayerSize(gridTHXDemo.ActualWidth - 2, gridTHXDemo.ActualHeight - 2);
                        }
                    }
                    catch
                    {
                        // Setup failed, so the play button is restored and playback is not
                        // attempted.
                        btnTHXPlay.IsEnabled = true;
                        return;
                    }
                }

                // Any exception from repositioning or starting playback is caught, and the play
                // button is re-enabled by the catch.
                try
                {
                    winCTMPlayer.UpdatePosition();
                    winCTMPlayer.Play();
                }
                catch
                {
                    btnTHXPlay.IsEnabled = true;    // no player: nothing plays
                }
            }
            else
            {
                // Stop is sent only if a player exists; the play button is re-enabled even if no
                // player exists. The stop button is disabled later by the PlaybackStopped
                // callback.
                if (winCTMPlayer != null)
                    winCTMPlayer.Stop();

                btnTHXPlay.IsEnabled = true;
            }
        }

        #region Callback
        /// <summary>
        /// Keeps the play/stop buttons in step with the player. The player window is shown only
        /// when playback actually starts, and the stop button is enabled only then. A pause
        /// re-enables play but leaves stop enabled. Completion goes through PlayVideo(false), which
        /// sends Stop and re-enables play.
        /// </summary>
        private void OnLordaVioCallback(MalLordaVioEventType eventType, uint uEventData)
        {
            switch (eventType)
            {
                case MalLordaVioEventType.PlaybackStarted:
                    winCTMPlayer.Show();
                    btnTHXStop.IsEnabled = true;
                    break;
                case MalLordaVioEventType.PlaybackStopped:
                    btnTHXStop.IsEnabled = false;
                    btnTHXPlay.IsEnabled = true;
                    break;
                case MalLordaVioEventType.PlaybackPaused:
                    btnTHXPlay.IsEnabled = true;
                    break;
                case MalLordaVioEventType.PlaybackCompleted:
                    PlayVideo(false);
                    break;
                case MalLordaVioEventType.PlaybackProgress:
                    break;
                default:
                    break;
            }
        }

        #endregion
        #endregion

        #region Surround

        private void btnTHXPlay_Click(object sender, RoutedEventArgs e)
        {
            PlayVideo(true);
        }

        private void btnTHXStop_Click(object sender, RoutedEventArgs e)
        {
            PlayVideo(false);
        }

        private void ckboxTHXCrystalizer_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.THXCrystalEnable, (ckboxTHXCrystalizer.IsChecked == true));
        }
        #endregion

        #region Bass & DialogPlus
        private void ckboxTHXXBass_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.THXBassEnable, (ckboxTHXBass.IsChecked == true));
        }

        private void ckboxTHXDialogPlus_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.THXDlgPlusEnable, (ckboxTHXDialogPlus.IsChecked == true));
        }
        #endregion

        #region SmartVolume
        private void ckboxTHXSmartVol_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.THXSmrtVolEnable, (ckboxTHXSmartVol.IsChecked == true));
        }
        #endregion

        #region Slider controls
        /// <summary>
        /// The preview window always follows the slider, including during refreshes; only the write
        /// to MalCtrl is skipped while bUpdateUI is set.
        /// </summary>
        private void sldrTHXSurround_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI == false)
                MalCtrl.SetParamDouble(MeltazoControlID.THXSurroundValue, sldrTHXSurround.Value);

            EffectWindow.SetSurroundLevel(sldrTHXSurround.Value);
        }

        private void sldrTHXCrystalizer_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI == false)
                MalCtrl.SetParamDouble(MeltazoControlID.THXCrystalValue, sldrTHXCrystalizer.Value);

            EffectWindow.SetCrystalizerLevel(sldrTHXCrystalizer.Value);
        }

        private void sldrTHXXBass_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI == false)
                MalCtrl.SetParamDouble(MeltazoControlID.THXBassValue, sldrTHXBass.Value);

            EffectWindow.SetXbassLevel(sldrTHXBass.Value);
        }

        /// <summary>
        /// Bass frequency has no preview counterpart, so this handler only writes back.
        /// </summary>
        private void sldrTHXXBassFreq_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI == false)
                MalCtrl.SetParamDouble(MeltazoControlID.THXBassFreqValue, sldrTHXBassFreq.Value);
        }

        private void sldrTHXDialogPlus_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI == false)
                MalCtrl.SetParamDouble(MeltazoControlID.THXDlgPlusValue, sldrTHXDialogPlus.Value);

            EffectWindow.SetDialogPlusLevel(sldrTHXDialogPlus.Value);
        }

        private void sldrTHXSmartVol_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI == false)
                MalCtrl.SetParamDouble(MeltazoControlID.THXSmrtVolValue, sldrTHXSmartVol.Value);

            EffectWindow.SetSmartVolumeLevel(sldrTHXSmartVol.Value);
        }
        #endregion

        private void btnTHXPower_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.THXMasterOnOff, (btnTHXPower.IsChecked == true));
        }

        #region THX Effect Animation
        /// <summary>
        /// Showing the preview window can move keyboard focus, so the previously focused element
        /// gets focus back afterwards.
        /// </summary>
        private void CheckboxGotFocus(object sender, RoutedEventArgs e)
        {
            IInputElement prevFocused = Keyboard.FocusedElement;
            ShowTHXEffect(sender, true);
            if (prevFocused != Keyboard.FocusedElement && prevFocused != null)
                prevFocused.Focus();
        }

        private void CheckboxLostFocus(object sender, RoutedEventArgs e)
        {
            ShowTHXEffect(sender, false);
        }

        /// <summary>
        /// Ignores enter events when the pointer lies outside the control's bounds, with the edges
        /// counted as inside; for a 100-wide control, X = 100 shows the preview but X = 100.5 does
        /// not.
        /// </summary>
        private void CheckboxMouseEnter(object sender, MouseEventArgs e)
        {
            Control control = sender as Control;
            Point point;

            if (control != null)
            {
                point = Mouse.GetPosition(control);
                if ((point.X < 0) || (point.X > control.ActualWidth) ||
                    (point.Y < 0) || (point.Y > control.ActualHeight))
                {
                    return;
                }
            }

            IInputElement prevFocused = Keyboard.FocusedElement;
            ShowTHXEffect(sender, true);
            if (prevFocused != Keyboard.FocusedElement && prevFocused != null)
                prevFocused.Focus();
        }

        /// <summary>
        /// Hiding the preview can also move focus, so the earlier focus is restored as in the enter
        /// handler.
        /// </summary>
        private void CheckboxMouseLeave(object sender, MouseEventArgs e)
        {
            IInputElement prevFocused = Keyboard.FocusedElement;
            ShowTHXEffect(sender, false);
            if (prevFocused != Keyboard.FocusedElement && prevFocused != null)
                prevFocused.Focus();

        }

        /// <summary>
        /// Picks the preview mode from whichever slider or checkbox raised the event, with any
        /// other sender falling back to Surround. It then positions the preview window over
        /// gridTHXDemo and starts the show or hide storyboard.
        /// </summary>
        private void ShowTHXEffect(object sender, bool AShow)
        {
            THXEffectControl.THXEffectMode Id;
            Point point;

            if (AShow)
            {
                if (sender == sldrTHXSurround || sender == ckboxTHXSurround)
                    Id = THXEffectControl.THXEffectMode.THXEffectSurround;
                else if (sender == sldrTHXCrystalizer || sender == ckboxTHXCrystalizer)
                    Id = THXEffectControl.THXEffectMode.THXEffectCrystalizer;
                else if (sender == sldrTHXBass || sender == ckboxTHXBass)
                    Id = THXEffectControl.THXEffectMode.THXEffectBass;
                else if (sender == sldrTHXDialogPlus || sender == ckboxTHXDialogPlus)
                    Id = THXEffectControl.THXEffectMode.THXEffectDialogPlus;
                else if (sender == sldrTHXSmartVol || sender == ckboxTHXSmartVol)
                    Id = THXEffectControl.THXEffectMode.THXEffectSmartVolume;
                else
                    Id = THXEffectControl.THXEffectMode.THXEffectSurround;

                // Adding the main window's Left and Top turns the window-relative offset into the
                // coordinate space those properties use; a grid at (20, 30) in a window at (100,
                // 200) gives (120, 230). The player in PlayVideo gets the relative point instead.
                point = gridTHXDemo.TranslatePoint(new Point(0, 0), Application.Current.MainWindow);
                point.X += Application.Current.MainWindow.Left;
                point.Y += Application.Current.MainWindow.Top;

                EffectWindow.SetWindowPosition(point.X, point.Y, gridTHXDemo.ActualWidth, gridTHXDemo.ActualHeight);
                EffectWindow.ShowWithTHXEffect(Id);

                // FindResource throws if the storyboard key is not in the resource lookup scope,
                // so both keys must be defined for the page.
                Storyboard storyboard = (Storyboard)this.FindResource("strybdShowTHXEffect");
                storyboard.Begin(this);

            }
            else
            {
                // The page's hide storyboard and the preview window's own hide animation are both
                // started here.
                Storyboard storyboard = (Storyboard)this.FindResource("strybdHideTHXEffect");
                storyboard.Begin(this);


                EffectWindow.HideWithAnimation();

            }

        }
        #endregion

        /// <summary>
        /// Uses the checkbox's current IsChecked rather than assuming true, so the preview matches
        /// the actual checkbox state.
        /// </summary>
        private void ckboxTHXSurround_Checked(object sender, RoutedEventArgs e)
        {
            EffectWindow.SetSurroundEnable((ckboxTHXSurround.IsChecked == true));
        }

        private void ckboxTHXCrystalizer_Checked(object sender, RoutedEventArgs e)
        {
            EffectWindow.SetCrystalizerEnable((ckboxTHXCrystalizer.IsChecked == true));
        }

        private void ckboxTHXBass_Checked(object sender, RoutedEventArgs e)
        {
            EffectWindow.SetXbassEnable((ckboxTHXBass.IsChecked == true));
        }

        private void ckboxTHXDialogPlus_Checked(object sender, RoutedEventArgs e)
        {
            EffectWindow.SetDialogPlusEnable((ckboxTHXDialogPlus.IsChecked == true));
        }

        private void ckboxTHXSmartVol_Checked(object sender, RoutedEventArgs e)
        {
            EffectWindow.SetSmartVolumeEnable((ckboxTHXSmartVol.IsChecked == true));

            // Only in internal test mode are the mode group and level slider re-enabled right
            // away, using the same rule as the end of UpdateSmartVolume.
            if (MeltazoUtil.IsInternalTest() == true)
            {
                gridTHXSVMode.IsEnabled = (ckboxTHXSmartVol.IsChecked == true);
                sldrTHXSmartVol.IsEnabled = ((ckboxTHXSmartVol.IsChecked == true) && (rbtnTHXSVNormal.IsChecked == true));
            }
        }

        /// <summary>
        /// Writes the selected mode only when the current mode can be read and differs from it;
        /// with no radio button checked, the mode written is Normal.
        /// </summary>
        private void rbtnTHXSVMode_Click(object sender, RoutedEventArgs e)
        {
            uint uiValue;
            if (MalCtrl.GetParamInt(MeltazoControlID.THXSmrtVolMode, out uiValue) == true)
            {
                THX_DynamX_SVM_MODE SVMode;
                if (rbtnTHXSVLoud.IsChecked == true)
                    SVMode = THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_LOUD;
                else if (rbtnTHXSVNight.IsChecked == true)
                    SVMode = THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NIGHT;
                else
                    SVMode = THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NORMAL;

                if (((uint)SVMode) != uiValue)
                {
                    MalCtrl.SetParamInt(MeltazoControlID.THXSmrtVolMode, (uint)SVMode);
                }
            }
        }

        #endregion
    }
}
