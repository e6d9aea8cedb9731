/*
 * Shows a speaker layout as toggle buttons, each tagged with a speaker bit flag, and plays
 * per-speaker test clips, demo music or noise through a CTMFSessControl playback session. A
 * configuration bit mask decides which buttons are visible. Further masks then dim speakers that
 * are not physically present and shrink those marked small; these must be applied after
 * InitializeSpeakers, because it resets opacity and scale. A start method records the current
 * speaker index and button, raises a Ready status and plays a file. The session callback then
 * reports Started, and on each Ended it either steps to the next visible speaker, replays the same
 * one in continuous mode, or finishes the test. ContinueTest, PlayContinuous, CurrentSpkIndex and
 * CurrentSpkButton are the shared state that links the start methods, the callback and the
 * stepping logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;

namespace Meltazo
{
    // Speakers testing
    public partial class CTSpeakers : UserControl
    {
        /// <summary>
        /// Raised with Ready when a play is requested, Started and Ended from the session callback
        /// and completion, and Enable or Disable from InitializeSpeakers; it is raised only while
        /// something is subscribed.
        /// </summary>
        public event SpeakerTestStatusChangedEventHandler<SpeakerTestStatusID> SpeakerTestStatusChanged;

        /// <summary>
        /// Bit tested in the configuration mask by InitializeSpeakers; when it is set, the
        /// headphone image replaces the human figure and front left and right are forced on.
        /// </summary>
        private const uint DSP_ONLY = 0x80000000;
        /// <summary>
        /// Play codes from here down are stored in CurrentSpkIndex alongside the speaker flags.
        /// Because they appear as case labels next to the HTMOS2_LSF values in the same switch
        /// statements, they must all differ from those values, or the switches would not compile.
        /// </summary>
        private const uint DSP_EFFECT_DEMO = 0x40000;
        private const uint DSP_EFFECT_DEMO71 = 0x8000000;
        /// <summary>
        /// Each noise code selects one noise file in TestOneSpeakerContinuous and lights
        /// btnPlayDemo rather than a speaker button.
        /// </summary>
        private const uint NOISE_FL = 0x80000;
        private const uint NOISE_FR = 0x100000;
        private const uint NOISE_FC = 0x200000;
        private const uint NOISE_SL = 0x400000;
        private const uint NOISE_SR = 0x800000;
        private const uint NOISE_RL = 0x1000000;
        private const uint NOISE_RR = 0x2000000;
        private const uint NOISE_SUBW = 0x4000000;

        /// <summary>
        /// Decides whether a session Ended event advances or replays (true) or finishes the test
        /// (false); stop and completion clear it.
        /// </summary>
        private bool ContinueTest = false;
        public uint CurrentSpkIndex = 0;
        /// <summary>
        /// Set by EnableSpeakerControls(false) when a file is about to play and cleared on
        /// completion, so it stays true for the whole time input is locked.
        /// </summary>
        private bool IsTesting = false;
        /// <summary>
        /// When true, the side left and right buttons stand in for the rear pair: they play the
        /// rear files and copy rear opacity and size.
        /// </summary>
        public bool Pseudo71 = false;
        /// <summary>
        /// Button shown checked for the file now playing; it is null when idle and is cleared
        /// before the next one is chosen.
        /// </summary>
        private ToggleButton CurrentSpkButton = null;
        /// <summary>
        /// Bare file names that are combined with TestFileFolder at play time; a missing file shows
        /// an error and ends the test.
        /// </summary>
        private string FLeftTestFile = "FL_7_1.wma";
        private string FRightTestFile = "FR_7_1.wma";
        private string FCenterTestFile = "FC_7_1.wma";
        private string LFETestFile = "LF_7_1.wma";
        private string SLeftTestFile = "SL_7_1.wma";
        private string SRightTestFile = "SR_7_1.wma";
        private string RLeftTestFile = "BL_7_1.wma";
        private string RRightTestFile = "BR_7_1.wma";
        private string RCenterTestFile = "BC_7_1.wma";
        private string DemoTestFile = "Demo.wma";
        private string Demo71TestFile = "Demo7Point1.wma";
        private string NoiseFLTestFile = "Noise_FL.wma";
        private string NoiseFRTestFile = "Noise_FR.wma";
        private string NoiseFCtrTestFile = "Noise_FCtr.wma";
        private string NoiseSLTestFile = "Noise_SL.wma";
        private string NoiseSRTestFile = "Noise_SR.wma";
        private string NoiseRLTestFile = "Noise_RL.wma";
        private string NoiseRRTestFile = "Noise_RR.wma";
        private string NoiseSubWooferTestFile = "Noise_SubWoofer.wma";
        /// <summary>
        /// Set once in the constructor to the WmaFile folder under the application base directory.
        /// </summary>
        private string TestFileFolder;       

        private CTMFSessControl CTMFSessCtrl;
        /// <summary>
        /// Held in a field so the same delegate instance is passed at session initialization and
        /// stays referenced for the control's lifetime.
        /// </summary>
        private PFNCTMFSESSIONPROC CTMFSessionCallback = null;
        /// <summary>
        /// Chooses in RunSpeakersTest between stepping through speakers (false) and replaying the
        /// same code (true).
        /// </summary>
        private bool PlayContinuous = false;
        private string _SpeakerEndpointID = "";

		public CTSpeakers()
		{
			InitializeComponent();

            // Tags are read back in btnSpeaker_Click as uint, so the clicked button identifies
            // which speaker file to play.
            btnSpkFL.Tag = Definitions.HTMOS2_LSF_FL;
            btnSpkFR.Tag = Definitions.HTMOS2_LSF_FR;
            btnSpkCtr.Tag = Definitions.HTMOS2_LSF_FC;
            btnSpkSub.Tag = Definitions.HTMOS2_LSF_LF;
            btnSpkSL.Tag = Definitions.HTMOS2_LSF_SL;
            btnSpkSR.Tag = Definitions.HTMOS2_LSF_SR;
            btnSpkRL.Tag = Definitions.HTMOS2_LSF_RL;
            btnSpkRR.Tag = Definitions.HTMOS2_LSF_RR;
            btnSpkBC.Tag = Definitions.HTMOS2_LSF_BC;
            btnPlayDemo.Tag = DSP_EFFECT_DEMO;

            // Test files are expected in this folder next to the executable, not in the working
            // directory.
            TestFileFolder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"WmaFile");
           
            // The session object is only created here; initialization waits until the first play
            // because it needs the main window handle.
            CTMFSessCtrl = new CTMFSessControl();
            CTMFSessionCallback = new PFNCTMFSESSIONPROC(OnCTMFSessionCallback);
		}
        
		/// <summary>
		/// SpeakerConfig is a property, its access function is public
		/// </summary>
        public uint SpeakerConfig
		{
			// Write-only; assigning a mask re-runs the whole layout, stopping any running test
			// first.
			set { InitializeSpeakers(value);}
		}

        public string SpeakerEndpointID 
        {
            get { return _SpeakerEndpointID; }
            set
            {
                _SpeakerEndpointID = value;
                // Forwarded at once to the session control and also passed to CTMFSessInitialize
                // when playback first initializes the session.
                CTMFSessCtrl.CTMFSetEndpointID(value);
            }
        }

        public bool SpeakerTesting() 
        {
            // True either while a sequence is set to continue or while input is locked for a play
            // in progress.
            return (ContinueTest || IsTesting);       
        }

        public void UnloadControl()
        {
            // Completion unchecks the button, raises Ended and re-enables input before the session
            // is released; it does not call CTMFStop itself.
            if (SpeakerTesting())
            {   
                SpeakerTestCompleted();
            }                   
            CTMFSessCtrl.CTMFSessRelease();
        }

        #region Event handler

        private void CTSpeakers_Unloaded(object sender, RoutedEventArgs e)
        {
            UnloadControl();
        }

        #endregion

        #region Physical speaker control

        public bool HasSpeakerConfig(uint ASpkConfig, uint ASpk)
        {
            // Every bit of ASpk must be set in ASpkConfig. For example, config 0x80000003 with
            // DSP_ONLY gives 0x80000000 & 0x80000000 == 0x80000000, which is true; an ASpk of 0 is
            // always true.
            return ((ASpkConfig & ASpk) == ASpk);
        }

        /// <summary>
        /// 只显示物理音箱
        /// </summary>
        /// <param name="ASpkConfig"></param>
        /// <param name="ASpk"></param>
        /// <param name="AControl"></param>
        private void ShowSpeaker(uint ASpkConfig, uint ASpk, UIElement AControl)
        {
            // Besides visibility, opacity and scale are reset to full, which undoes any earlier
            // UpdatePhysicalSpeakers or UpdateSpeakerSize result.
            AControl.Visibility = (HasSpeakerConfig(ASpkConfig, ASpk)) ? Visibility.Visible : Visibility.Collapsed;
            AControl.Opacity = 1.0;

            ScaleTransform ScaleTrans = new ScaleTransform(1.0, 1.0);  
            AControl.RenderTransform = ScaleTrans;                
        }

        public void InitializeSpeakers(uint ASpkConfig)
        {            
            //stop playback first UI will update to playback stop.
            if (SpeakerTesting()) StopSpeakersTest();
            
            // For a headphone mask, FL and FR are added to the mask before the buttons are shown,
            // so both stay visible even if the mask omitted them.
            if (HasSpeakerConfig(ASpkConfig, DSP_ONLY))
            {
                // headphone device, fix to stereo speakers layout
                imgHeadphone.Visibility = Visibility.Visible;
                imgHuman.Visibility = Visibility.Collapsed;

                // Set always enable FL and FR for headphone output mode
                ASpkConfig |= (Definitions.HTMOS2_LSF_FL + Definitions.HTMOS2_LSF_FR);
            }
            else
            {
                // loudspeaker device
                imgHeadphone.Visibility = Visibility.Collapsed;
                imgHuman.Visibility = Visibility.Visible;
            }

            // All nine speaker buttons are reset; btnPlayDemo is not touched by the mask.
            ShowSpeaker(ASpkConfig, Definitions.HTMOS2_LSF_FL, btnSpkFL);
            ShowSpeaker(ASpkConfig, Definitions.HTMOS2_LSF_FR, btnSpkFR);
            ShowSpeaker(ASpkConfig, Definitions.HTMOS2_LSF_FC, btnSpkCtr);
            ShowSpeaker(ASpkConfig, Definitions.HTMOS2_LSF_LF, btnSpkSub);
            ShowSpeaker(ASpkConfig, Definitions.HTMOS2_LSF_SL, btnSpkSL);    
            ShowSpeaker(ASpkConfig, Definitions.HTMOS2_LSF_SR, btnSpkSR);
            ShowSpeaker(ASpkConfig, Definitions.HTMOS2_LSF_RL, btnSpkRL);
            ShowSpeaker(ASpkConfig, Definitions.HTMOS2_LSF_RR, btnSpkRR);
            ShowSpeaker(ASpkConfig, Definitions.HTMOS2_LSF_BC, btnSpkBC);

            // Enable is raised if at least one speaker button ended up visible, otherwise Disable;
            // with no subscriber nothing is evaluated.
            if (SpeakerTestStatusChanged != null)
            {   
                //only when it is able to show any speaker
                if (btnSpkFL.Visibility == Visibility.Visible ||
                    btnSpkFR.Visibility == Visibility.Visible ||
                    btnSpkCtr.Visibility == Visibility.Visible ||
                    btnSpkSub.Visibility == Visibility.Visible ||
                    btnSpkSL.Visibility == Visibility.Visible ||
                    btnSpkSR.Visibility == Visibility.Visible ||
                    btnSpkRL.Visibility == Visibility.Visible ||
                    btnSpkRR.Visibility == Visibility.Visible ||
                    btnSpkBC.Visibility == Visibility.Visible)
                {
                    SpeakerTestStatusChanged(SpeakerTestStatusID.SpeakerTestEnable);
                }
                else
                    SpeakerTestStatusChanged(SpeakerTestStatusID.SpeakerTestDisable);

            }
        }

        // phantom speaker
        public void PhantomSpeaker(uint APhySpk, uint ASpk, UIElement AControl)
        {
            // Collapsed buttons are left alone, so only speakers kept by the current configuration
            // are dimmed.
            if (AControl.Visibility == Visibility.Visible)
            {
                // 0.35 opacity marks a speaker that is shown in the layout but absent from the
                // physical mask.
                if (!HasSpeakerConfig(APhySpk, ASpk)) AControl.Opacity = 0.35;
                else AControl.Opacity = 1.0;
            }
        }

        public void UpdatePhysicalSpeakers(uint APhySpk)
        {
            // Front left and right are never dimmed here; only center, subwoofer, rears, back
            // center and the sides are checked.
            PhantomSpeaker(APhySpk, Definitions.HTMOS2_LSF_FC, btnSpkCtr);
            PhantomSpeaker(APhySpk, Definitions.HTMOS2_LSF_LF, btnSpkSub);
            PhantomSpeaker(APhySpk, Definitions.HTMOS2_LSF_RL, btnSpkRL);
            PhantomSpeaker(APhySpk, Definitions.HTMOS2_LSF_RR, btnSpkRR);
            PhantomSpeaker(APhySpk, Definitions.HTMOS2_LSF_BC, btnSpkBC);

            // This must run after the rear buttons above, because the side buttons copy the
            // opacity the rear buttons were just given.
            if (Pseudo71)
            {
                btnSpkSL.Opacity = btnSpkRL.Opacity; 
                btnSpkSR.Opacity = btnSpkRR.Opacity; 
            }
            else
            {
                // 7.1 Speaker  
                PhantomSpeaker(APhySpk, Definitions.HTMOS2_LSF_SL, btnSpkSL);
                PhantomSpeaker(APhySpk, Definitions.HTMOS2_LSF_SR, btnSpkSR);
            }
        }

        public void ScaleSpeaker(uint ASpkSize, uint ASpk, UIElement AControl)
        {
            if (AControl.Visibility == Visibility.Visible)
            {
                if (!HasSpeakerConfig(ASpkSize, ASpk))
                {                    
                    // A speaker whose bit is missing from the size mask is drawn at 60% scale; a
                    // set bit restores full size.
                    ScaleTransform ScaleTrans = new ScaleTransform(0.6, 0.6);                    
                    AControl.RenderTransform = ScaleTrans;                    
                }
                else
                {
                    ScaleTransform ScaleTrans = new ScaleTransform(1.0, 1.0);                 
                    AControl.RenderTransform = ScaleTrans;                    
                }
            }
        }

        public void UpdateSpeakerSize(uint ASpkSize)
        {
            ScaleSpeaker(ASpkSize, Definitions.HTMOS2_LSF_FL, btnSpkFL);
            ScaleSpeaker(ASpkSize, Definitions.HTMOS2_LSF_FR, btnSpkFR);
            ScaleSpeaker(ASpkSize, Definitions.HTMOS2_LSF_FC, btnSpkCtr);
            ScaleSpeaker(ASpkSize, Definitions.HTMOS2_LSF_LF, btnSpkSub);
            ScaleSpeaker(ASpkSize, Definitions.HTMOS2_LSF_RL, btnSpkRL);
            ScaleSpeaker(ASpkSize, Definitions.HTMOS2_LSF_RR, btnSpkRR);
            ScaleSpeaker(ASpkSize, Definitions.HTMOS2_LSF_BC, btnSpkBC);
            // In pseudo 7.1 mode the side buttons are sized by the rear bits, so they match the
            // rear speakers they stand in for.
            if (Pseudo71)
            {
                ScaleSpeaker(ASpkSize, Definitions.HTMOS2_LSF_RL, btnSpkSL);
                ScaleSpeaker(ASpkSize, Definitions.HTMOS2_LSF_RR, btnSpkSR);
            }
            else
            {
                // 7.1 Speaker 
                ScaleSpeaker(ASpkSize, Definitions.HTMOS2_LSF_SL, btnSpkSL);
                ScaleSpeaker(ASpkSize, Definitions.HTMOS2_LSF_SR, btnSpkSR);
            }

        }

        #endregion

        #region Speaker test

        /// <summary>
        /// stop test with out re-init? 
        /// 由停止按钮及FormClose直接调用
        /// </summary>
        public void StopSpeakersTest()
        {
            // ContinueTest is cleared before stopping, so if the session reports Ended rather than
            // Stopped, RunSpeakersTest returns false and the test completes instead of advancing.
            ContinueTest = false;

            CTMFSessCtrl.CTMFStop();
        }

        /// <summary>
        /// start the speaker test from the front left speaker
        /// </summary>
        public void StartSpeakersTest()
        {                   
            // A full sequence always begins at front left, even when that button is hidden; FL is
            // played and then stepping skips hidden speakers.
            CurrentSpkIndex = Definitions.HTMOS2_LSF_FL;
            CurrentSpkButton = btnSpkFL;
            PlayContinuous = false;
            ContinueTest = true;
            CurrentSpkButton.IsChecked = true; 

            // Ready is raised before playback is requested; Started arrives later from the session
            // callback.
            SetSpeakerTestStatus(SpeakerTestStatusID.SpeakerTestReady);
            TestOneSpeaker(CurrentSpkIndex);           
        }

        public void StartCenterOnlySpeakerTest()
        {
            CurrentSpkIndex = Definitions.HTMOS2_LSF_FC;
            CurrentSpkButton = btnSpkCtr;
            PlayContinuous = false;
            ContinueTest = false;   // the centre alone: the test ends with its clip
            CurrentSpkButton.IsChecked = true;

            SetSpeakerTestStatus(SpeakerTestStatusID.SpeakerTestReady);
            TestOneSpeaker(CurrentSpkIndex);
        }

        public void StartPlayOnlyDemoMusic()
        {
            // PlayContinuous is false, so on Ended GetNextSpeakerIndex is used; it has no case for
            // the demo code and returns false, so the demo plays once and the test completes.
            CurrentSpkIndex = DSP_EFFECT_DEMO;
            CurrentSpkButton = btnPlayDemo;
            PlayContinuous = false;
            ContinueTest = true;
            CurrentSpkButton.IsChecked = true;

            SetSpeakerTestStatus(SpeakerTestStatusID.SpeakerTestReady);
            TestOneSpeakerContinuous(CurrentSpkIndex);
        }

        /// <summary>
        /// play the given speaker (or demo / noise) repeatedly
        /// </summary>
        public void StartSpeakerTestContinuous(uint SpeakerLocation)
        {            
            // Maps the code to its button; every demo and noise code shares btnPlayDemo.
            CurrentSpkIndex = SpeakerLocation;
            if (SpeakerLocation == Definitions.HTMOS2_LSF_FL)
                CurrentSpkButton = btnSpkFL;
            else if (SpeakerLocation == Definitions.HTMOS2_LSF_FR)
                CurrentSpkButton = btnSpkFR;
            else if (SpeakerLocation == Definitions.HTMOS2_LSF_FC)
                CurrentSpkButton = btnSpkCtr;
            else if (SpeakerLocation == Definitions.HTMOS2_LSF_SL)
                CurrentSpkButton = btnSpkSL;
            else if (SpeakerLocation == Definitions.HTMOS2_LSF_SR)
                CurrentSpkButton = btnSpkSR;
            else if (SpeakerLocation == Definitions.HTMOS2_LSF_RL)
                CurrentSpkButton = btnSpkRL;
            else if (SpeakerLocation == Definitions.HTMOS2_LSF_RR)
                CurrentSpkButton = btnSpkRR;
            else if (SpeakerLocation == Definitions.HTMOS2_LSF_LF)
                CurrentSpkButton = btnSpkSub;
            else if (SpeakerLocation == Definitions.HTMOS2_LSF_BC)
                CurrentSpkButton = btnSpkBC;
            else if (SpeakerLocation == DSP_EFFECT_DEMO)
                CurrentSpkButton = btnPlayDemo;
            else if (SpeakerLocation == DSP_EFFECT_DEMO71)
                CurrentSpkButton = btnPlayDemo;
            else if (SpeakerLocation == NOISE_FL)
                CurrentSpkButton = btnPlayDemo;
            else if (SpeakerLocation == NOISE_FR)
                CurrentSpkButton = btnPlayDemo;
            else if (SpeakerLocation == NOISE_FC)
                CurrentSpkButton = btnPlayDemo;
            else if (SpeakerLocation == NOISE_SL)
                CurrentSpkButton = btnPlayDemo;
            else if (SpeakerLocation == NOISE_SR)
                CurrentSpkButton = btnPlayDemo;
            else if (SpeakerLocation == NOISE_RL)
                CurrentSpkButton = btnPlayDemo;
            else if (SpeakerLocation == NOISE_RR)
                CurrentSpkButton = btnPlayDemo;                           
            else if (SpeakerLocation == NOISE_SUBW)
                CurrentSpkButton = btnPlayDemo;          
            // With PlayContinuous and ContinueTest both set, each Ended replays the same code
            // until StopSpeakersTest clears ContinueTest or its button is hidden.
            PlayContinuous = true;

            ContinueTest = true;
            CurrentSpkButton.IsChecked = true;

            SetSpeakerTestStatus(SpeakerTestStatusID.SpeakerTestReady);
            TestOneSpeakerContinuous(CurrentSpkIndex);
        }
        
        /// <summary>
        /// move on to the next speaker after a playback has ended
        /// </summary>
        /// <returns>false:finished or user break, true:playback complete and continue test 
        /// it was should check if user change selection from test to break</returns>
        private bool RunSpeakersTest()
        {
            // A stop or single-speaker play has already cleared the flag; returning false here
            // lets the callback complete the test.
            if (ContinueTest == false) return false;

            // The previous button is unchecked first, so at most one button appears checked while
            // stepping.
            if (CurrentSpkButton != null)
            {
                CurrentSpkButton.IsChecked = false;
                CurrentSpkButton = null;
            }      

            /// *****
            /// if play continuous exchange speaker 
            if (PlayContinuous == true)
            {
                // The result becomes the new ContinueTest, so reaching the end of the sequence
                // also stops further advancing.
                ContinueTest = GetNextSpeakerIndexPlayContinuous(ref CurrentSpkIndex, ref CurrentSpkButton);
            }
            else
            {
                ContinueTest = GetNextSpeakerIndex(ref CurrentSpkIndex, ref CurrentSpkButton);
            }

            // When it returns true, the chosen button is never null, because both next-speaker
            // methods return true only after a visible button is found.
            if (ContinueTest == true)
            {                
                CurrentSpkButton.IsChecked = true;     
                if (PlayContinuous == true)
                {
                    TestOneSpeakerContinuous(CurrentSpkIndex);
                }
                else
                {
                    TestOneSpeaker(CurrentSpkIndex);
                }
                
            }
            return ContinueTest;
        }
       
        /// <summary>
        /// get next valid speaker index
        /// </summary>
        private bool GetNextSpeakerIndex(ref uint ASpeakerID, ref ToggleButton ASpkButton)  
        {
            // The fixed order goes clockwise from the front: FL, FC, FR, SR, RR, BC, RL, SL, LF.
            // LF itself, or any code not listed, falls to default, which ends the sequence.
            switch(ASpeakerID)
						{
							case Definitions.HTMOS2_LSF_FL:
	              ASpeakerID =  Definitions.HTMOS2_LSF_FC;
	              ASpkButton = btnSpkCtr;
								break;
							case Definitions.HTMOS2_LSF_FC:
	              ASpeakerID = Definitions.HTMOS2_LSF_FR;
	              ASpkButton = btnSpkFR;
								break;
							case Definitions.HTMOS2_LSF_FR:
	              ASpeakerID = Definitions.HTMOS2_LSF_SR;
	              ASpkButton = btnSpkSR;
								break;
							case Definitions.HTMOS2_LSF_SR:
	              ASpeakerID = Definitions.HTMOS2_LSF_RR;
	              ASpkButton = btnSpkRR;
								break;
							case Definitions.HTMOS2_LSF_RR:
	              ASpeakerID = Definitions.HTMOS2_LSF_BC;
	              ASpkButton = btnSpkBC;
								break;
							case Definitions.HTMOS2_LSF_BC:
	              ASpeakerID = Definitions.HTMOS2_LSF_RL;
	              ASpkButton = btnSpkRL;
								break;
							case Definitions.HTMOS2_LSF_RL:
	              ASpeakerID = Definitions.HTMOS2_LSF_SL;
	              ASpkButton = btnSpkSL;
								break;
							case Definitions.HTMOS2_LSF_SL:
	              ASpeakerID = Definitions.HTMOS2_LSF_LF;
	              ASpkButton = btnSpkSub;
								break;
							default:
								ASpeakerID = 0;
								ASpkButton = null;
								break;
						}
            
            // 0 is the end marker from the default case; it relies on no speaker flag being 0.
            if (ASpeakerID == 0) // quit test when speaker id = 0
            {
                return false; 
            }
            else
            {
                // A hidden speaker is skipped by recursing from its id. For example, with FC
                // collapsed, FL steps to FC and then recurses to FR; the recursion is bounded
                // because the chain ends at default after LF.
                if (ASpkButton.Visibility == Visibility.Visible)  // and this speaker is visible.
                    return true;
                else
                    return GetNextSpeakerIndex(ref ASpeakerID, ref ASpkButton);               
            }
            
        }


        private bool GetNextSpeakerIndexPlayContinuous(ref uint ASpeakerID, ref ToggleButton ASpkButton) 
        {
            // Each known code maps to itself, so in continuous mode the same file plays again; an
            // unknown code ends the play.
            switch(ASpeakerID)
						{
							case Definitions.HTMOS2_LSF_FL:
	              ASpeakerID = Definitions.HTMOS2_LSF_FL;
	              ASpkButton = btnSpkFL;					
								break;
							case Definitions.HTMOS2_LSF_FC:
	              ASpeakerID = Definitions.HTMOS2_LSF_FC;
	              ASpkButton = btnSpkCtr;
								break;
							case Definitions.HTMOS2_LSF_FR:
	              ASpeakerID = Definitions.HTMOS2_LSF_FR;
	              ASpkButton = btnSpkFR;
								break;
							case Definitions.HTMOS2_LSF_SR:
	              ASpeakerID = Definitions.HTMOS2_LSF_SR;
	              ASpkButton = btnSpkSR;
								break;
							case Definitions.HTMOS2_LSF_RR:
	              ASpeakerID = Definitions.HTMOS2_LSF_RR;
	              ASpkButton = btnSpkRR;
								break;
							case Definitions.HTMOS2_LSF_BC:
							  ASpeakerID = Definitions.HTMOS2_LSF_BC;
							  ASpkButton = btnSpkBC;
								break;
							case Definitions.HTMOS2_LSF_RL:
	              ASpeakerID = Definitions.HTMOS2_LSF_RL;
	              ASpkButton = btnSpkRL;
								break;
							case Definitions.HTMOS2_LSF_SL:
								ASpeakerID = Definitions.HTMOS2_LSF_SL;
								ASpkButton = btnSpkSL;
								break;
							case Definitions.HTMOS2_LSF_LF:
	              ASpeakerID = Definitions.HTMOS2_LSF_LF;
	              ASpkButton = btnSpkSub;
								break;
							case DSP_EFFECT_DEMO:
	              ASpeakerID = DSP_EFFECT_DEMO;
	              ASpkButton = btnPlayDemo;
								break;
							case DSP_EFFECT_DEMO71:
	              ASpeakerID = DSP_EFFECT_DEMO71;
	              ASpkButton = btnPlayDemo;
								break;
							case NOISE_FL:
	              ASpeakerID = NOISE_FL;
	              ASpkButton = btnPlayDemo;
								break;
							case NOISE_FR:
	              ASpeakerID = NOISE_FR;
	              ASpkButton = btnPlayDemo;
								break;
							case NOISE_FC:
	              ASpeakerID = NOISE_FC;
	              ASpkButton = btnPlayDemo;
								break;
							case NOISE_SL:
	              ASpeakerID = NOISE_SL;
	              ASpkButton = btnPlayDemo;
								break;
							case NOISE_SR:
	              ASpeakerID = NOISE_SR;
	              ASpkButton = btnPlayDemo;
								break;
							case NOISE_RL:
	              ASpeakerID = NOISE_RL;
	              ASpkButton = btnPlayDemo;
								break;
							case NOISE_RR:
	              ASpeakerID = NOISE_RR;
	              ASpkButton = btnPlayDemo;
								break;
							case NOISE_SUBW:
	              ASpeakerID = NOISE_SUBW;
	              ASpkButton = btnPlayDemo;
								break;
							default:
								ASpeakerID = 0;
								ASpkButton = null;
								break;
						}

            if (ASpeakerID == 0) // quit test when speaker id = 0
            {
                return false;
            }
            else
            {
                // Unlike stepping, a hidden button is not skipped; its replay simply stops.
                if (ASpkButton.Visibility == Visibility.Visible)  // and this speaker is visible.
                    return true;
                else
                    return false;   // the same speaker again: a hidden one ends the play
            }
        }
        /// <summary>
        /// play test file to minimedia for speaker test
        /// </summary>
        public void TestOneSpeaker(uint ASpeaker)
        {
            // Input is locked before any file check, and the failure paths below undo this through
            // SpeakerTestCompleted.
            EnableSpeakerControls(false);        

            string      MediaFileName    = "";
            switch (ASpeaker)
            {
                case Definitions.HTMOS2_LSF_FL:
                    MediaFileName = FLeftTestFile;
                    break;
                case Definitions.HTMOS2_LSF_FR:
                    MediaFileName = FRightTestFile;
                    break;
                case Definitions.HTMOS2_LSF_FC:
                    MediaFileName = FCenterTestFile;
                    break;
                case Definitions.HTMOS2_LSF_LF:
                    MediaFileName = LFETestFile;
                    break;
                case Definitions.HTMOS2_LSF_SL:
                    // In pseudo 7.1 mode the side speakers play the rear left and rear right
                    // clips.
                    if (Pseudo71)
                        MediaFileName = RLeftTestFile;
                    else
                        MediaFileName = SLeftTestFile;
                    break;
                case Definitions.HTMOS2_LSF_SR:
                    if (Pseudo71)
                        MediaFileName = RRightTestFile;
                    else
                        MediaFileName = SRightTestFile;
                    break;
                case Definitions.HTMOS2_LSF_RL:
                    MediaFileName = RLeftTestFile;
                    break;
                case Definitions.HTMOS2_LSF_RR:
                    MediaFileName = RRightTestFile;
                    break;
                case Definitions.HTMOS2_LSF_BC:
                    MediaFileName = RCenterTestFile;
                    break;
            }

            // A code with no case leaves the name empty, so the combined path is the folder
            // itself. File.Exists returns false for a directory, so the missing-file message is
            // shown; demo and noise codes take this path here.
            MediaFileName = System.IO.Path.Combine(TestFileFolder, MediaFileName);

   
            // The session is initialized on first play with the main window handle, the endpoint
            // id and the callback; a failure is only logged, and playback is still attempted.
            if (!CTMFSessCtrl.CTMFHasInitialize())
            {
                IntPtr hWnd = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle; 
                if(!CTMFSessCtrl.CTMFSessInitialize(hWnd, _SpeakerEndpointID, CTMFSessionCallback))
                     Util.PrintDebug("CTMFSessLibrary initialization fail");
            }

            if (System.IO.File.Exists(MediaFileName))
            {
                // A refused play completes at once, since no Ended or Stopped callback would
                // follow to finish the test.
                if (!CTMFSessCtrl.CTMFPlayFile(MediaFileName))
                    SpeakerTestCompleted();
            }
            else
            {
                MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrMissingComp"), App.AppTitle);
                SpeakerTestCompleted();
            }
        }

        /// <summary>
        /// play test file to minimedia for demo music playback
        /// </summary>
        public void TestOneSpeakerContinuous(uint ASpeaker)
        {
            // Same flow as TestOneSpeaker, but the switch also maps the demo and noise codes to
            // their files.
            EnableSpeakerControls(false);

            string      MediaFileName    = "";
            switch (ASpeaker)
            {
                case Definitions.HTMOS2_LSF_FL:
                    MediaFileName = FLeftTestFile;
                    break;
                case Definitions.HTMOS2_LSF_FR:
                    MediaFileName = FRightTestFile;
                    break;
                case Definitions.HTMOS2_LSF_FC:
                    MediaFileName = FCenterTestFile;
                    break;
                case Definitions.HTMOS2_LSF_LF:
                    MediaFileName = LFETestFile;
                    break;
                case Definitions.HTMOS2_LSF_SL:
                    if (Pseudo71)
                        MediaFileName = RLeftTestFile;
                    else
                        MediaFileName = SLeftTestFile;
                    break;
                case Definitions.HTMOS2_LSF_SR:
                    if (Pseudo71)
                        MediaFileName = RRightTestFile;
                    else
                      MediaFileName = SRightTestFile;
                    break;
                case Definitions.HTMOS2_LSF_RL:
                    MediaFileName = RLeftTestFile;
                    break;
                case Definitions.HTMOS2_LSF_RR:
                    MediaFileName = RRightTestFile;
                    break;
                case Definitions.HTMOS2_LSF_BC:
                    MediaFileName = RCenterTestFile;
                    break;
                case DSP_EFFECT_DEMO:
                    MediaFileName = DemoTestFile;
                    break;
                case DSP_EFFECT_DEMO71:
                    MediaFileName = Demo71TestFile;
                    break;
                case NOISE_FL:
                    MediaFileName = NoiseFLTestFile;
                    break;
                case NOISE_FR:
                    MediaFileName = NoiseFRTestFile;
                    break;
                case NOISE_FC:
                    MediaFileName = NoiseFCtrTestFile;
                    break;
                case NOISE_SL:
                    MediaFileName = NoiseSLTestFile;
                    break;
                case NOISE_SR:
                    MediaFileName = NoiseSRTestFile;
                    break;
                case NOISE_RL:
                    MediaFileName = NoiseRLTestFile;
                    break;
                case NOISE_RR:
                    MediaFileName = NoiseRRTestFile;
                    break;
                case NOISE_SUBW:
                    MediaFileName = NoiseSubWooferTestFile;
                    break;

            }

            MediaFileName = System.IO.Path.Combine(TestFileFolder, MediaFileName);

            if (!CTMFSessCtrl.CTMFHasInitialize())
            {
                IntPtr hWnd = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle;
                if (!CTMFSessCtrl.CTMFSessInitialize(hWnd, _SpeakerEndpointID, CTMFSessionCallback))
                    Util.PrintDebug("CTMFSessLibrary initialization fail");
            }

            if (System.IO.File.Exists(MediaFileName))
            {
                if (!CTMFSessCtrl.CTMFPlayFile(MediaFileName))
                    SpeakerTestCompleted();
            }
            else
            {
                MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrMissingComp"), App.AppTitle);
                SpeakerTestCompleted();
            }
        }



        /// <summary>
        /// Drives the test from session events; every start method relies on this to advance or
        /// finish, and it always returns 0.
        /// </summary>
        private int OnCTMFSessionCallback(CTMFSESSIONPROCMSG msgCTMFSessionProc, int lParam, int lparamUserData)
        {
            switch (msgCTMFSessionProc)
            {
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionStarted:
                    {
                        SetSpeakerTestStatus(SpeakerTestStatusID.SpeakerTestStarted);
                        break;
                    }
                // After a clip ends, the next speaker or replay is started; if there is none, the
                // test completes.
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionEnded: // playback complete
                    {
                        if (!RunSpeakersTest())
                        {
                            SpeakerTestCompleted();// test completed                        
                        }

                        break;
                    }

                // Paused and stopped both finish the test, which is how StopSpeakersTest reaches
                // completion.
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionPaused:
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionStopped: 
                    {
                        SpeakerTestCompleted();                        
                        break;
                    }
                // Closed changes no state here.
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionClosed:
                    {
                        break;
                    }
                default:
                    break;

            }

            return 0;

        }
              

        /// <summary>
        /// Calling this twice is harmless to the UI state, but each call raises another Ended
        /// status.
        /// </summary>
        private void SpeakerTestCompleted()
        {
            if (CurrentSpkButton != null)
            {
                CurrentSpkButton.IsChecked = false;
                CurrentSpkButton = null;
            }
            
            // Clearing ContinueTest stops any later Ended event from advancing a finished test.
            ContinueTest = false;
            SetSpeakerTestStatus(SpeakerTestStatusID.SpeakerTestEnded);
            EnableSpeakerControls(true);
        }

        private void SetSpeakerTestStatus(SpeakerTestStatusID AID)
        {
            if (SpeakerTestStatusChanged != null)
                SpeakerTestStatusChanged(AID);            
        }

        /*
		 * Avoid continuous click with speaker test
	     */
		private void EnableSpeakerControls(bool AEnable)
		{
			// IsTesting mirrors the lock, so SpeakerTesting reports true for the whole play.
			IsTesting = !AEnable;
			// Turning off hit testing on the main grid blocks mouse clicks, and the tab stops
			// below remove the speaker buttons from keyboard focus, preventing a second play from
			// starting mid-test.
			gridMain.IsHitTestVisible = AEnable;
			btnSpkFL.IsTabStop = AEnable;
			btnSpkFR.IsTabStop = AEnable;
			btnSpkCtr.IsTabStop = AEnable;
			btnSpkSub.IsTabStop = AEnable;
			btnSpkSL.IsTabStop = AEnable;
			btnSpkSR.IsTabStop = AEnable;
			btnSpkRL.IsTabStop = AEnable;
			btnSpkRR.IsTabStop = AEnable;
			btnSpkBC.IsTabStop = AEnable;
		}

        private void btnSpeaker_Click(object sender, RoutedEventArgs e)
        {
            // A click on a checked button plays that single speaker; a click that unchecks it
            // stops playback.
            if (sender is ToggleButton)
            {
                ToggleButton btn = sender as ToggleButton;

                // The previously checked button is unchecked so that only the clicked one stays
                // lit.
                if (btn.IsChecked.GetValueOrDefault() == true)
                {
                    if (CurrentSpkButton != null)
                        CurrentSpkButton.IsChecked = false;
                    CurrentSpkButton = btn;
                    try
                    {
                        uint speaker = (uint)btn.Tag;
                        // The demo button goes through StartPlayOnlyDemoMusic, which plays the
                        // demo file; TestOneSpeaker has no demo case.
                        if (speaker == DSP_EFFECT_DEMO) { StartPlayOnlyDemoMusic(); return; }
                        SetSpeakerTestStatus(SpeakerTestStatusID.SpeakerTestReady);
                        // ContinueTest is not set here, so when it is already false the single
                        // clip ends the test through RunSpeakersTest returning false.
                        TestOneSpeaker(speaker);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // Completion follows when the session reports Stopped or Ended.
                    StopSpeakersTest();
                }
            }
        }

		#endregion
	}
}
