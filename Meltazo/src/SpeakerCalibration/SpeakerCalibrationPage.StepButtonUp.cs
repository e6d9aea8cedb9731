/*
 * Handles mouse-leave and mouse-up events for the speaker icons and their plus/minus step buttons
 * on the speaker calibration page. When the mouse leaves a speaker icon, ImageMouseLeave hides
 * that speaker's highlight and detail grid unless its Reveal flag is set. If no channel is
 * playing, it also swaps the icon back to its idle image. ControlMouseUp restores the hover art of
 * the released button and, unless a continuous press was under way, applies one step. For a
 * distance button that step is a fixed pair of offsets handed to AllocateSpeakerToNewLocation; for
 * a level button it is a change of 1 to the level label text, kept within m_dMinLevel and
 * m_dMaxLevel. Both handlers read shared page flags (isTestEnable, isSpeakerCalibrationMode,
 * Reveal*, Play*), and ControlMouseUp sets isMouseUp and clears isBtnContinuouslyPressed on every
 * call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using EQSpectrumAnalyzer;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Meltazo
{
    public partial class SpeakerCalibrationPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Mouse-leave handler shared by the eight speaker icons; the sender is matched by
        /// reference against each icon field, so it changes nothing for any other Image. It works
        /// in two phases: hiding the detail overlay (calibration mode only), then restoring the
        /// idle icon art (only while nothing is playing).
        /// </summary>
        private void ImageMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // While isTestEnable is true the whole handler is skipped, so neither overlays nor
            // icon images change on mouse leave during a test.
            if (isTestEnable == false)
            {
                // Overlay hiding applies only in calibration mode; outside it, control goes
                // straight to the play check further down.
                if (isSpeakerCalibrationMode == true)
                {
                    // Each speaker block is a separate if rather than else-if, so every identity
                    // test runs; the reference check, not the type test alone, picks the single
                    // block for the icon the mouse left.
                    if (sender is Image && object.ReferenceEquals(sender, imgSpeakerFrontLeft))
                    {
                        // A set Reveal flag for this speaker keeps its highlight, grid and label
                        // backgrounds as they are, so an opened panel stays up when the mouse
                        // leaves; only when the flag is false is the overlay taken down.
                        if (RevealFL == false)
                        {
                            imgSpeakerHighlightFL.Visibility = Visibility.Hidden;
                            gridFL.Visibility = Visibility.Hidden;
                            // The distance, in-feet distance and level labels have their
                            // Background reset together with hiding the grid, so the whole panel
                            // returns to its idle look in one step; the same three resets repeat
                            // for the other channels.
                            lblFLDistance.Background = (Brush)bc.ConvertFrom("Black");
                            lblFLDistanceInFeet.Background = (Brush)bc.ConvertFrom("Black");
                            lblFLLevel.Background = (Brush)bc.ConvertFrom("Black");
                        }
                    }

                    // Front right mirrors front left exactly, using the FR highlight, grid, labels
                    // and RevealFR flag.
                    if (sender is Image && object.ReferenceEquals(sender, imgSpeakerFrontRight))
                    {
                        if (RevealFR == false)
                        {
                            imgSpeakerHighlightFR.Visibility = Visibility.Hidden;
                            gridFR.Visibility = Visibility.Hidden;
                            lblFRDistance.Background = (Brush)bc.ConvertFrom("Black");
                            lblFRDistanceInFeet.Background = (Brush)bc.ConvertFrom("Black");
                            lblFRLevel.Background = (Brush)bc.ConvertFrom("Black");
                        }
                    }

                    // The center channel uses imgSpeakerHighlightCenter, while its grid, labels
                    // and flag use the FCtr prefix; keep these names paired when editing.
                    if (sender is Image && object.ReferenceEquals(sender, imgSpeakerFrontCenter))
                    {
                        if (RevealFCtr == false)
                        {
                            imgSpeakerHighlightCenter.Visibility = Visibility.Hidden;
                            gridFCtr.Visibility = Visibility.Hidden;
                            lblFCtrDistance.Background = (Brush)bc.ConvertFrom("Black");
                            lblFCtrDistanceInFeet.Background = (Brush)bc.ConvertFrom("Black");
                            lblFCtrLevel.Background = (Brush)bc.ConvertFrom("Black");
                        }
                    }

                    // The "Middle" icons pair with the SL/SR fields and the "Back" icons with the
                    // RL/RR fields, so image names and field prefixes differ.
                    if (sender is Image && object.ReferenceEquals(sender, imgSpeakerMiddleLeft))
                    {
                        if (RevealSL == false)
                        {
                            imgSpeakerHighlightSL.Visibility = Visibility.Hidden;
                            gridSL.Visibility = Visibility.Hidden;
                            lblSLDistance.Background = (Brush)bc.ConvertFrom("Black");
                            lblSLDistanceInFeet.Background = (Brush)bc.ConvertFrom("Black");
                            lblSLLevel.Background = (Brush)bc.ConvertFrom("Black");
                        }
                    }

                    if (sender is Image && object.ReferenceEquals(sender, imgSpeakerMiddleRight))
                    {
                        if (RevealSR == false)
                        {
                            imgSpeakerHighlightSR.Visibility = Visibility.Hidden;
                            gridSR.Visibility = Visibility.Hidden;
                            lblSRDistance.Background = (Brush)bc.ConvertFrom("Black");
                            lblSRDistanceInFeet.Background = (Brush)bc.ConvertFrom("Black");
                            lblSRLevel.Background = (Brush)bc.ConvertFrom("Black");
                        }
                    }

                    if (sender is Image && object.ReferenceEquals(sender, imgSpeakerBackLeft))
                    {
                        if (RevealRL == false)
                        {
                            imgSpeakerHighlightRL.Visibility = Visibility.Hidden;
                            gridRL.Visibility = Visibility.Hidden;
                            lblRLDistance.Background = (Brush)bc.ConvertFrom("Black");
                            lblRLDistanceInFeet.Background = (Brush)bc.ConvertFrom("Black");
                            lblRLLevel.Background = (Brush)bc.ConvertFrom("Black");
                        }
                    }

                    if (sender is Image && object.ReferenceEquals(sender, imgSpeakerBackRight))
                    {
                        if (RevealRR == false)
                        {
                            imgSpeakerHighlightRR.Visibility = Visibility.Hidden;
                            gridRR.Visibility = Visibility.Hidden;
                            lblRRDistance.Background = (Brush)bc.ConvertFrom("Black");
                            lblRRDistanceInFeet.Background = (Brush)bc.ConvertFrom("Black");
                            lblRRLevel.Background = (Brush)bc.ConvertFrom("Black");
                        }
                    }

                    // The subwoofer block has no highlight image to hide and no in-feet distance
                    // label, so only its grid and two label backgrounds are reset.
                    if (sender is Image && object.ReferenceEquals(sender, imgWoofer))
                    {
                        if (RevealSubWoofer == false)
                        {
                            gridWoofer.Visibility = Visibility.Hidden;
                            lblWooferDistance.Background = (Brush)bc.ConvertFrom("Black");
                            lblWooferLevel.Background = (Brush)bc.ConvertFrom("Black");
                        }
                    }
                }

                // If any of the eight Play flags is set the handler returns here, so while any
                // channel is playing, leaving an icon never swaps its art back to the idle image.
                // The overlay hiding above has already run by this point.
                if (PlayFL == true || PlayFR == true || PlayFCtr == true || PlaySL == true || PlaySR == true || PlayRL == true || PlayRR == true || PlaySubWoofer == true)
                    return;

                // Past the early return every Play flag is false, so each remaining block restores
                // the "OffNormal" idle image for the icon that was left.
                if (sender is Image && object.ReferenceEquals(sender, imgSpeakerFrontLeft))
                {
                    if (PlayFL == false)
                    {
                        // The front left and right icons have two idle variants, chosen by the
                        // selected entry of cboxSelectSpeaker. A selection with a non-null Tag is
                        // required here; a null item or Tag throws on the property access.
                        ComboBoxItem item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                        // When the Tag's text is exactly "2147483648" the headphone idle image is
                        // used; any other text gives the speaker idle image. The test is ordinal
                        // string equality on ToString, so the same number written in another
                        // format would not match.
                        if (item.Tag.ToString() == "2147483648") imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffNormal");
                        else imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
                    }
                }

                if (sender is Image && object.ReferenceEquals(sender, imgSpeakerFrontRight))
                {
                    if (PlayFR == false)
                    {
                        ComboBoxItem item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                        if (item.Tag.ToString() == "2147483648") imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffNormal");
                        else imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
                    }
                }

                // The center, side, back and subwoofer icons have a single idle image each, with
                // no headphone variant.
                if (sender is Image && object.ReferenceEquals(sender, imgSpeakerFrontCenter))
                {
                    if (PlayFCtr == false) imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
                }
                if (sender is Image && object.ReferenceEquals(sender, imgSpeakerMiddleLeft))
                {
                    if (PlaySL == false) imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
                }
                if (sender is Image && object.ReferenceEquals(sender, imgSpeakerMiddleRight))
                {
                    if (PlaySR == false) imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
                }
                if (sender is Image && object.ReferenceEquals(sender, imgSpeakerBackLeft))
                {
                    if (PlayRL == false) imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
                }
                if (sender is Image && object.ReferenceEquals(sender, imgSpeakerBackRight))
                {
                    if (PlayRR == false) imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
                }
                if (sender is Image && object.ReferenceEquals(sender, imgWoofer))
                {
                    if (PlaySubWoofer == false) imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffNormal");
                }
            }
        }

        /// <summary>
        /// Mouse-up handler shared by the plus/minus buttons for distance and level. It first swaps
        /// the released button back to its "Over" art, then performs one step of change unless a
        /// continuous press was in progress, and finally resets the press-tracking flags.
        /// </summary>
        private void ControlMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Distance buttons also repaint the owning speaker icon with its "SpkOffOver" image,
            // so after a distance change the icon shows hover art; level buttons further down
            // touch only their own button image.
            if (sender is Image && object.ReferenceEquals(sender, btnAddFLDistance))
            {
                btnAddFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
            }
            if (sender is Image && object.ReferenceEquals(sender, btnSubstractFLDistance))
            {
                btnSubstractFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
            }

            if (sender is Image && object.ReferenceEquals(sender, btnAddFRDistance))
            {
                btnAddFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
            }
            if (sender is Image && object.ReferenceEquals(sender, btnSubstractFRDistance))
            {
                btnSubstractFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
            }

            if (sender is Image && object.ReferenceEquals(sender, btnAddFCtrDistance))
            {
                btnAddFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
            }
            if (sender is Image && object.ReferenceEquals(sender, btnSubstractFCtrDistance))
            {
                btnSubstractFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
            }

            if (sender is Image && object.ReferenceEquals(sender, btnAddSLDistance))
            {
                btnAddSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
            }
            if (sender is Image && object.ReferenceEquals(sender, btnSubstractSLDistance))
            {
                btnSubstractSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
            }

            if (sender is Image && object.ReferenceEquals(sender, btnAddSRDistance))
            {
                btnAddSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
            }
            if (sender is Image && object.ReferenceEquals(sender, btnSubstractSRDistance))
            {
                btnSubstractSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
            }

            if (sender is Image && object.ReferenceEquals(sender, btnAddRLDistance))
            {
                btnAddRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
            }
            if (sender is Image && object.ReferenceEquals(sender, btnSubstractRLDistance))
            {
                btnSubstractRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
            }

            if (sender is Image && object.ReferenceEquals(sender, btnAddRRDistance))
            {
                btnAddRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
            }
            if (sender is Image && object.ReferenceEquals(sender, btnSubstractRRDistance))
            {
                btnSubstractRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
            }

            // Level buttons cover all eight channels including the subwoofer, whereas distance
            // buttons cover seven; here only the button art is restored.
            if (sender is Image && object.ReferenceEquals(sender, btnAddFLLevel)) btnAddFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender is Image && object.ReferenceEquals(sender, btnSubstractFLLevel)) btnSubstractFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            if (sender is Image && object.ReferenceEquals(sender, btnAddFRLevel)) btnAddFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender is Image && object.ReferenceEquals(sender, btnSubstractFRLevel)) btnSubstractFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            if (sender is Image && object.ReferenceEquals(sender, btnAddFCtrLevel)) btnAddFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender is Image && object.ReferenceEquals(sender, btnSubstractFCtrLevel)) btnSubstractFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            if (sender is Image && object.ReferenceEquals(sender, btnAddSLLevel)) btnAddSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender is Image && object.ReferenceEquals(sender, btnSubstractSLLevel)) btnSubstractSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            if (sender is Image && object.ReferenceEquals(sender, btnAddSRLevel)) btnAddSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender is Image && object.ReferenceEquals(sender, btnSubstractSRLevel)) btnSubstractSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            if (sender is Image && object.ReferenceEquals(sender, btnAddRLLevel)) btnAddRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender is Image && object.ReferenceEquals(sender, btnSubstractRLLevel)) btnSubstractRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            if (sender is Image && object.ReferenceEquals(sender, btnAddRRLevel)) btnAddRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender is Image && object.ReferenceEquals(sender, btnSubstractRRLevel)) btnSubstractRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            if (sender is Image && object.ReferenceEquals(sender, btnAddWooferLevel)) btnAddWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusOver");
            if (sender is Image && object.ReferenceEquals(sender, btnSubstractWooferLevel)) btnSubstractWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusOver");

            // When isBtnContinuouslyPressed is true the single step below is skipped, and only the
            // image restoration above and the flag reset at the end apply. When it is false on
            // release, exactly one step is applied for the matched button.
            if (isBtnContinuouslyPressed == false)
            {
                // Each distance button stores its speaker in SteppedSpeaker and its offsets in
                // topValue and leftValue, then calls AllocateSpeakerToNewLocation with those same
                // values and null as the second argument. The shared fields therefore keep the
                // values of the last step taken.
                if (sender is Image && object.ReferenceEquals(sender, btnAddFLDistance))
                {
                    SteppedSpeaker = imgSpeakerFrontLeft;
                    // Front left plus passes (top -3, left -2) and minus passes (3, 2). Every
                    // plus/minus pair in this block uses exactly opposite offsets, so a plus
                    // followed by a minus on one speaker passes offsets that sum to zero.
                    topValue = -3;
                    leftValue = -2;

                    AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
                }
                if (sender is Image && object.ReferenceEquals(sender, btnSubstractFLDistance))
                {
                    SteppedSpeaker = imgSpeakerFrontLeft;
                    topValue = 3;
                    leftValue = 2;
                    AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
                }

                // Front right uses the same offsets as front left, including the left sign,
                // whereas the back pair below uses opposite left signs for left and right.
                if (sender is Image && object.ReferenceEquals(sender, btnAddFRDistance))
                {
                    SteppedSpeaker = imgSpeakerFrontRight;
                    topValue = -3;
                    leftValue = -2;
                    AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
                }
                if (sender is Image && object.ReferenceEquals(sender, btnSubstractFRDistance))
                {
                    SteppedSpeaker = imgSpeakerFrontRight;
                    topValue = 3;
                    leftValue = 2;
                    AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
                }

                // For the center speaker only the top offset is nonzero; for the side speakers
                // below only the left offset is nonzero.
                if (sender is Image && object.ReferenceEquals(sender, btnAddFCtrDistance))
                {
                    SteppedSpeaker = imgSpeakerFrontCenter;
                    topValue = -3;
                    leftValue = 0;
                    AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
                }
                if (sender is Image && object.ReferenceEquals(sender, btnSubstractFCtrDistance))
                {
                    SteppedSpeaker = imgSpeakerFrontCenter;
                    topValue = 3;
                    leftValue = 0;
                    AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
                }

                // Side left plus passes left -5 while side right plus passes +5, so the side pair
                // has mirrored signs, unlike the front pair.
                if (sender is Image && object.ReferenceEquals(sender, btnAddSLDistance))
                {
                    SteppedSpeaker = imgSpeakerMiddleLeft;
                    topValue = 0;
                    leftValue = -5;
                    AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
                }
                if (sender is Image && object.ReferenceEquals(sender, btnSubstractSLDistance))
                {
                    SteppedSpeaker = imgSpeakerMiddleLeft;
                    topValue = 0;
                    leftValue = 5;
                    AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
                }

                if (sender is Image && object.ReferenceEquals(sender, btnAddSRDistance))
                {
                    SteppedSpeaker = imgSpeakerMiddleRight;
                    topValue = 0;
                    leftValue = 5;
                    AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
                }
                if (sender is Image && object.ReferenceEquals(sender, btnSubstractSRDistance))
                {
                    SteppedSpeaker = imgSpeakerMiddleRight;
                    topValue = 0;
                    leftValue = -5;
                    AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
                }

                // The back speakers' plus buttons pass top +3, the opposite sign from the front
                // speakers' plus buttons (-3).
                if (sender is Image && object.ReferenceEquals(sender, btnAddRLDistance))
                {
                    SteppedSpeaker = imgSpeakerBackLeft;
                    topValue = 3;
                    leftValue = -2;
                    AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
                }
                if (sender is Image && object.ReferenceEquals(sender, btnSubstractRLDistance))
                {
                    SteppedSpeaker = imgSpeakerBackLeft;
                    topValue = -3;
                    leftValue = 2;
                    AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
                }

                // Back right plus passes (3, 2), the same signs as front left minus; its minus
                // passes (-3, -2).
                if (sender is Image && object.ReferenceEquals(sender, btnAddRRDistance))
                {
                    SteppedSpeaker = imgSpeakerBackRight;
                    topValue = 3;
                    leftValue = 2;
                    AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
                }
                if (sender is Image && object.ReferenceEquals(sender, btnSubstractRRDistance))
                {
                    SteppedSpeaker = imgSpeakerBackRight;
                    topValue = -3;
                    leftValue = -2;
                    AllocateSpeakerToNewLocation(SteppedSpeaker, null, topValue, leftValue);
                }

                if (sender is Image && object.ReferenceEquals(sender, btnAddFLLevel))
                {
                    if (Convert.ToDouble(lblFLLevel.Text) < m_dMaxLevel)
                        lblFLLevel.Text = Convert.ToString(Convert.ToDouble(lblFLLevel.Text) + 1);
                }
                // Minus mirrors plus with a strict greater-than test against m_dMinLevel: with a
                // minimum of 0, text "1" becomes "0" and a further press does nothing. The text is
                // parsed twice, once for the test and once for the new value.
                if (sender is Image && object.ReferenceEquals(sender, btnSubstractFLLevel))
                {
                    if (Convert.ToDouble(lblFLLevel.Text) > m_dMinLevel)
                        lblFLLevel.Text = Convert.ToString(Convert.ToDouble(lblFLLevel.Text) - 1);
                }

                if (sender is Image && object.ReferenceEquals(sender, btnAddFRLevel))
                {
                    if (Convert.ToDouble(lblFRLevel.Text) < m_dMaxLevel)
                        lblFRLevel.Text = Convert.ToString(Convert.ToDouble(lblFRLevel.Text) + 1);
                }
                if (sender is Image && object.ReferenceEquals(sender, btnSubstractFRLevel))
                {
                    if (Convert.ToDouble(lblFRLevel.Text) > m_dMinLevel)
                        lblFRLevel.Text = Convert.ToString(Convert.ToDouble(lblFRLevel.Text) - 1);
                }

                if (sender is Image && object.ReferenceEquals(sender, btnAddFCtrLevel))
                {
                    if (Convert.ToDouble(lblFCtrLevel.Text) < m_dMaxLevel)
                        lblFCtrLevel.Text = Convert.ToString(Convert.ToDouble(lblFCtrLevel.Text) + 1);
                }
                if (sender is Image && object.ReferenceEquals(sender, btnSubstractFCtrLevel))
                {
                    if (Convert.ToDouble(lblFCtrLevel.Text) > m_dMinLevel)
                        lblFCtrLevel.Text = Convert.ToString(Convert.ToDouble(lblFCtrLevel.Text) - 1);
                }

                if (sender is Image && object.ReferenceEquals(sender, btnAddSLLevel))
                {
                    if (Convert.ToDouble(lblSLLevel.Text) < m_dMaxLevel)
                        lblSLLevel.Text = Convert.ToString(Convert.ToDouble(lblSLLevel.Text) + 1);
                }
                if (sender is Image && object.ReferenceEquals(sender, btnSubstractSLLevel))
                {
                    if (Convert.ToDouble(lblSLLevel.Text) > m_dMinLevel)
                        lblSLLevel.Text = Convert.ToString(Convert.ToDouble(lblSLLevel.Text) - 1);
                }

                if (sender is Image && object.ReferenceEquals(sender, btnAddSRLevel))
                {
                    if (Convert.ToDouble(lblSRLevel.Text) < m_dMaxLevel)
                        lblSRLevel.Text = Convert.ToString(Convert.ToDouble(lblSRLevel.Text) + 1);
                }
                if (sender is Image && object.ReferenceEquals(sender, btnSubstractSRLevel))
                {
                    if (Convert.ToDouble(lblSRLevel.Text) > m_dMinLevel)
                        lblSRLevel.Text = Convert.ToString(Convert.ToDouble(lblSRLevel.Text) - 1);
                }

                if (sender is Image && object.ReferenceEquals(sender, btnAddRLLevel))
                {
                    if (Convert.ToDouble(lblRLLevel.Text) < m_dMaxLevel)
                        lblRLLevel.Text = Convert.ToString(Convert.ToDouble(lblRLLevel.Text) + 1);
                }
                if (sender is Image && object.ReferenceEquals(sender, btnSubstractRLLevel))
                {
                    if (Convert.ToDouble(lblRLLevel.Text) > m_dMinLevel)
                        lblRLLevel.Text = Convert.ToString(Convert.ToDouble(lblRLLevel.Text) - 1);
                }

                if (sender is Image && object.ReferenceEquals(sender, btnAddRRLevel))
                {
                    if (Convert.ToDouble(lblRRLevel.Text) < m_dMaxLevel)
                        lblRRLevel.Text = Convert.ToString(Convert.ToDouble(lblRRLevel.Text) + 1);
                }
                if (sender is Image && object.ReferenceEquals(sender, btnSubstractRRLevel))
                {
                    if (Convert.ToDouble(lblRRLevel.Text) > m_dMinLevel)
                        lblRRLevel.Text = Convert.ToString(Convert.ToDouble(lblRRLevel.Text) - 1);
                }

                // The subwoofer has level buttons but no distance buttons in this handler, so a
                // level change is the only step a subwoofer button release can apply here.
                if (sender is Image && object.ReferenceEquals(sender, btnAddWooferLevel))
                {
                    if (Convert.ToDouble(lblWooferLevel.Text) < m_dMaxLevel)
                        lblWooferLevel.Text = Convert.ToString(Convert.ToDouble(lblWooferLevel.Text) + 1);
                }
                if (sender is Image && object.ReferenceEquals(sender, btnSubstractWooferLevel))
                {
                    if (Convert.ToDouble(lblWooferLevel.Text) > m_dMinLevel)
                        lblWooferLevel.Text = Convert.ToString(Convert.ToDouble(lblWooferLevel.Text) - 1);
                }
            }
            // These two assignments run on every call, whatever the sender, so after any mouse-up
            // the press is marked released and the continuous-press flag is cleared for the next
            // press.
            isMouseUp = true;
            isBtnContinuouslyPressed = false;
        }
    }
}
