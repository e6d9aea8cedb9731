/*
 * Handles the hover look and the press-and-hold stepping of the plus and minus image buttons on
 * the speaker calibration page. Hovering swaps a button's picture and, for distance buttons, its
 * speaker's picture. ChangeButtonColorToOver does the same swap and also applies one step: a
 * distance button passes a fixed top/left offset for its speaker to AllocateSpeakerToNewLocation,
 * and a level button raises or lowers its label's number by one within m_dMinLevel and
 * m_dMaxLevel. A worker loop counts a hold in 10 ms ticks using the HoldMilliseconds and isMouseUp
 * fields, which it shares with the rest of the page. After about a second the loop repeats that
 * step until the mouse is released. The worker reaches the UI only through the
 * changeButtonHighlightTo* methods, which marshal onto the image's Dispatcher with a blocking
 * Invoke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Data.OleDb;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Meltazo
{
    public partial class SpeakerCalibrationPage : Page
    {
        /// <summary>
        /// Mouse-enter handler shared by all the plus and minus images; it only swaps pictures and
        /// changes no values. The checks are separate ifs rather than an else-if chain, so every
        /// comparison runs, but since sender is a single control at most one branch matches. The
        /// explicit (Image) cast throws InvalidCastException if the handler is attached to an
        /// element that is not an Image.
        /// </summary>
        private void ControlMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Distance buttons also switch their speaker's picture to the matching "SpkOffOver"
            // image, so the speaker being adjusted is marked while the pointer is over either of
            // its two buttons.
            if ((Image)sender == btnAddFLDistance)
            {
                btnAddFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
            }
            if ((Image)sender == btnSubstractFLDistance)
            {
                btnSubstractFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
            }
            if ((Image)sender == btnAddFRDistance)
            {
                btnAddFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
            }
            if ((Image)sender == btnSubstractFRDistance)
            {
                btnSubstractFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
            }
            
            if ((Image)sender == btnAddFCtrDistance)
            {
                btnAddFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
            }
            if ((Image)sender == btnSubstractFCtrDistance)
            {
                btnSubstractFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
            }

            // Side speakers are drawn by the "Middle" images, and the rear speakers below by the
            // "Back" images.
            if ((Image)sender == btnAddSLDistance)
            {
                btnAddSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
            }
            if ((Image)sender == btnSubstractSLDistance)
            {
                btnSubstractSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
            }
            if ((Image)sender == btnAddSRDistance)
            {
                btnAddSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
            }
            if ((Image)sender == btnSubstractSRDistance)
            {
                btnSubstractSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
            }

            if ((Image)sender == btnAddRLDistance)
            {
                btnAddRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
            }
            if ((Image)sender == btnSubstractRLDistance)
            {
                btnSubstractRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
            }
            if ((Image)sender == btnAddRRDistance)
            {
                btnAddRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
            }
            if ((Image)sender == btnSubstractRRDistance)
            {
                btnSubstractRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
            }

            // Level buttons only swap their own picture here; their values change in
            // ChangeButtonColorToOver, not on hover.
            if ((Image)sender == btnAddFLLevel) btnAddFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if ((Image)sender == btnSubstractFLLevel) btnSubstractFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            if ((Image)sender == btnAddFRLevel) btnAddFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if ((Image)sender == btnSubstractFRLevel) btnSubstractFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            if ((Image)sender == btnAddFCtrLevel) btnAddFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if ((Image)sender == btnSubstractFCtrLevel) btnSubstractFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            if ((Image)sender == btnAddSLLevel) btnAddSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if ((Image)sender == btnSubstractSLLevel) btnSubstractSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            if ((Image)sender == btnAddSRLevel) btnAddSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if ((Image)sender == btnSubstractSRLevel) btnSubstractSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            if ((Image)sender == btnAddRLLevel) btnAddRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if ((Image)sender == btnSubstractRLLevel) btnSubstractRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            if ((Image)sender == btnAddRRLevel) btnAddRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if ((Image)sender == btnSubstractRRLevel) btnSubstractRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            if ((Image)sender == btnAddWooferLevel) btnAddWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if ((Image)sender == btnSubstractWooferLevel) btnSubstractWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
        }
        /// <summary>
        /// Worker-thread body for a press-and-hold. It works for any button that
        /// ChangeButtonColorToOver handles, not only distance buttons. It polls every 10 ms and
        /// adds 10 to HoldMilliseconds, so starting from 0 the first repeat fires after 100 ticks,
        /// about one second. Once repeating has started, the only exit is isMouseUp becoming true,
        /// and that must be set from another thread.
        /// </summary>
        void ThreadMouseDownIncreaseDistanceRun(object sender)
        {
            // This condition ends the loop only if HoldMilliseconds already exceeds 1000 on entry;
            // once repeating, the reset to 999 keeps it true.
            while (!(HoldMilliseconds > 1000))
            {
                // Checked before the tick, so a release within the first second leaves with no
                // repeat step and without setting isBtnContinuouslyPressed.
                if (isMouseUp) break;
                // Counts assumed time, not measured time: Sleep(10) can last longer, so the
                // one-second threshold is approximate.
                HoldMilliseconds += 10;
                System.Threading.Thread.Sleep(10);
                // Trace: 990 + 10 = 1000 triggers the first repeat. The reset to 999 then makes
                // the next tick reach 1009, so every later pass repeats too. That gives one step
                // about every 110 ms (a 10 ms tick plus a 100 ms pause), plus dispatcher time.
                if (!(HoldMilliseconds < 1000))
                {
                    // Pinning the counter just under 1000 is what turns the one-second threshold
                    // into auto-repeat. Without it the counter would climb past 1000 and the while
                    // condition would end the loop within one more pass.
                    HoldMilliseconds = 999;
                    // Set on every repeat; this method never clears it.
                    isBtnContinuouslyPressed = true;
                    // The "Over" call is what applies a step, because ChangeButtonColorToOver
                    // moves the speaker or changes the level. Each repeat therefore both flashes
                    // the button and performs one increment.
                    changeButtonHighlightToOver(sender);
                    // The marshalling methods use a blocking Invoke, so this pause starts after
                    // the step has been applied on the UI thread. The button then shows its hover
                    // picture for 100 ms.
                    System.Threading.Thread.Sleep(100);
                    // Restores the button through ChangeButtonColorToNormal before the next tick,
                    // so during a hold the button blinks once per step.
                    changeButtonHighlightToNormal(sender);
                }
            }
            // After leaving the loop, the method aborts whatever thread is stored in
            // ThreadMouseDownIncreaseDistance.
            ThreadMouseDownIncreaseDistance.Abort();
        }
        public delegate void changeButtonHighlightToOverDelegate(object thisSender);
        /// <summary>
        /// Thread-marshalling wrapper. From a worker thread it calls itself again through the
        /// image's Dispatcher with Invoke, which waits until the UI thread has finished. On the UI
        /// thread the check passes and it calls ChangeButtonColorToOver directly. WPF elements may
        /// only be touched on the thread that owns them, so the hold loop never calls the colour
        /// methods itself.
        /// </summary>
        public void changeButtonHighlightToOver(object thisSender)
        {
            // Compares the dispatcher's own thread with the caller's thread, which tells whether
            // the caller owns the image.
            if (((Image)thisSender).Dispatcher.Thread != Thread.CurrentThread)
            {
                ((Image)thisSender).Dispatcher.Invoke(new changeButtonHighlightToOverDelegate(changeButtonHighlightToOver), new object[] { thisSender });
            }
            else
            {
                // Reached only on the owning thread, either directly from a UI event or through
                // the Invoke above.
                ChangeButtonColorToOver(thisSender);
            }
        }
        public delegate void changeButtonHighlightToNormalDelegate(object thisSender);
        /// <summary>
        /// Same marshalling pattern as changeButtonHighlightToOver, ending in
        /// ChangeButtonColorToNormal on the UI thread.
        /// </summary>
        public void changeButtonHighlightToNormal(object thisSender)
        {
            if (((Image)thisSender).Dispatcher.Thread != Thread.CurrentThread)
            {
                ((Image)thisSender).Dispatcher.Invoke(new changeButtonHighlightToNormalDelegate(changeButtonHighlightToNormal), new object[] { thisSender });
            }
            else
            {
                ChangeButtonColorToNormal(thisSender);
            }
        }
        public delegate void changeButtonHighlightToDownDelegate(object thisSender);
        /// <summary>
        /// Same pattern again for the pressed look, ending in ChangeButtonColorToDown; the hold
        /// loop in this file does not call it.
        /// </summary>
        public void changeButtonHighlightToDown(object thisSender)
        {
            if (((Image)thisSender).Dispatcher.Thread != Thread.CurrentThread)
            {
                ((Image)thisSender).Dispatcher.Invoke(new changeButtonHighlightToDownDelegate(changeButtonHighlightToDown), new object[] { thisSender });
            }
            else
            {
                ChangeButtonColorToDown(thisSender);
            }
        }
        /// <summary>
        /// Runs on the UI thread and does two jobs: it sets the hover picture and applies exactly
        /// one adjustment step for the given button. It has two independent else-if chains. The
        /// first sets pictures and, for distance buttons, moves a speaker. The second matches only
        /// level buttons and steps their value, so a level button goes through both chains and a
        /// distance button only through the first.
        /// </summary>
        private void ChangeButtonColorToOver(object sender)
        {
            if ((Image)sender == btnAddFLDistance)
            {
                btnAddFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");

                // SteppedSpeaker, topValue and leftValue are page fields rather than locals, so
                // the last speaker and offsets stay stored after the call. The same values are
                // passed on to AllocateSpeakerToNewLocation, with null as its second argument.
                SteppedSpeaker = imgSpeakerFrontLeft;
                // Offsets for the front-left pair: Add passes (-3, -2) and Subtract passes (3, 2).
                // In every pair below, the Subtract branch passes the exact negation of its Add
                // branch, so one Add step followed by one Subtract step sends offsets that cancel.
                topValue = -3;
                leftValue = -2;
                AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
            }
            else if ((Image)sender == btnSubstractFLDistance)
            {
                btnSubstractFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");

                SteppedSpeaker = imgSpeakerFrontLeft;
                topValue = 3;
                leftValue = 2;
                AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
            }
            else if ((Image)sender == btnAddFRDistance)
            {
                btnAddFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");

                // Front-right Add passes (-3, -2), the same pair as front-left Add; its Subtract
                // passes (3, 2).
                SteppedSpeaker = imgSpeakerFrontRight;
                topValue = -3;
                leftValue = -2;
                AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
            }
            else if ((Image)sender == btnSubstractFRDistance)
            {
                btnSubstractFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");

                SteppedSpeaker = imgSpeakerFrontRight;
                topValue = 3;
                leftValue = 2;
                AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
            }

            else if ((Image)sender == btnAddFCtrDistance)
            {
                btnAddFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");

                SteppedSpeaker = imgSpeakerFrontCenter;
                // The centre speaker gets a zero left offset, so its steps are purely vertical:
                // (-3, 0) for Add and (3, 0) for Subtract.
                topValue = -3;
                leftValue = 0;
                AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
            }
            else if ((Image)sender == btnSubstractFCtrDistance)
            {
                btnSubstractFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");

                SteppedSpeaker = imgSpeakerFrontCenter;
                topValue = 3;
                leftValue = 0;
                AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
            }

            else if ((Image)sender == btnAddSLDistance)
            {
                btnAddSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");

                SteppedSpeaker = imgSpeakerMiddleLeft;
                // Side speakers move only horizontally, five units per step: left-side Add passes
                // -5, while right-side Add below passes +5.
                topValue = 0;
                leftValue = -5;
                AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
            }
            else if ((Image)sender == btnSubstractSLDistance)
            {
                btnSubstractSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");

                SteppedSpeaker = imgSpeakerMiddleLeft;
                topValue = 0;
                leftValue = 5;
                AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
            }
            else if ((Image)sender == btnAddSRDistance)
            {
                btnAddSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");

                SteppedSpeaker = imgSpeakerMiddleRight;
                topValue = 0;
                leftValue = 5;
                AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
            }
            else if ((Image)sender == btnSubstractSRDistance)
            {
                btnSubstractSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");

                SteppedSpeaker = imgSpeakerMiddleRight;
                topValue = 0;
                leftValue = -5;
                AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
            }

            else if ((Image)sender == btnAddRLDistance)
            {
                btnAddRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");

                SteppedSpeaker = imgSpeakerBackLeft;
                // The rear pairs flip the vertical sign used by the front: Add passes top 3, with
                // left -2 for rear-left and +2 for rear-right.
                topValue = 3;
                leftValue = -2;
                AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
            }
            else if ((Image)sender == btnSubstractRLDistance)
            {
                btnSubstractRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");

                SteppedSpeaker = imgSpeakerBackLeft;
                topValue = -3;
                leftValue = 2;
                AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
            }
            else if ((Image)sender == btnAddRRDistance)
            {
                btnAddRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");

                SteppedSpeaker = imgSpeakerBackRight;
                topValue = 3;
                leftValue = 2;
                AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
            }
            else if ((Image)sender == btnSubstractRRDistance)
            {
                btnSubstractRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");

                SteppedSpeaker = imgSpeakerBackRight;
                topValue = -3;
                leftValue = -2;
                AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
            }

            else if ((Image)sender == btnAddFLLevel) btnAddFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractFLLevel) btnSubstractFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            else if ((Image)sender == btnAddFRLevel) btnAddFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractFRLevel) btnSubstractFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            else if ((Image)sender == btnAddFCtrLevel) btnAddFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractFCtrLevel) btnSubstractFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            else if ((Image)sender == btnAddSLLevel) btnAddSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractSLLevel) btnSubstractSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            else if ((Image)sender == btnAddSRLevel) btnAddSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractSRLevel) btnSubstractSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            else if ((Image)sender == btnAddRLLevel) btnAddRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractRLLevel) btnSubstractRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            else if ((Image)sender == btnAddRRLevel) btnAddRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractRRLevel) btnSubstractRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
            else if ((Image)sender == btnAddWooferLevel) btnAddWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            else if ((Image)sender == btnSubstractWooferLevel) btnSubstractWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            // Second chain: each level button changes its label by exactly 1 per call, reading and
            // writing the value as text. The bound is checked before the change, so whole-number
            // values with whole-number bounds stay within m_dMinLevel to m_dMaxLevel. For example,
            // with a maximum of 10, "9" becomes "10", and a further Add leaves "10" unchanged.
            if ((Image)sender == btnAddFLLevel)
            {
                if (Convert.ToDouble(lblFLLevel.Text) < m_dMaxLevel) lblFLLevel.Text = Convert.ToString(Convert.ToDouble(lblFLLevel.Text) + 1);
            }
            else if ((Image)sender == btnSubstractFLLevel)
            {
                // Subtract mirrors Add against m_dMinLevel: a value one above the minimum steps
                // down to it, and a value already at the minimum is left as it is.
                if (Convert.ToDouble(lblFLLevel.Text) > m_dMinLevel) lblFLLevel.Text = Convert.ToString(Convert.ToDouble(lblFLLevel.Text) - 1);
            }
            else if ((Image)sender == btnAddFRLevel)
            {
                if (Convert.ToDouble(lblFRLevel.Text) < m_dMaxLevel) lblFRLevel.Text = Convert.ToString(Convert.ToDouble(lblFRLevel.Text) + 1);
            }
            else if ((Image)sender == btnSubstractFRLevel)
            {
                if (Convert.ToDouble(lblFRLevel.Text) > m_dMinLevel) lblFRLevel.Text = Convert.ToString(Convert.ToDouble(lblFRLevel.Text) - 1);
            }
            else if ((Image)sender == btnAddFCtrLevel)
            {
                if (Convert.ToDouble(lblFCtrLevel.Text) < m_dMaxLevel) lblFCtrLevel.Text = Convert.ToString(Convert.ToDouble(lblFCtrLevel.Text) + 1);
            }
            else if ((Image)sender == btnSubstractFCtrLevel)
            {
                if (Convert.ToDouble(lblFCtrLevel.Text) > m_dMinLevel) lblFCtrLevel.Text = Convert.ToString(Convert.ToDouble(lblFCtrLevel.Text) - 1);
            }
            else if ((Image)sender == btnAddSLLevel)
            {
                if (Convert.ToDouble(lblSLLevel.Text) < m_dMaxLevel) lblSLLevel.Text = Convert.ToString(Convert.ToDouble(lblSLLevel.Text) + 1);
            }
            else if ((Image)sender == btnSubstractSLLevel)
            {
                if (Convert.ToDouble(lblSLLevel.Text) > m_dMinLevel) lblSLLevel.Text = Convert.ToString(Convert.ToDouble(lblSLLevel.Text) - 1);
            }
            else if ((Image)sender == btnAddSRLevel)
            {
                if (Convert.ToDouble(lblSRLevel.Text) < m_dMaxLevel) lblSRLevel.Text = Convert.ToString(Convert.ToDouble(lblSRLevel.Text) + 1);
            }
            else if ((Image)sender == btnSubstractSRLevel)
            {
                if (Convert.ToDouble(lblSRLevel.Text) > m_dMinLevel) lblSRLevel.Text = Convert.ToString(Convert.ToDouble(lblSRLevel.Text) - 1);
            }
            else if ((Image)sender == btnAddRLLevel)
            {
                if (Convert.ToDouble(lblRLLevel.Text) < m_dMaxLevel) lblRLLevel.Text = Convert.ToString(Convert.ToDouble(lblRLLevel.Text) + 1);
            }
            else if ((Image)sender == btnSubstractRLLevel)
            {
                if (Convert.ToDouble(lblRLLevel.Text) > m_dMinLevel) lblRLLevel.Text = Convert.ToString(Convert.ToDouble(lblRLLevel.Text) - 1);
            }
            else if ((Image)sender == btnAddRRLevel)
            {
                if (Convert.ToDouble(lblRRLevel.Text) < m_dMaxLevel) lblRRLevel.Text = Convert.ToString(Convert.ToDouble(lblRRLevel.Text) + 1);
            }
            else if ((Image)sender == btnSubstractRRLevel)
            {
                if (Convert.ToDouble(lblRRLevel.Text) > m_dMinLevel) lblRRLevel.Text = Convert.ToString(Convert.ToDouble(lblRRLevel.Text) - 1);
            }
            else if ((Image)sender == btnAddWooferLevel)
            {
                // The woofer level uses the same shared m_dMinLevel and m_dMaxLevel bounds as the
                // seven speaker channels.
                if (Convert.ToDouble(lblWooferLevel.Text) < m_dMaxLevel) lblWooferLevel.Text = Convert.ToString(Convert.ToDouble(lblWooferLevel.Text) + 1);
            }
            else if ((Image)sender == btnSubstractWooferLevel)
            {
                if (Convert.ToDouble(lblWooferLevel.Text) > m_dMinLevel) lblWooferLevel.Text = Convert.ToString(Convert.ToDouble(lblWooferLevel.Text) - 1);
            }
        }
    }
}
