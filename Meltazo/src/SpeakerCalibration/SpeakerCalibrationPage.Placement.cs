/*
 * Places the seven speaker images on the calibration canvas, keeps each image's position and its
 * distance label in step, and shows the adjust controls for the selected speaker. Each speaker has
 * a min and a max position. A distance step of 0.1 equals 3 pixels of vertical travel for the
 * front and rear speakers, or 5 pixels of horizontal travel for the side speakers. The four corner
 * speakers also slide 2 pixels sideways for every 3 vertical ones. SetDefaultSpeakerDistance turns
 * a distance into pixels, and AllocateSpeakerToNewLocation turns a moved position back into label
 * text through the shared fields canvasLeft, canvasTop, TopTimes and mouseClick.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using EQSpectrumAnalyzer;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for SpeankerCalibrationPage.xaml
    /// </summary>
    public partial class SpeakerCalibrationPage : Page
    {
        /// <summary>
        /// Writes only the label text and leaves the images where they are. Text and image
        /// positions agree only when m_dDefaultDistanceValue is 2. The woofer has no distance label
        /// here.
        /// </summary>
        public void SetDefaultSpeakerDistanceValue()
        {
            lblFLDistance.Text = "2";
            lblFRDistance.Text = "2";
            lblFCtrDistance.Text = "2";
            lblSLDistance.Text = "2";
            lblSRDistance.Text = "2";
            lblRLDistance.Text = "2";
            lblRRDistance.Text = "2";
        }

        /// <summary>
        /// Moves every speaker image from its min position out by the number of 0.1 steps that
        /// m_dDefaultDistanceValue lies above m_dMinDistance. It uses the same pixels-per-step
        /// scale that AllocateSpeakerToNewLocation uses in reverse. It changes no label text.
        /// </summary>
        public void SetDefaultSpeakerDistance()
        {

            // Step count, e.g. a default of 2 and a min of 1 give 10 steps, which puts the image
            // 30 pixels above FLMinTop and 20 pixels left of FLMinLeft.
            double DistanceDiff4FL = (m_dDefaultDistanceValue - m_dMinDistance) / 0.1;
            imgSpeakerFrontLeft.SetValue(Canvas.TopProperty, FLMinTop - DistanceDiff4FL * 3);
            imgSpeakerFrontLeft.SetValue(Canvas.LeftProperty, FLMinLeft - DistanceDiff4FL * 2);

            double DistanceDiff4FR = (m_dDefaultDistanceValue - m_dMinDistance) / 0.1;
            // Mirror of the front left speaker: it moves up by the same amount but rightward
            // instead of leftward.
            imgSpeakerFrontRight.SetValue(Canvas.TopProperty, FRMinTop - DistanceDiff4FR * 3);
            imgSpeakerFrontRight.SetValue(Canvas.LeftProperty, FRMinLeft + DistanceDiff4FR * 2);

            double DistanceDiff4FCtr = (m_dDefaultDistanceValue - m_dMinDistance) / 0.1;
            // The centre speaker only moves up, so its Left stays wherever the layout put it.
            imgSpeakerFrontCenter.SetValue(Canvas.TopProperty, FCtrMinTop - DistanceDiff4FCtr * 3);

            double DistanceDiff4SL = (m_dDefaultDistanceValue - m_dMinDistance) / 0.1;
            // Side speakers only move horizontally, at 5 pixels per step, the left one leftward
            // and the right one rightward.
            imgSpeakerMiddleLeft.SetValue(Canvas.LeftProperty, SLMinLeft - DistanceDiff4SL * 5);

            double DistanceDiff4SR = (m_dDefaultDistanceValue - m_dMinDistance) / 0.1;
            imgSpeakerMiddleRight.SetValue(Canvas.LeftProperty, SRMinLeft + DistanceDiff4SR * 5);

            double DistanceDiff4RL = (m_dDefaultDistanceValue - m_dMinDistance) / 0.1;
            // Rear speakers move down as the distance grows, the opposite of the front speakers,
            // while still spreading outward sideways.
            imgSpeakerBackLeft.SetValue(Canvas.TopProperty, RLMinTop + DistanceDiff4RL * 3);
            imgSpeakerBackLeft.SetValue(Canvas.LeftProperty, RLMinLeft - DistanceDiff4RL * 2);

            double DistanceDiff4RR = (m_dDefaultDistanceValue - m_dMinDistance) / 0.1;
            imgSpeakerBackRight.SetValue(Canvas.TopProperty, RRMinTop + DistanceDiff4RR * 3);
            imgSpeakerBackRight.SetValue(Canvas.LeftProperty, RRMinLeft + DistanceDiff4RR * 2);

        }

        /// <summary>
        /// Moves the sender image by a pixel offset, clamps it to its min/max positions and
        /// rewrites its distance label. Top is the vertical offset. For the four corner speakers
        /// the Left argument is discarded and rebuilt from Top. The centre speaker ignores Left,
        /// and the side speakers ignore Top. With a null event the start position is read from the
        /// canvas; otherwise the stored canvasLeft and canvasTop are used as the start.
        /// </summary>
        private void AllocateSpeakerToNewLocation(object sender, MouseEventArgs e, double Top, double Left)
        {
            if (sender == imgSpeakerFrontLeft)
            {
                // Keeps the corner speakers on a 3:2 diagonal, e.g. Top = -6 gives TopTimes = -2
                // and Left = -4, so the image goes 6 pixels up and 4 pixels left.
                TopTimes = Top / 3;
                Left = TopTimes * 2;
                // With an event, canvasLeft and canvasTop are not re-read, so the move is applied
                // to whatever start position those fields already hold.
                if (e != null)
                    mouseClick = e.GetPosition(null);
                else
                {
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    canvasTop = Canvas.GetTop((Image)sender);
                }
                // The limits are tested on the start position, before the offset is added. A start
                // outside the range snaps to the max or min position and its exact distance value.
                // An in-range start plus a large offset can still land past a limit, which the
                // label check below catches.
                if (canvasTop < FLMaxTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, FLMaxTop);
                    ((Image)sender).SetValue(Canvas.LeftProperty, FLMaxLeft);
                    lblFLDistance.Text = Convert.ToString(m_dMaxDistance);
                }
                else if (canvasTop > FLMinTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, FLMinTop);
                    ((Image)sender).SetValue(Canvas.LeftProperty, FLMinLeft);
                    lblFLDistance.Text = Convert.ToString(m_dMinDistance);
                }
                else
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, canvasLeft + Left);
                    ((Image)sender).SetValue(Canvas.TopProperty, canvasTop + Top);
                    // Pixels above FLMinTop become distance, e.g. a new top 36 pixels above
                    // FLMinTop gives m_dMinDistance + 36 / 3 × 0.1 = m_dMinDistance + 1.2, rounded
                    // to one decimal.
                    lblFLDistance.Text = Convert.ToString(Math.Round(m_dMinDistance + (FLMinTop - (canvasTop + Top)) / 3 * 0.1, 1));
                    // Out of range, the method calls itself with a zero offset. With an event, the
                    // stored start position is unchanged, so the image is put back there and the
                    // label is recomputed from it. With no event, the position just written is
                    // re-read and snapped to the limit it passed.
                    if (Convert.ToDouble(lblFLDistance.Text) < m_dMinDistance || Convert.ToDouble(lblFLDistance.Text) > m_dMaxDistance)
                    {
                        AllocateSpeakerToNewLocation(sender, e, 0, 0);
                    }
                }
            }

            // Same steps as the front left speaker, but the sideways offset is subtracted, so
            // moving up (negative Top) pushes the image rightward.
            if (sender == imgSpeakerFrontRight)
            {
                TopTimes = Top / 3;
                Left = TopTimes * 2;
                if (e != null)
                    mouseClick = e.GetPosition(null);
                else
                {
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    canvasTop = Canvas.GetTop((Image)sender);
                }
                if (canvasTop < FRMaxTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, FRMaxTop);
                    ((Image)sender).SetValue(Canvas.LeftProperty, FRMaxLeft);
                    lblFRDistance.Text = Convert.ToString(m_dMaxDistance);
                }
                else if (canvasTop > FRMinTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, FRMinTop);
                    ((Image)sender).SetValue(Canvas.LeftProperty, FRMinLeft);
                    lblFRDistance.Text = Convert.ToString(m_dMinDistance);
                }
                else
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, canvasLeft - Left);
                    ((Image)sender).SetValue(Canvas.TopProperty, canvasTop + Top);
                    // Midpoints round away from zero, so an exact 1.25 would show as 1.3.
                    lblFRDistance.Text = Convert.ToString(Math.Round(m_dMinDistance + (FRMinTop - (canvasTop + Top)) / 3 * 0.1, 1, MidpointRounding.AwayFromZero));
                    if (Convert.ToDouble(lblFRDistance.Text) < m_dMinDistance || Convert.ToDouble(lblFRDistance.Text) > m_dMaxDistance)
                    {
                        AllocateSpeakerToNewLocation(sender, e, 0, 0);
                    }
                }
            }

            else if (sender == imgSpeakerFrontCenter)
            {
                // The centre branch uses only the Top argument and leaves the horizontal position
                // alone.
                if (e != null)
                    mouseClick = e.GetPosition(null);
                else
                {
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    canvasTop = Canvas.GetTop((Image)sender);
                }
                // A smaller top means higher on the canvas and a larger distance, which is why
                // being above FCtrMaxTop snaps to the max distance.
                if (canvasTop < FCtrMaxTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, FCtrMaxTop);
                    lblFCtrDistance.Text = Convert.ToString(m_dMaxDistance);
                }
                else if (canvasTop > FCtrMinTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, FCtrMinTop);
                    lblFCtrDistance.Text = Convert.ToString(m_dMinDistance);
                }
                else
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, canvasTop + Top);
                    lblFCtrDistance.Text = Convert.ToString(Math.Round(m_dMinDistance + (FCtrMinTop - (canvasTop + Top)) / 3 * 0.1, 1, MidpointRounding.AwayFromZero));
                    if (Convert.ToDouble(lblFCtrDistance.Text) < m_dMinDistance || Convert.ToDouble(lblFCtrDistance.Text) > m_dMaxDistance)
                    {
                        AllocateSpeakerToNewLocation(sender, e, 0, 0);
                    }
                }
            }

            else if (sender == imgSpeakerMiddleLeft)
            {
                if (e != null)
                    mouseClick = e.GetPosition(null);
                else
                {
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    canvasTop = Canvas.GetTop((Image)sender);
                }
                // For the left side speaker a smaller Left means farther away, so the max limit is
                // the smaller coordinate.
                if (canvasLeft < SLMaxLeft)
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, SLMaxLeft);
                    lblSLDistance.Text = Convert.ToString(m_dMaxDistance);
                }
                else if (canvasLeft > SLMinLeft)
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, SLMinLeft);
                    lblSLDistance.Text = Convert.ToString(m_dMinDistance);
                }
                else
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, canvasLeft + Left);
                    // Horizontal pixels become distance at 5 per 0.1, e.g. a new left 25 pixels
                    // left of SLMinLeft gives m_dMinDistance + 0.5.
                    lblSLDistance.Text = Convert.ToString(Math.Round(m_dMinDistance + (SLMinLeft - (canvasLeft + Left)) / 5 * 0.1, 1, MidpointRounding.AwayFromZero));
                    if (Convert.ToDouble(lblSLDistance.Text) < m_dMinDistance || Convert.ToDouble(lblSLDistance.Text) > m_dMaxDistance)
                    {
                        AllocateSpeakerToNewLocation(sender, e, 0, 0);
                    }
                }
            }

            else if (sender == imgSpeakerMiddleRight)
            {
                if (e != null)
                    mouseClick = e.GetPosition(null);
                else
                {
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    canvasTop = Canvas.GetTop((Image)sender);
                }
                // The comparisons are reversed from the left side speaker, since for this speaker
                // a larger Left means farther away.
                if (canvasLeft > SRMaxLeft)
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, SRMaxLeft);
                    lblSRDistance.Text = Convert.ToString(m_dMaxDistance);
                }
                else if (canvasLeft < SRMinLeft)
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, SRMinLeft);
                    lblSRDistance.Text = Convert.ToString(m_dMinDistance);
                }
                else
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, canvasLeft + Left);
                    // Distance grows with pixels to the right of SRMinLeft, e.g. 10 pixels gives
                    // m_dMinDistance + 0.2.
                    lblSRDistance.Text = Convert.ToString(Math.Round(m_dMinDistance + (canvasLeft + Left - SRMinLeft) / 5 * 0.1, 1, MidpointRounding.AwayFromZero));
                    if (Convert.ToDouble(lblSRDistance.Text) < m_dMinDistance || Convert.ToDouble(lblSRDistance.Text) > m_dMaxDistance)
                    {
                        AllocateSpeakerToNewLocation(sender, e, 0, 0);
                    }
                }
            }

            else if (sender == imgSpeakerBackLeft)
            {
                TopTimes = Top / 3;
                Left = TopTimes * 2;
                // The corner speaker diagonal is reused here, so the Left argument is again
                // replaced by two thirds of Top.
                if (e != null)
                    mouseClick = e.GetPosition(null);
                else
                {
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    canvasTop = Canvas.GetTop((Image)sender);
                }
                // For rear speakers a larger top is farther away, so the max limit is the lower
                // edge and the min limit the upper one.
                if (canvasTop > RLMaxTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, RLMaxTop);
                    ((Image)sender).SetValue(Canvas.LeftProperty, RLMaxLeft);
                    lblRLDistance.Text = Convert.ToString(m_dMaxDistance);
                }
                else if (canvasTop < RLMinTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, RLMinTop);
                    ((Image)sender).SetValue(Canvas.LeftProperty, RLMinLeft);
                    lblRLDistance.Text = Convert.ToString(m_dMinDistance);
                }
                else
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, canvasLeft - Left);
                    ((Image)sender).SetValue(Canvas.TopProperty, canvasTop + Top);
                    // Pixels below RLMinTop become distance, e.g. 15 pixels below gives
                    // m_dMinDistance + 0.5.
                    lblRLDistance.Text = Convert.ToString(Math.Round(m_dMinDistance + (canvasTop + Top - RLMinTop) / 3 * 0.1, 1, MidpointRounding.AwayFromZero));
                    if (Convert.ToDouble(lblRLDistance.Text) < m_dMinDistance || Convert.ToDouble(lblRLDistance.Text) > m_dMaxDistance)
                    {
                        AllocateSpeakerToNewLocation(sender, e, 0, 0);
                    }
                }
            }

            else if (sender == imgSpeakerBackRight)
            {
                TopTimes = Top / 3;
                Left = TopTimes * 2;
                if (e != null)
                    mouseClick = e.GetPosition(null);
                else
                {   
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    canvasTop = Canvas.GetTop((Image)sender);
                }
                // Same limits as the rear left speaker, with the sideways offset added so downward
                // moves push the image rightward.
                if (canvasTop > RRMaxTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, RRMaxTop);
                    ((Image)sender).SetValue(Canvas.LeftProperty, RRMaxLeft);
                    lblRRDistance.Text = Convert.ToString(m_dMaxDistance);
                }
                else if (canvasTop < RRMinTop)
                {
                    ((Image)sender).SetValue(Canvas.TopProperty, RRMinTop);
                    ((Image)sender).SetValue(Canvas.LeftProperty, RRMinLeft);
                    lblRRDistance.Text = Convert.ToString(m_dMinDistance);
                }
                else
                {
                    ((Image)sender).SetValue(Canvas.LeftProperty, canvasLeft + Left);
                    ((Image)sender).SetValue(Canvas.TopProperty, canvasTop + Top);
                    // Same vertical scale as the rear left speaker, measured down from RRMinTop.
                    lblRRDistance.Text = Convert.ToString(Math.Round(m_dMinDistance + (canvasTop + Top - RRMinTop) / 3 * 0.1, 1, MidpointRounding.AwayFromZero));
                    if (Convert.ToDouble(lblRRDistance.Text) < m_dMinDistance || Convert.ToDouble(lblRRDistance.Text) > m_dMaxDistance)
                    {
                        AllocateSpeakerToNewLocation(sender, e, 0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Selects a speaker in the UI. Every distance and level button is hidden first and both
        /// highlight helpers are called. If isRevealAllButtons is true, the controls of the one
        /// speaker that matches sender are then shown and its labels get a highlight background.
        /// Passing false, or a sender that matches no speaker, leaves everything hidden, so after
        /// any call at most one speaker's controls are visible.
        /// </summary>
        private void RevealAddSubstractButtons(object sender, bool isRevealAllButtons)
        {
            // Hiding everything first is what clears the previous selection. Without it, earlier
            // speakers' buttons would stay visible next to the new one.
            btnAddFLDistance.Visibility = Visibility.Hidden;
            btnSubstractFLDistance.Visibility = Visibility.Hidden;

            btnAddFLLevel.Visibility = Visibility.Hidden;
            btnSubstractFLLevel.Visibility = Visibility.Hidden;

            btnAddFRDistance.Visibility = Visibility.Hidden;
            btnSubstractFRDistance.Visibility = Visibility.Hidden;

            btnAddFRLevel.Visibility = Visibility.Hidden;
            btnSubstractFRLevel.Visibility = Visibility.Hidden;

            btnAddFCtrDistance.Visibility = Visibility.Hidden;
            btnSubstractFCtrDistance.Visibility = Visibility.Hidden;

            btnAddFCtrLevel.Visibility = Visibility.Hidden;
            btnSubstractFCtrLevel.Visibility = Visibility.Hidden;

            btnAddSLDistance.Visibility = Visibility.Hidden;
            btnSubstractSLDistance.Visibility = Visibility.Hidden;

            btnAddSLLevel.Visibility = Visibility.Hidden;
            btnSubstractSLLevel.Visibility = Visibility.Hidden;

            btnAddSRDistance.Visibility = Visibility.Hidden;
            btnSubstractSRDistance.Visibility = Visibility.Hidden;

            btnAddSRLevel.Visibility = Visibility.Hidden;
            btnSubstractSRLevel.Visibility = Visibility.Hidden;

            btnAddRLDistance.Visibility = Visibility.Hidden;
            btnSubstractRLDistance.Visibility = Visibility.Hidden;

            btnAddRLLevel.Visibility = Visibility.Hidden;
            btnSubstractRLLevel.Visibility = Visibility.Hidden;

            btnAddRRDistance.Visibility = Visibility.Hidden;
            btnSubstractRRDistance.Visibility = Visibility.Hidden;

            // The fully qualified name resolves to the same Visibility enum used on the other
            // lines.
            btnAddRRLevel.Visibility = System.Windows.Visibility.Hidden;
            btnSubstractRRLevel.Visibility = Visibility.Hidden;

            btnAddWooferLevel.Visibility = Visibility.Hidden;
            btnSubstractWooferLevel.Visibility = Visibility.Hidden;

            // Called before the reveal block so the grid and highlight shown below are not hidden
            // again right away.
            hideAllGridHighlightVisibility();
            hideAllIMGHighlightVisibility();

            // The reveal checks are separate ifs rather than an else chain. Only one can match,
            // because sender is compared by reference against distinct images.
            if (isRevealAllButtons)
            {
                if (sender == imgSpeakerFrontLeft)
                {
                    btnAddFLDistance.Visibility = Visibility.Visible;
                    btnSubstractFLDistance.Visibility = Visibility.Visible;

                    btnAddFLLevel.Visibility = Visibility.Visible;
                    btnSubstractFLLevel.Visibility = Visibility.Visible;

                    gridFL.Visibility = Visibility.Visible;
                    imgSpeakerHighlightFL.Visibility = Visibility.Visible;

                    // The brush is parsed from the same color string on every call and for every
                    // label. The result is cast to Brush, so a value of any other type would throw
                    // here.
                    lblFLDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblFLDistanceInFeet.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblFLLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }

                if (sender == imgSpeakerFrontRight)
                {
                    btnAddFRDistance.Visibility = Visibility.Visible;
                    btnSubstractFRDistance.Visibility = Visibility.Visible;

                    btnAddFRLevel.Visibility = Visibility.Visible;
                    btnSubstractFRLevel.Visibility = Visibility.Visible;

                    gridFR.Visibility = Visibility.Visible;
                    imgSpeakerHighlightFR.Visibility = Visibility.Visible;

                    lblFRDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblFRDistanceInFeet.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblFRLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }

                if (sender == imgSpeakerFrontCenter)
                {
                    btnAddFCtrDistance.Visibility = Visibility.Visible;
                    btnSubstractFCtrDistance.Visibility = Visibility.Visible;

                    btnAddFCtrLevel.Visibility = Visibility.Visible;
                    btnSubstractFCtrLevel.Visibility = Visibility.Visible;

                    gridFCtr.Visibility = Visibility.Visible;
                    imgSpeakerHighlightCenter.Visibility = Visibility.Visible;

                    lblFCtrDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblFCtrDistanceInFeet.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblFCtrLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }

                if (sender == imgSpeakerMiddleLeft)
                {
                    btnAddSLDistance.Visibility = Visibility.Visible;
                    btnSubstractSLDistance.Visibility = Visibility.Visible;

                    btnAddSLLevel.Visibility = Visibility.Visible;
                    btnSubstractSLLevel.Visibility = Visibility.Visible;

                    gridSL.Visibility = Visibility.Visible;
                    imgSpeakerHighlightSL.Visibility = Visibility.Visible;

                    lblSLDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblSLDistanceInFeet.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblSLLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }

                if (sender == imgSpeakerMiddleRight)
                {
                    btnAddSRDistance.Visibility = Visibility.Visible;
                    btnSubstractSRDistance.Visibility = Visibility.Visible;

                    btnAddSRLevel.Visibility = Visibility.Visible;
                    btnSubstractSRLevel.Visibility = Visibility.Visible;

                    gridSR.Visibility = Visibility.Visible;
                    imgSpeakerHighlightSR.Visibility = Visibility.Visible;

                    lblSRDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblSRDistanceInFeet.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblSRLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }

                if (sender == imgSpeakerBackLeft)
                {
                    btnAddRLDistance.Visibility = Visibility.Visible;
                    btnSubstractRLDistance.Visibility = Visibility.Visible;

                    btnAddRLLevel.Visibility = Visibility.Visible;
                    btnSubstractRLLevel.Visibility = Visibility.Visible;

                    gridRL.Visibility = Visibility.Visible;
                    imgSpeakerHighlightRL.Visibility = Visibility.Visible;

                    lblRLDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblRLDistanceInFeet.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblRLLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }

                if (sender == imgSpeakerBackRight)
                {
                    btnAddRRDistance.Visibility = Visibility.Visible;
                    btnSubstractRRDistance.Visibility = Visibility.Visible;

                    btnAddRRLevel.Visibility = Visibility.Visible;
                    btnSubstractRRLevel.Visibility = Visibility.Visible;

                    gridRR.Visibility = Visibility.Visible;
                    imgSpeakerHighlightRR.Visibility = Visibility.Visible;

                    lblRRDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblRRDistanceInFeet.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblRRLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }

                // The woofer has only level buttons, and no distance buttons or feet label. It
                // sets imgWoofer itself to visible rather than a separate highlight image, and its
                // distance label still gets the highlight background.
                if (sender == imgWoofer)
                {
                    btnAddWooferLevel.Visibility = Visibility.Visible;
                    btnSubstractWooferLevel.Visibility = Visibility.Visible;

                    gridWoofer.Visibility = Visibility.Visible;
                    imgWoofer.Visibility = Visibility.Visible;

                    lblWooferDistance.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                    lblWooferLevel.Background = (Brush)bc.ConvertFrom("#FF1E0005");
                }
            }
        }
    }
}
