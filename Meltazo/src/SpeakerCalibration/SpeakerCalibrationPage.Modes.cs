/*
 * Handles the speaker-test and calibration part of the page. It switches between the configuration
 * and calibration layouts, starts and stops test tones, and keeps the speaker images in step with
 * the tone that is playing. A polling loop watches ctSpeakers.CurrentSpkIndex and sends each
 * change through TestRoundUpdateImage, which moves to the controls' dispatcher thread when it is
 * called from elsewhere. While a test runs, the main window's THX toggle and the bass-redirection
 * check box are forced off and locked. Their states are written back from mymain.GlobalTHXOnOff
 * and BassRedirectionOnOff when the test stops, the mode changes or the page unloads. Mode
 * switches and unload end any running test by setting CurrentSpkIndex to 0 and calling
 * StopSpeakersTest.
 */
using System;
using System.Dynamic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using WinForm = System.Windows.Forms;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Timers;
using System.Runtime.Serialization.Formatters.Binary;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for SpeakerCalibrationPage.xaml
    /// </summary>
    public partial class SpeakerCalibrationPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Signature used to marshal TestRoundUpdateImage onto a dispatcher thread; it takes the
        /// same single speaker index.
        /// </summary>
        delegate void TestRoundUpdateImageDelegate(UInt32 SpeakerIndex);
        /// <summary>
        /// Lights the image of the speaker whose index is given and sets its matching Play flag,
        /// after clearing every speaker with AllSpeakerStoppedTested. An index that matches no
        /// speaker constant takes the final branch, which ends the test round and restores the THX
        /// and bass-redirection controls from their saved states.
        /// </summary>
        public void TestRoundUpdateImage(UInt32 SpeakerIndex)
        {
            // The update runs inline only when the calling thread owns the dispatcher of every
            // control it touches. Otherwise the else branch re-enters this method through those
            // dispatchers.
            if (imgSpeakerFrontLeft.Dispatcher.Thread == Thread.CurrentThread && imgSpeakerFrontRight.Dispatcher.Thread == Thread.CurrentThread && imgSpeakerFrontCenter.Dispatcher.Thread == Thread.CurrentThread && imgSpeakerMiddleLeft.Dispatcher.Thread == Thread.CurrentThread && imgSpeakerMiddleRight.Dispatcher.Thread == Thread.CurrentThread && imgSpeakerBackLeft.Dispatcher.Thread == Thread.CurrentThread && imgSpeakerBackRight.Dispatcher.Thread == Thread.CurrentThread && imgWoofer.Dispatcher.Thread == Thread.CurrentThread && btnTest.Dispatcher.Thread == Thread.CurrentThread && mymain.BtnMiniApTHXOnOff.Dispatcher.Thread == Thread.CurrentThread)
            {
                // Clearing all speakers first means at most one speaker image from this method
                // shows the playing state at a time.
                AllSpeakerStoppedTested();
                ComboBoxItem selectedConfig;

                // Each branch compares against a Definitions constant and sets one Play flag that
                // other members of the class read.
                if (SpeakerIndex == Definitions.HTMOS2_LSF_FL)
                {
                    PlayFL = true;

                    selectedConfig = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                    // Tag must be a boxed uint, or the unboxing cast throws InvalidCastException;
                    // a null SelectedItem throws NullReferenceException. The tag 0x80000000 is the
                    // one GoToSpeakerConfigurationPage routes to CallHeadphone, so the front pair
                    // then gets the headphone artwork.
                    if ((uint)selectedConfig.Tag == 0x80000000)
                        imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnFLHeadphoneOffDown");
                    else
                        imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnFLSpkOffDown");

                }
                else if (SpeakerIndex == Definitions.HTMOS2_LSF_FR)
                {
                    PlayFR = true;

                    selectedConfig = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                    if ((uint)selectedConfig.Tag == 0x80000000)
                        imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnFRHeadphoneOffDown");
                    else
                        imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnFRSpkOffDown");
                }
                else if (SpeakerIndex == Definitions.HTMOS2_LSF_FC)
                {
                    PlayFCtr = true;

                    imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnCtrSpkOffDown");
                }
                else if (SpeakerIndex == Definitions.HTMOS2_LSF_SL)
                {
                    PlaySL = true;

                    imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnSLSpkOffDown");
                }
                else if (SpeakerIndex == Definitions.HTMOS2_LSF_SR)
                {
                    PlaySR = true;

                    imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnSRSpkOffDown");
                }
                else if (SpeakerIndex == Definitions.HTMOS2_LSF_RL)
                {
                    PlayRL = true;

                    imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnRLSpkOffDown");
                }
                else if (SpeakerIndex == Definitions.HTMOS2_LSF_RR)
                {
                    PlayRR = true;

                    imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnRRSpkOffDown");
                }
                else if (SpeakerIndex == Definitions.HTMOS2_LSF_LF)
                {
                    PlaySubWoofer = true;

                    imgWoofer.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnSubwooferOffDown");
                }
                else
                {
                    // Final branch: the test round is over, so the Test caption comes back and
                    // isTestEnable is cleared.
                    lblTest.Content = MeltazoUtil.GetResourceString("resStrTest");

                    isTestEnable = false;

                    // The THX toggle becomes clickable again and both its check state and the
                    // THXOnOff call follow the saved mymain.GlobalTHXOnOff. Reading the saved
                    // value rather than the check box matters because the test left the box forced
                    // off.
                    mymain.BtnMiniApTHXOnOff.IsHitTestVisible = true;
                    if (mymain.GlobalTHXOnOff)
                    {
                        mymain.BtnMiniApTHXOnOff.IsChecked = true;
                        mymain.MiniSelectionPage.THXOnOff(true);
                    }
                    else
                    {
                        mymain.BtnMiniApTHXOnOff.IsChecked = false;
                        mymain.MiniSelectionPage.THXOnOff(false);

                    }
                    // Bass redirection is re-enabled and its check state is taken from
                    // BassRedirectionOnOff, which holds the value from before the test.
                    ckBassRedirection.IsEnabled = true;
                    if (BassRedirectionOnOff)
                        ckBassRedirection.IsChecked = true;
                    else
                        ckBassRedirection.IsChecked = false;

                }
            }
            else
            {
                // Each Invoke below runs synchronously and calls this whole method again on that
                // dispatcher's thread. The method therefore runs ten times per call, once for each
                // control listed, and each run repeats the clear-and-set sequence.
                TestRoundUpdateImageDelegate delTestRoundUpdateImage = new TestRoundUpdateImageDelegate(TestRoundUpdateImage);
                imgSpeakerFrontLeft.Dispatcher.Invoke(delTestRoundUpdateImage, (object)SpeakerIndex);
                imgSpeakerFrontRight.Dispatcher.Invoke(delTestRoundUpdateImage, (object)SpeakerIndex);
                imgSpeakerFrontCenter.Dispatcher.Invoke(delTestRoundUpdateImage, (object)SpeakerIndex);
                imgSpeakerMiddleLeft.Dispatcher.Invoke(delTestRoundUpdateImage, (object)SpeakerIndex);
                imgSpeakerMiddleRight.Dispatcher.Invoke(delTestRoundUpdateImage, (object)SpeakerIndex);
                imgSpeakerBackLeft.Dispatcher.Invoke(delTestRoundUpdateImage, (object)SpeakerIndex);
                imgSpeakerBackRight.Dispatcher.Invoke(delTestRoundUpdateImage, (object)SpeakerIndex);
                imgWoofer.Dispatcher.Invoke(delTestRoundUpdateImage, (object)SpeakerIndex);
                btnTest.Dispatcher.Invoke(delTestRoundUpdateImage, (object)SpeakerIndex);
                mymain.BtnMiniApTHXOnOff.Dispatcher.Invoke(delTestRoundUpdateImage, (object)SpeakerIndex);
            }
        }

        /// <summary>
        /// Polling loop that runs while a round of speaker tests plays. It reads
        /// ctSpeakers.CurrentSpkIndex every 100 ms and calls TestRoundUpdateImage only when the
        /// index changes. It exits once the index reads 0, which the mode-switch methods and
        /// Page_Unloaded force by assigning 0.
        /// </summary>
        void TestRoundSpeakerthreadRun()
        {
            // Sentinel that differs from any index the speakers report, so the first pass of the
            // loop updates the images straight away.
            uint PreviousSpeakerIndex = 0x999999;

            while (ctSpeakers.CurrentSpkIndex != 0)
            {

                // Example: reads of 5, 5, 7 give two updates, one for 5 and one for 7, instead of
                // three.
                if (!(PreviousSpeakerIndex == ctSpeakers.CurrentSpkIndex))
                {
                    TestRoundUpdateImage(ctSpeakers.CurrentSpkIndex);
                    PreviousSpeakerIndex = ctSpeakers.CurrentSpkIndex;
                }
                // The 100 ms sleep bounds both the CPU cost and the delay between a speaker change
                // and the image change.
                Thread.Sleep(100);
            }
            // Passing 0 is meant to reach the final branch of TestRoundUpdateImage and restore the
            // controls, provided no Definitions speaker constant equals 0.
            TestRoundUpdateImage(0);

            // Ends the thread object held in TestRoundSpeakerThread once the round has finished.
            TestRoundSpeakerThread.Abort();

        }

        /// <summary>
        /// Play/Stop button in calibration mode. The same handler starts a test when none is
        /// running (isPlayPause and isPlayDemoFile both false) and stops it otherwise.
        /// </summary>
        private void imgPlayPauseForSpeakerCalibration_MouseUp(object sender, MouseButtonEventArgs e)
        {
            uint SpeakerIndex = 0;
            // The user's THX and bass-redirection choices are saved only when a test is starting.
            // A click that stops the test must not overwrite them with the forced-off values set
            // below.
            if (isPlayPause == false && isPlayDemoFile == false)
            {
                if (mymain.BtnMiniApTHXOnOff.IsChecked == true)
                    mymain.GlobalTHXOnOff = true;
                else
                    mymain.GlobalTHXOnOff = false;

                if (ckBassRedirection.IsChecked == true)
                    BassRedirectionOnOff = true;
                else
                    BassRedirectionOnOff = false;
            }

            // These overrides run on both start and stop. On stop, the else branch below then
            // restores the saved values.
            mymain.MiniSelectionPage.THXOnOff(false);
            mymain.BtnMiniApTHXOnOff.IsChecked = false;
            mymain.BtnMiniApTHXOnOff.IsHitTestVisible = false;

            ckBassRedirection.IsChecked = false;
            ckBassRedirection.IsEnabled = false;


            // Checked again because the saving step above does not change either flag, so both
            // checks see the same state.
            if (isPlayPause == false && isPlayDemoFile == false)
            {

                // All-speakers mode sends one fixed mask to StartSpeakerTestContinuous and marks
                // the run with isPlayDemoFile. It also disables the other radio button so the mode
                // cannot change while the tone plays.
                if (rdbAllSpeaker.IsChecked == true)
                {
                    ctSpeakers.StartSpeakerTestContinuous(0x8000000);
                    imgPlayPauseForSpeakerCalibration.Content = MeltazoUtil.GetResourceString("resStrStop");
                    rdbSelectedSpeaker.IsEnabled = false;
                    isPlayDemoFile = true;
                }

                // Selected-speaker mode plays the speaker whose Reveal flag is set, which is the
                // one currently highlighted for calibration.
                if (rdbSelectedSpeaker.IsChecked == true)
                {


                    // Each matching branch assigns SpeakerIndex outright instead of combining
                    // bits. If several Reveal flags were set, the last one checked (subwoofer)
                    // wins, and if none is set, 0 is passed.
                    if (RevealFL == true)
                    {
                        imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnFLSpkOffDown");
                        PlayFL = true;
                        SpeakerIndex = 0x80000;
                    }
                    if (RevealFR == true)
                    {
                        imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnFRSpkOffDown");
                        PlayFR = true;
                        SpeakerIndex = 0x100000;
                    }
                    if (RevealFCtr == true)
                    {
                        imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnCtrSpkOffDown");
                        PlayFCtr = true;
                        SpeakerIndex = 0x200000;
                    }
                    if (RevealSL == true)
                    {
                        imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnSLSpkOffDown");
                        PlaySL = true;
                        SpeakerIndex = 0x400000;
                    }
                    if (RevealSR == true)
                    {
                        imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnSRSpkOffDown");
                        PlaySR = true;
                        SpeakerIndex = 0x800000;
                    }
                    if (RevealRL == true)
                    {
                        imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnRLSpkOffDown");
                        PlayRL = true;
                        SpeakerIndex = 0x1000000;
                    }
                    if (RevealRR == true)
                    {
                        imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnRRSpkOffDown");
                        PlayRR = true;
                        SpeakerIndex = 0x2000000;
                    }
                    if (RevealSubWoofer == true)
                    {
                        imgWoofer.Source = MeltazoUtil.GetResourceImageBrush(@"ImageSpeakerSetupBtnSubwooferOffDown");
                        PlaySubWoofer = true;
                        SpeakerIndex = 0x4000000;
                    }
                    // Starts the selected tone and marks the run with isPlayPause. That flag,
                    // together with isPlayDemoFile, is how the next click knows to stop.
                    ctSpeakers.StartSpeakerTestContinuous(SpeakerIndex);
                    imgPlayPauseForSpeakerCalibration.Content = MeltazoUtil.GetResourceString("resStrStop");
                    rdbAllSpeaker.IsEnabled = false;
                    isPlayPause = true;
                }
                // Marks that a calibration test is active. GoToSpeakerConfigurationPage and
                // Page_Unloaded read this flag to decide whether to restore the THX state.
                isBtnTestSpeakerCalibration = true;
            }
            else
            {
                // Stop path: clears the speaker images, stops the tone, resets the caption and
                // both radio buttons, and clears every test flag.
                AllSpeakerStoppedTested();
                ctSpeakers.StopSpeakersTest();
                imgPlayPauseForSpeakerCalibration.Content = MeltazoUtil.GetResourceString("resStrTest");
                rdbAllSpeaker.IsEnabled = true;
                rdbSelectedSpeaker.IsEnabled = true;
                isPlayPause = false;
                isPlayDemoFile = false;
                isBtnTestSpeakerCalibration = false;

                // THX is restored from the value saved at start, not from the check box, which was
                // forced off above.
                mymain.BtnMiniApTHXOnOff.IsHitTestVisible = true;

                if (mymain.GlobalTHXOnOff)
                {
                    mymain.BtnMiniApTHXOnOff.IsChecked = true;
                    mymain.MiniSelectionPage.THXOnOff(true);
                }
                else
                {
                    mymain.BtnMiniApTHXOnOff.IsChecked = false;
                    mymain.MiniSelectionPage.THXOnOff(false);
                }


                // Bass redirection gets the same restore from BassRedirectionOnOff.
                ckBassRedirection.IsEnabled = true;

                if (BassRedirectionOnOff)
                    ckBassRedirection.IsChecked = true;
                else
                    ckBassRedirection.IsChecked = false;


            }
        }

        /// <summary>
        /// Switches the page into calibration mode. It stops any running test, loads stored
        /// distances and levels, swaps the visible control groups, and preselects the front-left
        /// speaker.
        /// </summary>
        private void GoToSpeakerCalibrationPage()
        {
            btnSpeakerConfigurationAndCalibration.Source = MeltazoUtil.GetResourceImageBrush(@"ButtonNormal");


            AllSpeakerStoppedTested();
            // A zero index also makes TestRoundSpeakerthreadRun leave its loop, so its polling
            // ends with this switch.
            ctSpeakers.CurrentSpkIndex = 0;
            ctSpeakers.StopSpeakersTest();


            isBtnTestSpeakerCalibration = false;
            isTestEnable = false;

            // Every Reveal flag is cleared so that front left, set below, is the only speaker the
            // selected-speaker test will play.
            RevealFL = false;
            RevealFR = false;
            RevealFCtr = false;
            RevealSL = false;
            RevealSR = false;
            RevealRL = false;
            RevealRR = false;
            RevealSubWoofer = false;

            // Fills the calibration grid with the stored distance and level for each speaker.
            GetAllSpeakerDistance();
            GetAllSpeakerLevel();

            isSpeakerCalibrationMode = true;

            // Hides the configuration controls; the calibration grid, the Play/Stop button and the
            // two radio buttons are then shown.
            txtSelectSpeaker.Visibility = Visibility.Hidden;
            cboxSelectSpeaker.Visibility = Visibility.Hidden;
            GridTest.Visibility = Visibility.Hidden;
            txtFreqSetting.Visibility = Visibility.Hidden;
            sliderFreq.Visibility = Visibility.Hidden;
            txtBassManagement.Visibility = Visibility.Hidden;
            ckBassRedirection.Visibility = Visibility.Hidden;
            ckSubwooferGain.Visibility = Visibility.Hidden;
            txtPick.Visibility = Visibility.Hidden;
            cboxPick.Visibility = Visibility.Hidden;
            imgHeadphones.Visibility = Visibility.Hidden;



            GridSpeakerCalibrationData.Visibility = Visibility.Visible;
            GridPlayPauseForSpeakerCalibration.Visibility = Visibility.Visible;
            rdbAllSpeaker.Visibility = Visibility.Visible;
            rdbSelectedSpeaker.Visibility = Visibility.Visible;



            lblShowCalibratorName.Content = MeltazoUtil.GetResourceString("resStrSpeakerCalibration").ToUpper();
            ckSpeakerConfigurationAndCalibration.Content = MeltazoUtil.GetResourceString("resStrAdvancedSettings");



            // Front left starts as the selected speaker, with its adjust buttons, highlight image
            // and data grid shown, and RevealFL set to match.
            RevealAddSubstractButtons(imgSpeakerFrontLeft, true);

            imgSpeakerHighlightFL.Visibility = Visibility.Visible;
            gridFL.Visibility = Visibility.Visible;
            RevealFL = true;

            // All-speakers mode is the default each time calibration mode opens.
            rdbAllSpeaker.IsChecked = true;


            cboxDistanceType.Visibility = Visibility.Visible;
            lblDistanceUnit.Visibility = Visibility.Visible;

            // Index 0 selects metres and 1 selects feet, the same mapping as
            // cboxDistanceType_TextChanged. Any other index leaves the label and distance values
            // as they were.
            if (cboxDistanceType.SelectedIndex == 0)
            {
                lblDistance.Content = MeltazoUtil.GetResourceString("resStrDistanceInMeter");
                hideAllDisplayedFeetValue();
            }
            else if (cboxDistanceType.SelectedIndex == 1)
            {
                lblDistance.Content = MeltazoUtil.GetResourceString("resStrDistanceInFeet");
                hideAllDisplayedMeterValue();
            }
            // Records that the calibration layout has been set up at least once.
            isSpeakerCalibrationPageLoaded = true;
        }

        /// <summary>
        /// Switches back to configuration mode. It stops any test, restores the THX and
        /// bass-redirection controls, resets distances to defaults, and rebuilds the layout for the
        /// speaker setup chosen in cboxSelectSpeaker.
        /// </summary>
        public void GoToSpeakerConfigurationPage()
        {
            btnSpeakerConfigurationAndCalibration.Source = MeltazoUtil.GetResourceImageBrush(@"ButtonNormal");

            AllSpeakerStoppedTested();
            ctSpeakers.CurrentSpkIndex = 0;
            ctSpeakers.StopSpeakersTest();

            // With THX saved as on, the toggle is re-checked only if a calibration test had forced
            // it off. With THX saved as off, it is always unchecked.
            mymain.BtnMiniApTHXOnOff.IsHitTestVisible = true;
            if (mymain.GlobalTHXOnOff)
            {
                if (isBtnTestSpeakerCalibration)
                {
                    mymain.BtnMiniApTHXOnOff.IsChecked = true;
                    mymain.MiniSelectionPage.THXOnOff(true);
                }
            }
            else
            {
                mymain.BtnMiniApTHXOnOff.IsChecked = false;
                mymain.MiniSelectionPage.THXOnOff(false);
            }

            // Bass redirection is restored unconditionally from BassRedirectionOnOff.
            ckBassRedirection.IsEnabled = true;
            if (BassRedirectionOnOff)
                ckBassRedirection.IsChecked = true;
            else
                ckBassRedirection.IsChecked = false;


            // Cleared after the THX check above, because that check reads
            // isBtnTestSpeakerCalibration.
            isBtnTestSpeakerCalibration = false;
            isTestEnable = false;

            RevealFL = false;
            RevealFR = false;
            RevealFCtr = false;
            RevealSL = false;
            RevealSR = false;
            RevealRL = false;
            RevealRR = false;
            RevealSubWoofer = false;

            // Resets distances to defaults in place of the stored values that calibration mode
            // displayed.
            SetDefaultSpeakerDistance();

            isSpeakerCalibrationMode = false;

            txtSelectSpeaker.Visibility = Visibility.Visible;
            cboxSelectSpeaker.Visibility = Visibility.Visible;
            GridTest.Visibility = Visibility.Visible;
            txtFreqSetting.Visibility = Visibility.Visible;
            sliderFreq.Visibility = Visibility.Visible;


            // The selected item's Tag decides the layout. Any tag not listed here falls through to
            // CallSurroundSpeaker, and the unboxing cast has the same uint requirement as in
            // TestRoundUpdateImage.
            ComboBoxItem selectedConfig = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;

            if ((uint)selectedConfig.Tag == 0x3003)
                CallStereoSpeaker();
            else if ((uint)selectedConfig.Tag == 0x80000000)
                CallHeadphone();
            else if ((uint)selectedConfig.Tag == 0x40000000)
                CallBuiltInSpeaker();
            else if ((uint)selectedConfig.Tag == 0x33033)
                CallQuadraphonicSpeaker();
            else
                CallSurroundSpeaker();

            GridSpeakerCalibrationData.Visibility = Visibility.Hidden;
            GridPlayPauseForSpeakerCalibration.Visibility = Visibility.Hidden;
            rdbAllSpeaker.Visibility = Visibility.Hidden;
            rdbSelectedSpeaker.Visibility = Visibility.Hidden;



            lblShowCalibratorName.Content = MeltazoUtil.GetResourceString("resStrAdvancedSettings").ToUpper();
            ckSpeakerConfigurationAndCalibration.Content = MeltazoUtil.GetResourceString("resStrSpeakerCalibration");

            // Clears the per-speaker highlights, grids and adjust buttons left from calibration,
            // so they do not show over the configuration layout.
            hideAllGridHighlightVisibility();
            hideAllIMGHighlightVisibility();
            hideAllAddSubstractButtons();





            // The test is stopped a second time and the Play/Stop caption and radio buttons are
            // reset. This leaves the button ready to start a fresh test the next time calibration
            // mode opens.
            AllSpeakerStoppedTested();
            ctSpeakers.StopSpeakersTest();
            imgPlayPauseForSpeakerCalibration.Content = MeltazoUtil.GetResourceString("resStrTest");
            rdbAllSpeaker.IsEnabled = true;
            rdbSelectedSpeaker.IsEnabled = true;

            cboxDistanceType.Visibility = Visibility.Hidden;
            lblDistanceUnit.Visibility = Visibility.Hidden;

            // Both run flags are cleared so the next Play/Stop click starts a test instead of
            // stopping one.
            isPlayPause = false;
            isPlayDemoFile = false;

        }



        /// <summary>
        /// Stops any test when the page leaves the visual tree and gives the shared THX toggle back
        /// to the main window.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {

            AllSpeakerStoppedTested();
            ctSpeakers.CurrentSpkIndex = 0;
            ctSpeakers.StopSpeakersTest();

            mymain.BtnMiniApTHXOnOff.IsHitTestVisible = true;

            // THX and bass-redirection states are rewritten only if a test had overridden them.
            // Otherwise the controls already hold the user's choices.
            if (isTestEnable || isBtnTestSpeakerCalibration)
            {
                if (mymain.GlobalTHXOnOff)
                {
                    mymain.MiniSelectionPage.THXOnOff(true);
                    mymain.BtnMiniApTHXOnOff.IsChecked = true;
                }
                else
                {
                    mymain.MiniSelectionPage.THXOnOff(false);
                    mymain.BtnMiniApTHXOnOff.IsChecked = false;
                }
            }


            // The check box is re-enabled in every case, because a test may have disabled it.
            ckBassRedirection.IsEnabled = true;
            if (isTestEnable || isBtnTestSpeakerCalibration)
            {
                if (BassRedirectionOnOff)
                    ckBassRedirection.IsChecked = true;
                else
                    ckBassRedirection.IsChecked = false;
            }
        }


        /// <summary>
        /// Hides every per-speaker data grid and resets each distance and level label background to
        /// the brush that bc.ConvertFrom returns for "Black". The subwoofer has no feet label, so
        /// only its distance and level labels are reset.
        /// </summary>
        private void hideAllGridHighlightVisibility()
        {
            gridFL.Visibility = Visibility.Hidden;
            gridFR.Visibility = Visibility.Hidden;
            gridFCtr.Visibility = Visibility.Hidden;
            gridSL.Visibility = Visibility.Hidden;
            gridSR.Visibility = Visibility.Hidden;
            gridRL.Visibility = Visibility.Hidden;
            gridRR.Visibility = Visibility.Hidden;
            gridWoofer.Visibility = Visibility.Hidden;

            lblFLDistance.Background = bc.ConvertFrom(@"Black") as Brush;
            lblFLDistanceInFeet.Background = bc.ConvertFrom(@"Black") as Brush;
            lblFLLevel.Background = bc.ConvertFrom(@"Black") as Brush;

            lblFRDistance.Background = bc.ConvertFrom(@"Black") as Brush;
            lblFRDistanceInFeet.Background = bc.ConvertFrom(@"Black") as Brush;
            lblFRLevel.Background = bc.ConvertFrom(@"Black") as Brush;

            lblFCtrDistance.Background = bc.ConvertFrom(@"Black") as Brush;
            lblFCtrDistanceInFeet.Background = bc.ConvertFrom(@"Black") as Brush;
            lblFCtrLevel.Background = bc.ConvertFrom(@"Black") as Brush;

            lblSLDistance.Background = bc.ConvertFrom(@"Black") as Brush;
            lblSLDistanceInFeet.Background = bc.ConvertFrom(@"Black") as Brush;
            lblSLLevel.Background = bc.ConvertFrom(@"Black") as Brush;

            lblSRDistance.Background = bc.ConvertFrom(@"Black") as Brush;
            lblSRDistanceInFeet.Background = bc.ConvertFrom(@"Black") as Brush;
            lblSRLevel.Background = bc.ConvertFrom(@"Black") as Brush;

            lblRLDistance.Background = bc.ConvertFrom(@"Black") as Brush;
            lblRLDistanceInFeet.Background = bc.ConvertFrom(@"Black") as Brush;
            lblRLLevel.Background = bc.ConvertFrom(@"Black") as Brush;

            lblRRDistance.Background = bc.ConvertFrom(@"Black") as Brush;
            lblRRDistanceInFeet.Background = bc.ConvertFrom(@"Black") as Brush;
            lblRRLevel.Background = bc.ConvertFrom(@"Black") as Brush;

            lblWooferDistance.Background = bc.ConvertFrom(@"Black") as Brush;
            lblWooferLevel.Background = bc.ConvertFrom(@"Black") as Brush;
        }

        /// <summary>
        /// Hides the highlight images of the seven main speakers; this method touches no subwoofer
        /// highlight.
        /// </summary>
        private void hideAllIMGHighlightVisibility()
        {
            imgSpeakerHighlightFL.Visibility = Visibility.Hidden;
            imgSpeakerHighlightFR.Visibility = Visibility.Hidden;
            imgSpeakerHighlightCenter.Visibility = Visibility.Hidden;
            imgSpeakerHighlightSL.Visibility = Visibility.Hidden;
            imgSpeakerHighlightSR.Visibility = Visibility.Hidden;
            imgSpeakerHighlightRL.Visibility = Visibility.Hidden;
            imgSpeakerHighlightRR.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Hides the adjust buttons of all eight speakers, the subwoofer included, by calling
        /// RevealAddSubstractButtons with false.
        /// </summary>
        private void hideAllAddSubstractButtons()
        {
            RevealAddSubstractButtons(imgSpeakerFrontLeft, false);
            RevealAddSubstractButtons(imgSpeakerFrontRight, false);
            RevealAddSubstractButtons(imgSpeakerFrontCenter, false);
            RevealAddSubstractButtons(imgSpeakerMiddleLeft, false);
            RevealAddSubstractButtons(imgSpeakerMiddleRight, false);
            RevealAddSubstractButtons(imgSpeakerBackLeft, false);
            RevealAddSubstractButtons(imgSpeakerBackRight, false);
            RevealAddSubstractButtons(imgWoofer, false);
        }

        /// <summary>
        /// Switches the distance caption and value labels when the unit selection changes, using
        /// the same index mapping as GoToSpeakerCalibrationPage.
        /// </summary>
        private void cboxDistanceType_TextChanged(object sender, TextChangedEventArgs e)
        {

            // An index outside 0 and 1 changes nothing.
            if (cboxDistanceType.SelectedIndex == 0)
            {
                lblDistance.Content = MeltazoUtil.GetResourceString("resStrDistanceInMeter");
                hideAllDisplayedFeetValue();
            }
            else if (cboxDistanceType.SelectedIndex == 1)
            {
                lblDistance.Content = MeltazoUtil.GetResourceString("resStrDistanceInFeet");
                hideAllDisplayedMeterValue();
            }
        }

        /// <summary>
        /// Hides both the metre and the feet distance labels of the seven main speakers, then shows
        /// the feet labels only for speakers in the selected configuration. The subwoofer distance
        /// label is never touched here.
        /// </summary>
        private void hideAllDisplayedMeterValue()
        {
            lblFLDistance.Visibility = Visibility.Hidden;
            lblFRDistance.Visibility = Visibility.Hidden;
            lblFCtrDistance.Visibility = Visibility.Hidden;
            lblSLDistance.Visibility = Visibility.Hidden;
            lblSRDistance.Visibility = Visibility.Hidden;
            lblRLDistance.Visibility = Visibility.Hidden;
            lblRRDistance.Visibility = Visibility.Hidden;

            lblFLDistanceInFeet.Visibility = Visibility.Hidden;
            lblFRDistanceInFeet.Visibility = Visibility.Hidden;
            lblFCtrDistanceInFeet.Visibility = Visibility.Hidden;
            lblSLDistanceInFeet.Visibility = Visibility.Hidden;
            lblSRDistanceInFeet.Visibility = Visibility.Hidden;
            lblRLDistanceInFeet.Visibility = Visibility.Hidden;
            lblRRDistanceInFeet.Visibility = Visibility.Hidden;


            // The checks below are separate ifs rather than else-ifs, so one tag can switch on
            // several speaker groups.
            ComboBoxItem selectedConfig = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;

            // 12291 is 0x3003 and 2147483648 is 0x80000000, the tags GoToSpeakerConfigurationPage
            // routes to CallStereoSpeaker and CallHeadphone. Both show only the front pair.
            if ((uint)selectedConfig.Tag == 12291 || (uint)selectedConfig.Tag == 2147483648)//Stereo mode and Headphone mode
            {
                lblFLDistanceInFeet.Visibility = Visibility.Visible;
                lblFRDistanceInFeet.Visibility = Visibility.Visible;
                lblFLDistance.Visibility = Visibility.Hidden;
                lblFRDistance.Visibility = Visibility.Hidden;
            }

            // 208947 is 0x33033, the tag routed to CallQuadraphonicSpeaker. Tracing that tag
            // through the checks below shows front left, front right, rear left and rear right,
            // with centre and sides left hidden.
            if ((uint)selectedConfig.Tag == 208947 || (uint)selectedConfig.Tag == 258111 || (uint)selectedConfig.Tag == 6354447 || (uint)selectedConfig.Tag == 6551103)
            {
                lblFLDistanceInFeet.Visibility = Visibility.Visible;
                lblFRDistanceInFeet.Visibility = Visibility.Visible;
                lblFLDistance.Visibility = Visibility.Hidden;
                lblFRDistance.Visibility = Visibility.Hidden;
            }

            // The centre label appears for three of the four multi-speaker tags.
            if ((uint)selectedConfig.Tag == 258111 || (uint)selectedConfig.Tag == 6354447 || (uint)selectedConfig.Tag == 6551103)
            {
                lblFCtrDistanceInFeet.Visibility = Visibility.Visible;
                lblFCtrDistance.Visibility = Visibility.Hidden;
            }

            // Example: tag 6354447 passes this check and the two above but fails the next one, so
            // front, centre and side labels show and the rear labels stay hidden.
            if ((uint)selectedConfig.Tag == 6354447 || (uint)selectedConfig.Tag == 6551103)
            {
                lblSLDistanceInFeet.Visibility = Visibility.Visible;
                lblSRDistanceInFeet.Visibility = Visibility.Visible;
                lblSLDistance.Visibility = Visibility.Hidden;
                lblSRDistance.Visibility = Visibility.Hidden;
            }

            // Tag 6551103 passes every multi-speaker check, so all seven feet labels show. A tag
            // that matches none of the checks, such as 0x40000000, leaves all of them hidden.
            if ((uint)selectedConfig.Tag == 208947 || (uint)selectedConfig.Tag == 258111 || (uint)selectedConfig.Tag == 6551103)
            {
                lblRLDistanceInFeet.Visibility = Visibility.Visible;
                lblRRDistanceInFeet.Visibility = Visibility.Visible;
                lblRLDistance.Visibility = Visibility.Hidden;
                lblRRDistance.Visibility = Visibility.Hidden;

            }

        }
    }
}
