/*
 * Handles pointer input on the eight speaker images of the calibration page. A press either
 * selects the speaker for adjustment in calibration mode, or it plays a single test on that
 * speaker. In calibration mode with isPlayPause set, the press also starts a continuous test tone
 * on the chosen speaker. In both paths the Play flags record which speaker is sounding, and
 * AllSpeakerStoppedTested clears them and resets every image to its idle picture. A single test
 * saves the THX and bass redirection states, forces both off and locks their controls. It then
 * starts StopMusicThread, which waits for ctSpeakers to finish and calls updateImage to restore
 * those states on the UI thread. Hover and capture handlers swap in highlight pictures and detail
 * grids.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;


namespace Meltazo
{
    /// <summary>
    /// Interaction logic for SpeakerCalibrationPage.xaml
    /// </summary>
    public partial class SpeakerCalibrationPage : Page
    {
        #region Speaker calibration related

        #region  Speaker Highlight  & Play/Pause button
        /// <summary>
        /// Press handler shared by all eight speaker images; sender must be an Image, since it is
        /// cast without a check. Nothing happens while isTestEnable is set. In calibration mode the
        /// press selects the speaker for adjustment; otherwise it starts a one-shot test, but only
        /// when no speaker is already playing.
        /// </summary>
        private void SpeakerImage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!isTestEnable)
            {

                if (isSpeakerCalibrationMode)
                {
                    // GetPosition(null) gives the point relative to the root element, and the
                    // image's Canvas offsets are kept with it in page fields. The mouse is then
                    // captured so later mouse events keep coming to this image even if the pointer
                    // leaves it.
                    mouseClick = e.GetPosition(null);
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    canvasTop = Canvas.GetTop((Image)sender);

                    ((Image)sender).CaptureMouse();

                    // Each branch below follows the same pattern for one speaker; an image that
                    // matches none of the eight keeps the capture but gets no other change.
                    if ((Image)sender == imgSpeakerFrontLeft)
                    {
                        // With isPlayPause set, AllSpeakerStoppedTested runs first because it
                        // clears every Play flag and resets every image; running it after setting
                        // PlayFL would wipe the new flag and the pressed picture.
                        if (isPlayPause)
                        {
                            AllSpeakerStoppedTested();

                            PlayFL = true;
                            // Stop is requested before the new continuous test starts. Each branch
                            // passes its own constant to StartSpeakerTestContinuous; front left
                            // uses 0x00080000 and each following speaker doubles it, up to
                            // 0x4000000 for the subwoofer.
                            ctSpeakers.StopSpeakersTest();
                            imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
                            ctSpeakers.StartSpeakerTestContinuous(0x00080000);
                        }

                        // Exactly one Reveal flag ends true, the one for the pressed speaker, so a
                        // selection made earlier is dropped; this runs whether or not a test was
                        // started, and RevealAddSubstractButtons is called only after it.
                        RevealFL = true; RevealFR = false; RevealFCtr = false; RevealSL = false; RevealSR = false; RevealRL = false; RevealRR = false; RevealSubWoofer = false;

                        RevealAddSubstractButtons(sender, true);
                    }

                    else if ((Image)sender == imgSpeakerFrontRight)
                    {
                        if (isPlayPause)
                        {
                            AllSpeakerStoppedTested();
                            PlayFR = true;
                            ctSpeakers.StopSpeakersTest();
                            imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
                            ctSpeakers.StartSpeakerTestContinuous(0x100000);
                        }

                        RevealFL = false; RevealFR = true; RevealFCtr = false; RevealSL = false; RevealSR = false; RevealRL = false; RevealRR = false; RevealSubWoofer = false;

                        RevealAddSubstractButtons(sender, true);
                    }
                    else if ((Image)sender == imgSpeakerFrontCenter)
                    {
                        if (isPlayPause)
                        {
                            AllSpeakerStoppedTested();
                            PlayFCtr = true;
                            ctSpeakers.StopSpeakersTest();
                            imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
                            ctSpeakers.StartSpeakerTestContinuous(0x200000);
                        }

                        RevealFL = false; RevealFR = false; RevealFCtr = true; RevealSL = false; RevealSR = false; RevealRL = false; RevealRR = false; RevealSubWoofer = false;

                        RevealAddSubstractButtons(sender, true);
                    }

                    else if ((Image)sender == imgSpeakerMiddleLeft)
                    {
                        if (isPlayPause)
                        {
                            AllSpeakerStoppedTested();
                            PlaySL = true;
                            ctSpeakers.StopSpeakersTest();
                            imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
                            ctSpeakers.StartSpeakerTestContinuous(0x400000);
                        }

                        RevealFL = false; RevealFR = false; RevealFCtr = false; RevealSL = true; RevealSR = false; RevealRL = false; RevealRR = false; RevealSubWoofer = false;

                        RevealAddSubstractButtons(sender, true);
                    }
                    else if ((Image)sender == imgSpeakerMiddleRight)
                    {
                        if (isPlayPause)
                        {
                            AllSpeakerStoppedTested();
                            PlaySR = true;
                            ctSpeakers.StopSpeakersTest();
                            imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
                            ctSpeakers.StartSpeakerTestContinuous(0x800000);
                        }

                        RevealFL = false; RevealFR = false; RevealFCtr = false; RevealSL = false; RevealSR = true; RevealRL = false; RevealRR = false; RevealSubWoofer = false;

                        RevealAddSubstractButtons(sender, true);
                    }

                    else if ((Image)sender == imgSpeakerBackLeft)
                    {
                        if (isPlayPause)
                        {
                            AllSpeakerStoppedTested();
                            PlayRL = true;
                            ctSpeakers.StopSpeakersTest();
                            imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
                            ctSpeakers.StartSpeakerTestContinuous(0x1000000);
                        }

                        RevealFL = false; RevealFR = false; RevealFCtr = false; RevealSL = false; RevealSR = false; RevealRL = true; RevealRR = false; RevealSubWoofer = false;

                        RevealAddSubstractButtons(sender, true);
                    }
                    else if ((Image)sender == imgSpeakerBackRight)
                    {
                        if (isPlayPause)
                        {
                            AllSpeakerStoppedTested();
                            PlayRR = true;
                            ctSpeakers.StopSpeakersTest();
                            imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
                            ctSpeakers.StartSpeakerTestContinuous(0x2000000);
                        }

                        RevealFL = false; RevealFR = false; RevealFCtr = false; RevealSL = false; RevealSR = false; RevealRL = false; RevealRR = true; RevealSubWoofer = false;

                        RevealAddSubstractButtons(sender, true);
                    }
                    else if ((Image)sender == imgWoofer)
                    {
                        if (isPlayPause)
                        {
                            AllSpeakerStoppedTested();
                            PlaySubWoofer = true;
                            ctSpeakers.StopSpeakersTest();
                            // The subwoofer uses its own picture set, named Subwoofer rather than
                            // Spk.
                            imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDown");
                            ctSpeakers.StartSpeakerTestContinuous(0x4000000);
                        }

                        RevealFL = false; RevealFR = false; RevealFCtr = false; RevealSL = false; RevealSR = false; RevealRL = false; RevealRR = false; RevealSubWoofer = true;

                        RevealAddSubstractButtons(sender, true);
                    }
                }
                else
                {
                    // Outside calibration mode a press only starts a test when no Play flag is
                    // set, so a second press while a tone is still playing is ignored until
                    // updateImage clears the flags.
                    if (!(PlayFL || PlayFR || PlayFCtr || PlaySL || PlaySR || PlayRL || PlayRR || PlaySubWoofer))
                    {
                        // The current THX toggle and bass redirection check states are saved
                        // before they are forced off below, and updateImage puts them back from
                        // these two values. A null IsChecked counts as off, since only true passes
                        // the == true test.
                        if (mymain.BtnMiniApTHXOnOff.IsChecked == true) mymain.GlobalTHXOnOff = true;
                        else mymain.GlobalTHXOnOff = false;

                        if (ckBassRedirection.IsChecked == true) BassRedirectionOnOff = true;
                        else BassRedirectionOnOff = false;


                        // Separate ifs are used, but sender is one image so at most one block
                        // runs; if none matches, the THX and bass lock and the watcher thread
                        // below still happen.
                        ComboBoxItem Speaker;
                        if ((Image)sender == imgSpeakerFrontLeft)
                        {
                            PlayFL = true;
                            Speaker = (ComboBoxItem)(cboxSelectSpeaker.SelectedItem);
                            // For the two front speakers, a selected combo item whose Tag is
                            // 0x80000000 switches to the headphone pictures. Tag must hold a boxed
                            // UInt32, because unboxing any other type throws InvalidCastException.
                            // With no selection the speaker picture is used.
                            if (Speaker != null && (UInt32)Speaker.Tag == 0x80000000) imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffDown");
                            else imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
                            // TestOneSpeaker gets one Definitions constant per speaker; the
                            // subwoofer block below uses HTMOS2_LSF_LF.
                            ctSpeakers.TestOneSpeaker(Definitions.HTMOS2_LSF_FL);
                        }

                        if ((Image)sender == imgSpeakerFrontRight)
                        {
                            PlayFR = true;
                            Speaker = (ComboBoxItem)(cboxSelectSpeaker.SelectedItem);
                            if (Speaker != null && (UInt32)Speaker.Tag == 0x80000000)  imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffDown");
                            else imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
                            ctSpeakers.TestOneSpeaker(Definitions.HTMOS2_LSF_FR);
                        }

                        // Centre, side, rear and subwoofer have no headphone pictures, so the
                        // combo box is not read for them.
                        if ((Image)sender == imgSpeakerFrontCenter)
                        {
                            PlayFCtr = true;
                            imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
                            ctSpeakers.TestOneSpeaker(Definitions.HTMOS2_LSF_FC);
                        }

                        if ((Image)sender == imgSpeakerMiddleLeft)
                        {
                            PlaySL = true;
                            imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
                            ctSpeakers.TestOneSpeaker(Definitions.HTMOS2_LSF_SL);
                        }
                        if ((Image)sender == imgSpeakerMiddleRight)
                        {
                            PlaySR = true;
                            imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
                            ctSpeakers.TestOneSpeaker(Definitions.HTMOS2_LSF_SR);
                        }

                        if ((Image)sender == imgSpeakerBackLeft)
                        {
                            PlayRL = true;
                            imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
                            ctSpeakers.TestOneSpeaker(Definitions.HTMOS2_LSF_RL);
                        }
                        if ((Image)sender == imgSpeakerBackRight)
                        {
                            PlayRR = true;
                            imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
                            ctSpeakers.TestOneSpeaker(Definitions.HTMOS2_LSF_RR);
                        }

                        if ((Image)sender == imgWoofer)
                        {
                            PlaySubWoofer = true;
                            imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDown");
                            ctSpeakers.TestOneSpeaker(Definitions.HTMOS2_LSF_LF);
                        }

                        // While the test runs, THX is switched off through MiniSelectionPage and
                        // its toggle is unchecked and stops taking clicks. Bass redirection is
                        // unchecked and disabled, so neither setting can be changed until
                        // updateImage restores them.
                        mymain.MiniSelectionPage.THXOnOff(false);
                        mymain.BtnMiniApTHXOnOff.IsChecked = false;                        
                        mymain.BtnMiniApTHXOnOff.IsHitTestVisible = false;

                        ckBassRedirection.IsChecked = false;
                        ckBassRedirection.IsEnabled = false;

                        // CurrentSpkIndex holds 0x9999 for the length of the test;
                        // StopMusicThreadRun sets it back to 0 when the test ends.
                        ctSpeakers.CurrentSpkIndex = 0x9999;

                        // A new thread is created for every test and stored in StopMusicThread,
                        // replacing any earlier reference. The handler returns at once, so the UI
                        // thread is not blocked while the tone plays.
                        StopMusicThread = new Thread(new ThreadStart(StopMusicThreadRun));
                        StopMusicThread.Start();
                    }
                }
            }    
        }
        /// <summary>
        /// Runs on the worker thread, not the UI thread. It polls SpeakerTesting with no pause
        /// between calls until it returns false. Then it resets CurrentSpkIndex and calls
        /// updateImage, which marshals the restore onto the controls' dispatchers because this
        /// thread owns none of them.
        /// </summary>
        private void StopMusicThreadRun()
        {
            while (true)
            {
                if (!(ctSpeakers.SpeakerTesting()))
                {
                    break;
                }
            }

            // The index is reset before updateImage so it is already 0 by the time the controls
            // are restored.
            ctSpeakers.CurrentSpkIndex = 0;
            updateImage();
            Thread.CurrentThread.Abort();   // this worker (StopMusicThread may already hold a newer test's thread)
        }

        /// <summary>
        /// Puts the page back to its idle state after a one-shot test, and can be called from any
        /// thread. The body runs only when the calling thread owns the dispatcher of every one of
        /// the ten controls; otherwise the method re-invokes itself through them.
        /// </summary>
        public void updateImage()
        {
            // The ten checks cover the eight images plus the THX toggle and the bass redirection
            // checkbox, all of which the restore touches.
            if (imgSpeakerFrontLeft.Dispatcher.Thread == Thread.CurrentThread && imgSpeakerFrontRight.Dispatcher.Thread == Thread.CurrentThread && imgSpeakerFrontCenter.Dispatcher.Thread == Thread.CurrentThread && 
                imgSpeakerMiddleLeft.Dispatcher.Thread == Thread.CurrentThread && imgSpeakerMiddleRight.Dispatcher.Thread == Thread.CurrentThread &&
                imgSpeakerBackLeft.Dispatcher.Thread == Thread.CurrentThread && imgSpeakerBackRight.Dispatcher.Thread == Thread.CurrentThread && imgWoofer.Dispatcher.Thread == Thread.CurrentThread && 
                mymain.BtnMiniApTHXOnOff.Dispatcher.Thread == Thread.CurrentThread && ckBassRedirection.Dispatcher.Thread == Thread.CurrentThread)
            {
                // Clearing the Play flags here is what lets the next press start a new test.
                AllSpeakerStoppedTested();
                // The THX toggle takes clicks again, and THX and its toggle are set from
                // GlobalTHXOnOff as saved at press time. For example, if THX was on when the test
                // began, it was forced off during the test and is switched on again here.
                mymain.BtnMiniApTHXOnOff.IsHitTestVisible = true;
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

                // Bass redirection is re-enabled and its check restored from BassRedirectionOnOff,
                // the value saved when the test was started.
                ckBassRedirection.IsEnabled = true;
                if (BassRedirectionOnOff) ckBassRedirection.IsChecked = true;
                else ckBassRedirection.IsChecked = false;
            }
            else
            {
                // Dispatcher.Invoke is synchronous, so each call waits until updateImage has run
                // on that dispatcher. When all ten controls share one UI dispatcher, the body runs
                // on it ten times in a row, and each pass sets the same saved values.
                changeImageDelegate CID = new changeImageDelegate(updateImage);
                imgSpeakerFrontLeft.Dispatcher.Invoke(CID);
                imgSpeakerFrontRight.Dispatcher.Invoke(CID);
                imgSpeakerFrontCenter.Dispatcher.Invoke(CID);
                imgSpeakerMiddleLeft.Dispatcher.Invoke(CID);
                imgSpeakerMiddleRight.Dispatcher.Invoke(CID);
                imgSpeakerBackLeft.Dispatcher.Invoke(CID);
                imgSpeakerBackRight.Dispatcher.Invoke(CID);
                imgWoofer.Dispatcher.Invoke(CID);
                mymain.BtnMiniApTHXOnOff.Dispatcher.Invoke(CID);
                ckBassRedirection.Dispatcher.Invoke(CID);
            }
        }

        /// <summary>
        /// Clears all eight Play flags and gives every speaker image its idle OffNormal picture. It
        /// must run on the UI thread, as it reads the combo box and sets image sources; updateImage
        /// and the press handler both call it from there.
        /// </summary>
        public void AllSpeakerStoppedTested()
        {
            PlayFL = false; PlayFR = false; PlayFCtr = false; PlaySL = false; PlaySR = false;
            PlayRL = false; PlayRR = false; PlaySubWoofer = false;

            ComboBoxItem Speaker = (ComboBoxItem)(cboxSelectSpeaker.SelectedItem);

            // Front left and right pick headphone or speaker pictures from the selected item's
            // Tag, as in the press handler; with no selection they fall back to speaker pictures.
            if (Speaker != null)
            {
                if ((UInt32)Speaker.Tag == 0x80000000)
                {
                    imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffNormal");
                    imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffNormal");
                }
                else
                {
                    imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
                    imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
                }
            }
            else
            {
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
            }

            // The other six images have one idle picture each, whatever is selected.
            imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
            imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
            imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
            imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
            imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
            imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffNormal");
        }

        #endregion  seker Highlight  & Play/Pause button       

        #region  Mouse Up Event

        /// <summary>
        /// In calibration mode, releasing the button ends the capture taken in the press handler,
        /// so mouse input goes back to whatever is under the pointer. Outside calibration mode no
        /// capture was taken, so nothing is done.
        /// </summary>
        private void SpeakerImage_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isSpeakerCalibrationMode)
                ((Image)sender).ReleaseMouseCapture();
        }

        /// <summary>
        /// Also releases the capture in calibration mode when the image loses it, mirroring the
        /// mouse-up handler.
        /// </summary>
        private void SpeakerImage_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isSpeakerCalibrationMode)
                ((Image)sender).ReleaseMouseCapture();
        }

        #endregion end of set speaker image on mouse up event

        #region  Mouse Enter
        /// <summary>
        /// Hover handler for the speaker images, ignored while isTestEnable is set. In calibration
        /// mode it shows the speaker's detail grid and highlight. Then, in either mode, if no
        /// speaker is playing, it swaps in the hover OffOver picture. It only shows and recolours
        /// elements; nothing here hides them again.
        /// </summary>
        private void ImageMouseEnter(object sender, MouseEventArgs e)
        {
            if (!isTestEnable)
            {

                if (isSpeakerCalibrationMode)
                {
                    if ((Image)sender == imgSpeakerFrontLeft)
                    {
                        imgSpeakerHighlightFL.Visibility = Visibility.Visible;
                        gridFL.Visibility = Visibility.Visible;

                        // The same ARGB colour string is parsed three times and applied to the
                        // distance, distance-in-feet and level labels of the hovered speaker.
                        lblFLDistance.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                        lblFLDistanceInFeet.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                        lblFLLevel.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                    }

                    if ((Image)sender == imgSpeakerFrontRight)
                    {
                        imgSpeakerHighlightFR.Visibility = Visibility.Visible;
                        gridFR.Visibility = Visibility.Visible;

                        lblFRDistance.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                        lblFRDistanceInFeet.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                        lblFRLevel.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                    }

                    if ((Image)sender == imgSpeakerFrontCenter)
                    {
                        imgSpeakerHighlightCenter.Visibility = Visibility.Visible;
                        gridFCtr.Visibility = Visibility.Visible;

                        lblFCtrDistance.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                        lblFCtrDistanceInFeet.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                        lblFCtrLevel.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                    }

                    if ((Image)sender == imgSpeakerMiddleLeft)
                    {
                        imgSpeakerHighlightSL.Visibility = Visibility.Visible;
                        gridSL.Visibility = Visibility.Visible;

                        lblSLDistance.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                        lblSLDistanceInFeet.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                        lblSLLevel.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                    }

                    if ((Image)sender == imgSpeakerMiddleRight)
                    {
                        imgSpeakerHighlightSR.Visibility = Visibility.Visible;
                        gridSR.Visibility = Visibility.Visible;

                        lblSRDistance.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                        lblSRDistanceInFeet.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                        lblSRLevel.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                    }
                    if ((Image)sender == imgSpeakerBackLeft)
                    {
                        imgSpeakerHighlightRL.Visibility = Visibility.Visible;
                        gridRL.Visibility = Visibility.Visible;

                        lblRLDistance.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                        lblRLDistanceInFeet.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                        lblRLLevel.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                    }
                    if ((Image)sender == imgSpeakerBackRight)
                    {
                        imgSpeakerHighlightRR.Visibility = Visibility.Visible;
                        gridRR.Visibility = Visibility.Visible;

                        lblRRDistance.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                        lblRRDistanceInFeet.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                        lblRRLevel.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                    }
                    // The subwoofer has no highlight image and no distance-in-feet label, so only
                    // its grid and two labels change.
                    if ((Image)sender == imgWoofer)
                    {
                        gridWoofer.Visibility = Visibility.Visible;
                        lblWooferDistance.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                        lblWooferLevel.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FF1e0005");
                    }

                }

                // Hover pictures are skipped while any speaker plays, so the pressed picture of a
                // playing speaker is not overwritten by hovering it or any other speaker.
                if (!(PlayFL || PlayFR || PlayFCtr || PlaySL || PlaySR || PlayRL || PlayRR || PlaySubWoofer))
                {
                    ComboBoxItem Speaker;
                    if ((Image)sender == imgSpeakerFrontLeft)
                    {
                        if (!PlayFL)
                        {
                            Speaker = (ComboBoxItem)(cboxSelectSpeaker.SelectedItem);
                            // The front speakers choose between headphone and speaker hover
                            // pictures using the same Tag test as elsewhere; the other six always
                            // use their single hover picture.
                            if (Speaker != null && (UInt32)Speaker.Tag == 0x80000000) imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffOver");
                            else imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
                        }
                    }

                    if ((Image)sender == imgSpeakerFrontRight)
                    {
                        if (!PlayFR)
                        {
                            Speaker = (ComboBoxItem)(cboxSelectSpeaker.SelectedItem);
                            if (Speaker != null && (UInt32)Speaker.Tag == 0x80000000) imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffOver");
                            else imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
                        }
                    }

                    if ((Image)sender == imgSpeakerFrontCenter)
                    {
                        if (!PlayFCtr) imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
                    }

                    if ((Image)sender == imgSpeakerMiddleLeft)
                    {
                        if (!PlaySL) imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
                    }
                    if ((Image)sender == imgSpeakerMiddleRight)
                    {
                        if (!PlaySR) imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
                    }

                    if ((Image)sender == imgSpeakerBackLeft)
                    {
                        if (!PlayRL) imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
                    }

                    if ((Image)sender == imgSpeakerBackRight)
                    {
                        if (!PlayRR) imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
                    }
                    if ((Image)sender == imgWoofer)
                    {
                        if (!PlaySubWoofer) imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffOver");
                    }
                }
            }
        }
        #endregion end of mouse enter
        #endregion my speaker calibration
    }
}
