/*
 * Drives a WPF settings page for cinematic audio. It has an encoder section, where the user picks
 * Dolby Digital Live, DTS or off and sets DTS Neo:PC options, and a decoder section with DRC, DPL
 * and DDEx mode groups. Each Initialize method decides which grids are shown from support and
 * parameter checks. Each Update method then copies current values from MalCtrl or EncMgr into the
 * shown controls, so Initialize must run before Update. Building the page waits for the first
 * Loaded event or ResetPage(true), and UpdateFeature does nothing until then. User input goes back
 * out through MalCtrl setters or EncMgr encoder calls.
 */
#region Name Spaces

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;


#endregion // Name Spaces

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for CinematicPage.xaml
    /// </summary>
    public partial class CinematicPage : MeltazoPage
    {
        /// <summary>
        /// Parameter source and sink for every control on the page; all reads and writes of
        /// Cinematic settings go through it.
        /// </summary>
        private MeltazoControl  MalCtrl;
        /// <summary>
        /// True while code is filling controls. Only the slider handler checks it, because
        /// ValueChanged also fires on programmatic changes; the radio and checkbox Click handlers
        /// are raised only by user input.
        /// </summary>
        private bool            bUpdateUI = false;
        /// <summary>
        /// True while the page still needs a full build. Loaded clears it and builds, and
        /// UpdateFeature skips work while it is set.
        /// </summary>
        private bool            bFirstLaunch = true;
        private EncoderManager  EncMgr;

        /// <summary>
        /// Subscribes to encoder status changes here, so the encoder radios follow state changes
        /// made outside this page for the page's whole lifetime.
        /// </summary>
        public CinematicPage(MeltazoControl ACtrl, EncoderManager AEncoderMgr)
        {
            InitializeComponent();
            MalCtrl = ACtrl;
            EncMgr = AEncoderMgr;
            EncMgr.EncoderStatusChanged += OnEncoderStatusChangeCallback;
         }

        /// <summary>
        /// With AUpdateNow the page is rebuilt at once. Otherwise the build is left to the next
        /// Loaded event, and feature updates are ignored until then.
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
        /// Refreshes only the section that owns the changed control, and only for Cinematic group
        /// IDs. IDs not in the switch, and CineEncDTSRFMode, change nothing.
        /// </summary>
        public void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {
            if (AGroupID != MeltazoGroupID.Cinematic)
                return;

            if (bFirstLaunch)
            {
                Util.PrintDebug("CinematicPage: Do not need to update");
                return;
            }
            // Set before the section refresh so that moving the Neo:PC slider from code is not
            // written back as a new level.
            bUpdateUI = true;
            switch (AID)
            {
                case MeltazoControlID.CineEncoderMode:
                    InitializeEncoder();
                    UpdateEncoder();
                    break;
                case MeltazoControlID.CineEncDTSEnable:
                case MeltazoControlID.CineEncDTSNeoPCEnable:
                case MeltazoControlID.CineEncDTSNeoPCMode:
                case MeltazoControlID.CineEncDTSNeoPCLevel:
                    InitializeEncoderDTSNeoPC();
                    UpdateEncoderDTSNeoPC();
                    break;
                case MeltazoControlID.CineDecDRCMode:
                case MeltazoControlID.CineDecDPLMode:
                case MeltazoControlID.CineDecDDExMode:
                    InitializeDecoder();
                    UpdateDecoder();
                    break;
                case MeltazoControlID.CineEncDTSRFMode:
                    break;
            }
            bUpdateUI = false;
        
        }
        #region Event Handling Codes
        /// <summary>
        /// UpdateEncoder returns at once when the encoder grid is not visible, so this callback is
        /// harmless on systems without an encoder.
        /// </summary>
        private void OnEncoderStatusChangeCallback()
        {
            UpdateEncoder();
        }

        /// <summary>
        /// Builds the page only on the first load, or the first load after ResetPage(false). Later
        /// reloads keep the controls as they are.
        /// </summary>
        private void CinematicPg_Loaded(object sender, RoutedEventArgs e)
        {
            if (bFirstLaunch)
            {
                bFirstLaunch = false;
                InitializePage();
            }
        }
        #endregion // Event Handling Codes


        #region Initialization Codes
        /// <summary>
        /// Visibility must be settled first, because both Update methods skip any section whose
        /// grid is not visible.
        /// </summary>
        private void InitializePage()
        {
            InitializeControls();
            UpdateControls();
            // Leave the selection to Encoder Mode 
            (gridCineEncoder.Visibility == Visibility.Visible ? rbtnCineEncoder : rbtnCineDecoder).IsChecked = true;
        }

        /// <summary>
        /// Chooses one of three layouts: both sections with section radios enabled, encoder only,
        /// or decoder only. In the single-section cases the lone section's radio is disabled and
        /// the content is re-centred.
        /// </summary>
        private void InitializeControls()
        {
            bUpdateUI = true;
            InitializeEncoder();
            InitializeDecoder();
            if (gridCineEncoder.Visibility == Visibility.Visible)
            {
                if (gridCineDecoder.Visibility == Visibility.Visible)
                {
                    // Both Encoder and Decoder exists, Encoder on the top
                    gridCineEncoder.Margin = new Thickness(0, 5, 0, 0);
                    rbtnCineEncoder.IsEnabled = true;
                    rbtnCineDecoder.IsEnabled = true;
                    // In the combined layout this grid is hidden even when the decoder grid is
                    // shown.
                    gridCineDecDD.Visibility = Visibility.Hidden;

                }
                else // Only encoder exists
                {
                    rbtnCineEncoder.IsEnabled = false;
                    // Centres the lone section vertically; gridCineMain_SizeChanged repeats this
                    // whenever the size changes.
                    ReadjustPosition();
                }
            }
            else // Only decoder exists
            {
                rbtnCineDecoder.IsEnabled = false;
                ReadjustPosition();
            }
            bUpdateUI = false;
        }

        private void UpdateControls()
        {
            bUpdateUI = true;
            UpdateEncoder();
            UpdateDecoder();
            bUpdateUI = false;
        }

        /// <summary>
        /// The encoder grid is shown if either Dolby Digital Live or DTS Connect is supported. Each
        /// format's subgrid is collapsed when that format is unsupported.
        /// </summary>
        private void InitializeEncoder()
        {
            if (EncoderManager.DolbyDigitalLiveSupported() || EncoderManager.DTSConnectSupported())
            {
                gridCineEncoder.Visibility = Visibility.Visible;
                gridCineEncCtrls.Visibility = Visibility.Visible;
                InitializeTextMessages(EncoderManager.DolbyDigitalLiveSupported(), EncoderManager.DTSConnectSupported());
                gridCineEncDDLive.Visibility = EncoderManager.DolbyDigitalLiveSupported()? Visibility.Visible: Visibility.Collapsed;
                gridCineEncDTS.Visibility = EncoderManager.DTSConnectSupported() ? Visibility.Visible : Visibility.Collapsed;
                InitializeEncoderDTSNeoPC();
            }
            else
            {
                // In an internal test build the encoder grid keeps whatever visibility it already
                // had, so it can stay visible without encoder support.
                if (!MeltazoUtil.IsInternalTest())
                    gridCineEncoder.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Neo:PC controls are set up only when the DTS subgrid is visible. The slider is
        /// initialised only if the mode grid is visible once validation is done.
        /// </summary>
        private void InitializeEncoderDTSNeoPC()
        {
            if (gridCineEncDTS.Visibility == Visibility.Visible)
            {
                MeltazoUtil.ValidateControl(MeltazoControlID.CineEncDTSNeoPCEnable, gridCineEncDTSNeoPC);
                MeltazoUtil.ValidateControl(MeltazoControlID.CineEncDTSNeoPCMode, gridCineDTSNeoPCMode);
                if (gridCineDTSNeoPCMode.Visibility == Visibility.Visible)
                    MeltazoUtil.InitializeSlider(MeltazoControlID.CineEncDTSNeoPCLevel, sldrCineEncDTSMusic);
            }
        }

        /// <summary>
        /// Picks the pair of note strings for the supported formats. Each string gets one format
        /// argument: the destination endpoint name for the first and the current playback
        /// endpoint's full name for the second.
        /// </summary>
        private void InitializeTextMessages( bool ADDLSupported, bool ADTSSupported)
        {
            String resNote1 = "";
            String resNote2 = "";
            Thickness NoteMargin = new Thickness(0, 0, 0, 0);

            if (ADDLSupported && ADTSSupported)
            {
                resNote1 = MeltazoUtil.GetResourceString("resStrDDLDTSSpdifOutNote");
                resNote2 = MeltazoUtil.GetResourceString("resStrDDLDTSSpeakersNote");
            }
            else if (ADDLSupported)
            {
                resNote1 = MeltazoUtil.GetResourceString("resStrDDLSpdifOutNote");
                resNote2 = MeltazoUtil.GetResourceString("resStrDDLSpeakersNote");
                // With a single format the notes are indented 30 units. With both formats the
                // margin stays at zero.
                NoteMargin.Left = 30;   // As Dolby Renderer's Endpoint is Active.
            }
            else if ( ADTSSupported)
            {
                resNote1 = MeltazoUtil.GetResourceString("resStrDTSSpdifOutNote");
                resNote2 = MeltazoUtil.GetResourceString("resStrDTSSpeakersNote");
                NoteMargin.Left = 30;
            }
            // An empty string means no format matched; the text box then keeps its old text, and
            // only the margin is reset.
            if (resNote1 != "")
                tboxCineEncNote1.Text = String.Format(resNote1, EncMgr.GetDestEndpointName());
            if ( resNote2 != "")
                tboxCineEncNote2.Text = String.Format(resNote2, MalLgcyLib.GetEndpointFullName(MalCtrl.GetCurrentPlaybackEndpointID()));
            gridCineEncNote.Margin = NoteMargin;
         }

        /// <summary>
        /// Shows each decoder group only if MalCtrl validates its parameter. The whole decoder grid
        /// is hidden when none of the three groups is shown.
        /// </summary>
        private void InitializeDecoder()
        {
            if (MalCtrl.ValidateParamInfo(MeltazoControlID.CineDecDRCMode))
                gridCineDecDRC.Visibility = Visibility.Visible;
            else
                gridCineDecDRC.Visibility = Visibility.Hidden;

            if (MalCtrl.ValidateParamInfo(MeltazoControlID.CineDecDPLMode))
                gridCineDecDPL.Visibility = Visibility.Visible;
            else
                gridCineDecDPL.Visibility = Visibility.Hidden;

            if (MalCtrl.ValidateParamInfo(MeltazoControlID.CineDecDDExMode))
                gridCineDecDDEx.Visibility = Visibility.Visible;
            else
                gridCineDecDDEx.Visibility = Visibility.Hidden;

            if (gridCineDecDRC.Visibility == Visibility.Visible ||
                gridCineDecDPL.Visibility == Visibility.Visible||
                gridCineDecDDEx.Visibility == Visibility.Visible)
            {
                gridCineDecoder.Visibility = Visibility.Visible;
                // The first separator follows the DRC group's visibility. The second is shown when
                // either group below it is visible.
                imgCineDecSep1.Visibility = gridCineDecDRC.Visibility;
                if (gridCineDecDPL.Visibility == Visibility.Visible||
                    gridCineDecDDEx.Visibility == Visibility.Visible)
                    imgCineDecSep2.Visibility = Visibility.Visible;
                else
                    imgCineDecSep2.Visibility = Visibility.Hidden;
            }
            else
            {
                gridCineDecoder.Visibility = Visibility.Hidden;
            }
        }
        #endregion // Initialization Codes

        #region Update Codes
        /// <summary>
        /// The encoder selection comes from EncMgr's live state rather than from a MalCtrl
        /// parameter.
        /// </summary>
        private void UpdateEncoder()
        {
            if (gridCineEncoder.Visibility != Visibility.Visible)
                return;
            UpdateEncoderSelection(EncMgr.GetCurrentEncoderState());
            UpdateEncoderDTSNeoPC();
        }

        /// <summary>
        /// Mode 0 checks Cinema and any other value checks Music. The level is read only when the
        /// mode read succeeds. A failed mode read disables both mode radios but leaves the enable
        /// checkbox as updated.
        /// </summary>
        private void UpdateEncoderDTSNeoPC()
        {
            if (gridCineEncDTSNeoPC.Visibility == Visibility.Visible)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.CineEncDTSNeoPCEnable, ckboxCineEncDTSNeoPC);
                UInt32 nMode;
                if (MalCtrl.GetParamInt(MeltazoControlID.CineEncDTSNeoPCMode, out nMode))
                {
                    rbtnCineEncDTSCine.IsEnabled = true;
                    rbtnCineEncDTSMusic.IsEnabled = true;
                    if (nMode == 0)
                        rbtnCineEncDTSCine.IsChecked = true;
                    else
                        rbtnCineEncDTSMusic.IsChecked = true;
                    double dLevel;
                    if (MalCtrl.GetParamDouble(MeltazoControlID.CineEncDTSNeoPCLevel, out dLevel))
                        sldrCineEncDTSMusic.Value = dLevel;
                }
                else
                {
                    rbtnCineEncDTSCine.IsEnabled = false;
                    rbtnCineEncDTSMusic.IsEnabled = false;
                }
            }

        }

        /// <summary>
        /// Any state other than Dolby Digital Live or DTS Interactive checks Off. The note grid is
        /// enabled only while one of the two encoders is selected.
        /// </summary>
        private void UpdateEncoderSelection(EncoderManager.EncoderState AEncState)
        {
            switch (AEncState)
            {
                case EncoderManager.EncoderState.Encoder_DolbyDigitalLive:
                    rbtnCineEncDDLive.IsChecked = true;
                    break;
                case EncoderManager.EncoderState.Encoder_DTSInteractive:
                    rboxCineEncDTS.IsChecked = true;
                    break;
                default:
                    rbtnCineEncOff.IsChecked = true;
                    break;
            }
            gridCineEncNote.IsEnabled = ((rbtnCineEncDDLive.IsChecked == true) || (rboxCineEncDTS.IsChecked == true));
        }

        /// <summary>
        /// Each group is read separately. A successful read enables the group and checks the
        /// matching radio, with unknown values falling to Full or Auto. A failed read disables the
        /// group, except in internal test builds.
        /// </summary>
        private void UpdateDecoder()
        {
            if (gridCineDecoder.Visibility != Visibility.Visible)
                return;

            UInt32 nMode;
            // DRC values: 1 Full, 2 Normal, 3 Night. For example, a read of 0 or 7 shows Full.
            if (MalCtrl.GetParamInt(MeltazoControlID.CineDecDRCMode, out nMode))
            {
                gridCineDecDRC.IsEnabled = true;
                switch (nMode)
                {
                    case 2: // Normal
                        rbtnCineDecDRCNor.IsChecked = true;
                        break;
                    case 3: // Night Mode
                        rbtnCineDecDRCNgt.IsChecked = true;
                        break;
                    case 1: // Full
                    default:
                        rbtnCineDecDRCFull.IsChecked = true;
                        break;
                }
            }
            else
                gridCineDecDRC.IsEnabled = MeltazoUtil.IsInternalTest();

            if (MalCtrl.GetParamInt(MeltazoControlID.CineDecDPLMode, out nMode))
            {
                gridCineDecDPL.IsEnabled = true;
                switch (nMode)
                {
                    case 0: // Off
                        rbtnCineDecDPLOff.IsChecked = true;
                        break;
                    case 1: // On
                        rbtnCineDecDPLOn.IsChecked = true;
                        break;
                    case 2:// Auto
                    default:
                        rbtnCineDecDPLAuto.IsChecked = true;
                        break;
                }
            }
            else
                gridCineDecDPL.IsEnabled = MeltazoUtil.IsInternalTest();

            if (MalCtrl.GetParamInt(MeltazoControlID.CineDecDDExMode, out nMode))
            {
                gridCineDecDDEx.IsEnabled = true;
                switch (nMode)
                {
                    case 0: // Off
                        rbtnCineDecDDExOff.IsChecked = true;
                        break;
                    case 1: // On
                        rbtnCineDecDDExOn.IsChecked = true;
                        break;
                    case 2:// Auto
                    default:
                        rbtnCineDecDDExAuto.IsChecked = true;
                        break;
                }
            }
            else
                gridCineDecDDEx.IsEnabled = MeltazoUtil.IsInternalTest();

        }
        #endregion //Update Codes

        #region Input Event Codes
        /// <summary>
        /// Compares the clicked radio with EncMgr's actual state and acts only on a change. If
        /// starting an encoder fails, UpdateEncoderSelection re-checks the radio for the old state
        /// so the UI does not show an encoder that is not running.
        /// </summary>
        private void rbtnCineEncoderMode_Click(object sender, RoutedEventArgs e)
        {
            EncoderManager.EncoderState CurEncState = EncMgr.GetCurrentEncoderState();
            if (rbtnCineEncDDLive.IsChecked == true)
            {
                // Start DD Encoder
                if (CurEncState != EncoderManager.EncoderState.Encoder_DolbyDigitalLive)
                {
                    if (!StartDolbyDigitalLiveEncoder())
                    {
                        UpdateEncoderSelection(CurEncState);
                    }
                }
            }
            else if (rboxCineEncDTS.IsChecked == true)
            {
                if (CurEncState != EncoderManager.EncoderState.Encoder_DTSInteractive)
                {
                    if (!StartDTSInteractiveEncoder())
                    {
                        UpdateEncoderSelection(CurEncState);
                    }
                }
            }
            else if (rbtnCineEncOff.IsChecked == true)
            {
                // Choosing Off while no encoder is running makes no calls.
                if (CurEncState != EncoderManager.EncoderState.NoEncoder) 
                    StopEncoder();
            }
        }

        /// <summary>
        /// Writes the checkbox state directly. A null (indeterminate) state counts as false.
        /// </summary>
        private void ckboxCineEncDTSNeoPC_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.CineEncDTSNeoPCEnable, ckboxCineEncDTSNeoPC.IsChecked == true);
        }

        private void rbtnCineEncDTSCineMode_Click(object sender, RoutedEventArgs e)
        {
            // Cinema sends 0 and Music sends 1, the same values UpdateEncoderDTSNeoPC reads back.
            MalCtrl.SetParamInt(MeltazoControlID.CineEncDTSNeoPCMode, (UInt32)(rbtnCineEncDTSCine.IsChecked == true ? 0 : 1));
        }

        private void sldrCineEncDTSMusic_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Skipped while bUpdateUI is set, so values loaded from MalCtrl are not sent back to
            // it.
            if (!bUpdateUI)
                MalCtrl.SetParamDouble(MeltazoControlID.CineEncDTSNeoPCLevel, sldrCineEncDTSMusic.Value);
        }


        /// <summary>
        /// Uses the same mapping as UpdateDecoder. If neither Full nor Normal is checked, Night (3)
        /// is sent.
        /// </summary>
        private void rbtnCineDecDRCMode_Click(object sender, RoutedEventArgs e)
        {
            UInt32 nDRCMode;
            if (rbtnCineDecDRCFull.IsChecked == true)
                nDRCMode = 1;
            else if (rbtnCineDecDRCNor.IsChecked == true)
                nDRCMode = 2;
            else
                nDRCMode = 3;
            MalCtrl.SetParamInt(MeltazoControlID.CineDecDRCMode, nDRCMode);

        }

        /// <summary>
        /// Off 0, On 1, anything else Auto 2, matching UpdateDecoder's DPL mapping.
        /// </summary>
        private void rbtnCineDecDPLMode_Click(object sender, RoutedEventArgs e)
        {
            UInt32 nDPLMode;

            if (rbtnCineDecDPLOff.IsChecked == true)
                nDPLMode = 0;
            else if (rbtnCineDecDPLOn.IsChecked == true)
                nDPLMode = 1;
            else
                nDPLMode = 2;
            MalCtrl.SetParamInt(MeltazoControlID.CineDecDPLMode, nDPLMode);
        }

        /// <summary>
        /// Off 0, On 1, anything else Auto 2, matching UpdateDecoder's DDEx mapping.
        /// </summary>
        private void rbtnCineDecDDExMode_Click(object sender, RoutedEventArgs e)
        {
            UInt32 nDDExMode;

            if (rbtnCineDecDDExOff.IsChecked == true)
                nDDExMode = 0;
            else if (rbtnCineDecDDExOn.IsChecked == true)
                nDDExMode = 1;
            else
                nDDExMode = 2;
            MalCtrl.SetParamInt(MeltazoControlID.CineDecDDExMode, nDDExMode);
        }
        #endregion //Input Event Codes

        /// <summary>
        /// On success the DTS enable flags are cleared so both encoders are not flagged active. On
        /// any other result an error message is shown and false is returned.
        /// </summary>
        private bool StartDolbyDigitalLiveEncoder()
        {
            MeltazoLegacy.CTAUDENDPOINTRESULT Ret = EncMgr.StartDolbyDigitalLiveEncoder(MalCtrl); 
            if (Ret == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                TurnOffMalCtrlEncoderDTS();
            }
            else
                MalLgcyLib.ShowEncoderErrMessage(Ret);

            return (Ret == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success);
        }

        /// <summary>
        /// Only a successful start sets the DTS enable parameter. A failed start leaves it as it
        /// was and shows the error.
        /// </summary>
        private bool StartDTSInteractiveEncoder()
        { 
            MeltazoLegacy.CTAUDENDPOINTRESULT Ret = EncMgr.StartDTSInteractiveEncoder(MalCtrl);
            if (Ret == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                MalCtrl.SetParamBool(MeltazoControlID.CineEncDTSEnable, true);
            }
            else
                MalLgcyLib.ShowEncoderErrMessage(Ret);


            return (Ret == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success);
        }

        /// <summary>
        /// Clears the DTS flags before asking EncMgr to stop, so they are cleared whichever encoder
        /// was running.
        /// </summary>
        private void StopEncoder()
        {
            TurnOffMalCtrlEncoderDTS();
            EncMgr.StopEncoder(MalCtrl);
        }

        /// <summary>
        /// Neo:PC is switched off only when its checkbox shows it enabled; otherwise that parameter
        /// is not written.
        /// </summary>
        private void TurnOffMalCtrlEncoderDTS()
        {
            MalCtrl.SetParamBool(MeltazoControlID.CineEncDTSEnable, false);
            if (ckboxCineEncDTSNeoPC.IsChecked == true)
                MalCtrl.SetParamBool(MeltazoControlID.CineEncDTSNeoPCEnable, false);
        }

        /// <summary>
        /// Re-centres on every size change. ReadjustPosition does nothing when both sections are
        /// visible.
        /// </summary>
        private void gridCineMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ReadjustPosition();
        }

        /// <summary>
        /// Acts only when one section is hidden. It splits the leftover height equally above and
        /// below, truncated to an int: with a page height of 400 and grids of 150 and 99,
        /// (400-249)/2 = 75.5 gives margins of 75.
        /// </summary>
        private void ReadjustPosition()
        {
            if (gridCineEncoder.Visibility != Visibility.Visible ||
                gridCineDecoder.Visibility != Visibility.Visible)
            {
                // Only one part exists
                int nTopBottom = (int)((this.ActualHeight - gridCineEncoder.ActualHeight - gridCineDecoder.ActualHeight) / 2);
                gridCineMain.Margin = new Thickness(0, nTopBottom, 0, nTopBottom);
            }
        }
    }
}
