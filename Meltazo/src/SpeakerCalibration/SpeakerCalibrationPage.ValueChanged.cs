/*
 * Reacts to edits and pointer events on the speaker calibration page and pushes the resulting
 * values to MeltazoCtrl, the current-user registry and the page's images. Each distance TextBox
 * change runs TextChangeEvent, which reads all seven distances and hands them to SetSpeakerDelay.
 * SetSpeakerDelay turns them into per-speaker delays and saves the edited distance, and
 * AssignFeetDistanceValue then fills the matching feet label. Level boxes send their values
 * straight to MeltazoCtrl. Preset selection and the animated headphone image share
 * cboxSelectionInInteger, _bitmap and _source, with frame updates passed back onto the page's
 * dispatcher before GetSource rebuilds the displayed frame.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.Windows.Interop;
using Microsoft.Win32;

namespace Meltazo
{
	/// <summary>
	/// Interaction logic for SpeakerCalibrationPage.xaml
	/// </summary>
	public partial class SpeakerCalibrationPage : Page
	{
        /// <summary>
        /// Restores the resting artwork of whichever plus or minus button the pointer left; the
        /// sender must be an Image, otherwise the cast throws InvalidCastException before any
        /// comparison runs.
        /// </summary>
        private void ControlMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving any of these buttons counts as releasing the mouse, so isMouseUp is set
            // before the sender is identified and even when it matches none of the buttons below.
            isMouseUp = true;
            // Distance buttons also switch their speaker's picture back to its off state, so the
            // speaker highlight ends together with the button highlight.
            if (((Image)sender) == btnAddFLDistance)
            {
                btnAddFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
            }
            if (((Image)sender) == btnSubstractFLDistance)
            {
                btnSubstractFLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
            }
            if (((Image)sender) == btnAddFRDistance)
            {
                btnAddFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
            }
            if (((Image)sender) == btnSubstractFRDistance)
            {
                btnSubstractFRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
            }
            if (((Image)sender) == btnAddFCtrDistance)
            {
                btnAddFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
            }
            if (((Image)sender) == btnSubstractFCtrDistance)
            {
                btnSubstractFCtrDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
            }
            if (((Image)sender) == btnAddSLDistance)
            {
                btnAddSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
            }
            if (((Image)sender) == btnSubstractSLDistance)
            {
                btnSubstractSLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
            }
            if (((Image)sender) == btnAddSRDistance)
            {
                btnAddSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
            }
            if (((Image)sender) == btnSubstractSRDistance)
            {
                btnSubstractSRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
            }
            if (((Image)sender) == btnAddRLDistance)
            {
                btnAddRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
            }
            if (((Image)sender) == btnSubstractRLDistance)
            {
                btnSubstractRLDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
            }
            if (((Image)sender) == btnAddRRDistance)
            {
                btnAddRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
            }
            if (((Image)sender) == btnSubstractRRDistance)
            {
                btnSubstractRRDistance.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
            }
            // Level buttons have no speaker picture tied to them here, so only the button image
            // itself is reset.
            if (((Image)sender) == btnAddFLLevel)
                btnAddFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            if (((Image)sender) == btnSubstractFLLevel)
                btnSubstractFLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            if (((Image)sender) == btnAddFRLevel)
                btnAddFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            if (((Image)sender) == btnSubstractFRLevel)
                btnSubstractFRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            if (((Image)sender) == btnAddFCtrLevel)
                btnAddFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            if (((Image)sender) == btnSubstractFCtrLevel)
                btnSubstractFCtrLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            if (((Image)sender) == btnAddSLLevel)
                btnAddSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            if (((Image)sender) == btnSubstractSLLevel)
                btnSubstractSLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            if (((Image)sender) == btnAddSRLevel)
                btnAddSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            if (((Image)sender) == btnSubstractSRLevel)
                btnSubstractSRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            if (((Image)sender) == btnAddRLLevel)
                btnAddRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            if (((Image)sender) == btnSubstractRLLevel)
                btnSubstractRLLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            if (((Image)sender) == btnAddRRLevel)
                btnAddRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            if (((Image)sender) == btnSubstractRRLevel)
                btnSubstractRRLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
            if (((Image)sender) == btnAddWooferLevel)
                btnAddWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonPlusNormal");
            if (((Image)sender) == btnSubstractWooferLevel)
                btnSubstractWooferLevel.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonMinusNormal");
        }
        /// <summary>
        /// Aligns the seven speakers in time: each speaker gets the delay needed to match the
        /// farthest one, so the farthest speaker gets zero. A value of -9999 marks a speaker with
        /// no usable distance, and sender selects which single distance is written to the registry.
        /// </summary>
        private void SetSpeakerDelay(float FL, float FR, float FCtr, float SL, float SR, float RL, float RR, object sender)
        {
            // The maximum is taken before the -9999 markers are replaced, so a marker never wins
            // against a real distance; if all seven are -9999, highestDistance stays -9999 and
            // every delay below works out to zero.
            highestDistance = FL;
            if (highestDistance < FR)
                highestDistance = FR;
            if (highestDistance < FCtr)
                highestDistance = FCtr;
            if (highestDistance < SL)
                highestDistance = SL;
            if (highestDistance < SR)
                highestDistance = SR;
            if (highestDistance < RL)
                highestDistance = RL;
            if (highestDistance < RR)
                highestDistance = RR;

            // A missing speaker takes the longest distance, so its difference from
            // highestDistance, and therefore its delay, is zero.
            if (FL == -9999)
                FL = highestDistance;
            if (FR == -9999)
                FR = highestDistance;
            if (FCtr == -9999)
                FCtr = highestDistance;
            if (SL == -9999)
                SL = highestDistance;
            if (SR == -9999)
                SR = highestDistance;
            if (RL == -9999)
                RL = highestDistance;
            if (RR == -9999)
                RR = highestDistance;


            // The longest distance is saved on every call, in invariant culture so a decimal point
            // is always written whatever the user's locale.
            MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyLongestDistance, highestDistance.ToString(CultureInfo.InvariantCulture.NumberFormat));

            // Only the distance whose TextBox raised the change is saved; the other six keep
            // whatever the registry already holds.
            if (((TextBox)sender) == lblFLDistance)
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyFrontLeftDistance, FL.ToString(CultureInfo.InvariantCulture.NumberFormat));
            if (((TextBox)sender) == lblFRDistance)
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyFrontRightDistance, FR.ToString(CultureInfo.InvariantCulture.NumberFormat));
            if (((TextBox)sender) == lblFCtrDistance)
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyFrontCenterDistance, FCtr.ToString(CultureInfo.InvariantCulture.NumberFormat));
            if (((TextBox)sender) == lblSLDistance)
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeySideLeftDistance, SL.ToString(CultureInfo.InvariantCulture.NumberFormat));
            if (((TextBox)sender) == lblSRDistance)
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeySideRightDistance, SR.ToString(CultureInfo.InvariantCulture.NumberFormat));
            if (((TextBox)sender) == lblRLDistance)
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyRearLeftDistance, RL.ToString(CultureInfo.InvariantCulture.NumberFormat));
            if (((TextBox)sender) == lblRRDistance)
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyRearRightDistance, RR.ToString(CultureInfo.InvariantCulture.NumberFormat));

            // Delay is (highestDistance - distance) * 10 * 0.00029; for example highestDistance 3
            // and FL 2.5 give 0.5 * 10 * 0.00029 = 0.00145, and FL equal to highestDistance gives
            // 0.
            MeltazoCtrl.SetParamFloat(MeltazoControlID.FrontLeftSpeakerDelay, (highestDistance - FL) * 10 * 0.00029F);
            MeltazoCtrl.SetParamFloat(MeltazoControlID.FrontRightSpeakerDelay, (highestDistance - FR) * 10 * 0.00029F);
            MeltazoCtrl.SetParamFloat(MeltazoControlID.FrontCenterSpeakerDelay, (highestDistance - FCtr) * 10 * 0.00029F);
            MeltazoCtrl.SetParamFloat(MeltazoControlID.SideLeftSpeakerDelay, (highestDistance - SL) * 10 * 0.00029F);
            MeltazoCtrl.SetParamFloat(MeltazoControlID.SideRightSpeakerDelay, (highestDistance - SR) * 10 * 0.00029F);
            MeltazoCtrl.SetParamFloat(MeltazoControlID.RearLeftSpeakerDelay, (highestDistance - RL) * 10 * 0.00029F);
            MeltazoCtrl.SetParamFloat(MeltazoControlID.RearRightSpeakerDelay, (highestDistance - RR) * 10 * 0.00029F);
        }

        /// <summary>
        /// Gathers all seven distances from the page rather than only the edited one, because every
        /// delay depends on the current maximum across the whole set.
        /// </summary>
        private void TextChangeEvent(object sender)
        {
            // Nothing is sent while the page is not yet loaded, so text set during setup does not
            // write to the registry or to MeltazoCtrl.
            if (isSpeakerCalibrationPageLoaded)
            {
                float FL;
                if (imgSpeakerFrontLeft.Visibility == Visibility.Collapsed || lblFLDistance.Text == "")
                    FL = -9999;
                else
                    FL = (float)Convert.ToDouble(lblFLDistance.Text);
                float FR;
                if (imgSpeakerFrontRight.Visibility == Visibility.Collapsed || lblFRDistance.Text == "")
                    FR = -9999;
                else
                    FR = (float)Convert.ToDouble(lblFRDistance.Text);

                float FCtr;
                if (imgSpeakerFrontCenter.Visibility == Visibility.Collapsed || lblFCtrDistance.Text == "")
                    FCtr = -9999;
                else
                    FCtr = (float)Convert.ToDouble(lblFCtrDistance.Text);

                float SL;
                if (imgSpeakerMiddleLeft.Visibility == Visibility.Collapsed || lblSLDistance.Text == "")
                    SL = -9999;
                else
                    SL = (float)Convert.ToDouble(lblSLDistance.Text);

                float SR;
                if (imgSpeakerMiddleRight.Visibility == Visibility.Collapsed || lblSRDistance.Text == "")
                    SR = -9999;
                else
                    SR = (float)Convert.ToDouble(lblSRDistance.Text);

                float RL;
                if (imgSpeakerBackLeft.Visibility == Visibility.Collapsed || lblRLDistance.Text == "")
                    RL = -9999;
                else
                    RL = (float)Convert.ToDouble(lblRLDistance.Text);

                float RR;
                if (imgSpeakerBackRight.Visibility == Visibility.Collapsed || lblRRDistance.Text == "")
                    RR = -9999;
                else
                    RR = (float)Convert.ToDouble(lblRRDistance.Text);




                // sender is passed on so SetSpeakerDelay can tell which distance to persist.
                SetSpeakerDelay(FL, FR, FCtr, SL, SR, RL, RR, sender);
            }
        }
        /// <summary>
        /// Converts a listed distance string into a feet-and-inches label and writes it to the feet
        /// TextBlock that belongs to the edited box.
        /// </summary>
        private void AssignFeetDistanceValue(object sender, TextChangedEventArgs e)
        {
            // Both dot and comma spellings are listed so the lookup works under either decimal
            // separator; "1" and "2" have no separator and appear once. For example "1,5" and
            // "1.5" both give 4'11". Text not in the list leaves FeetValue as set by the previous
            // call, so the label repeats the last converted value.
            switch (((TextBox)sender).Text)
            {
                case "0.7": FeetValue = "2'4\""; break;
                case "0.8": FeetValue = "2'8\""; break;
                case "0.9": FeetValue = "2'11\""; break;
                case "1": FeetValue = "3'3\""; break;
                case "1.1": FeetValue = "3'7\""; break;
                case "1.2": FeetValue = "3'11\""; break;
                case "1.3": FeetValue = "4'3\""; break;
                case "1.4": FeetValue = "4'7\""; break;
                case "1.5": FeetValue = "4'11\""; break;
                case "1.6": FeetValue = "5'3\""; break;
                case "1.7": FeetValue = "5'7\""; break;
                case "1.8": FeetValue = "5'11\""; break;
                case "1.9": FeetValue = "6'3\""; break;
                case "2": FeetValue = "6'7\""; break;
                case "2.1": FeetValue = "6'11\""; break;
                case "2.2": FeetValue = "7'3\""; break;
                case "2.3": FeetValue = "7'7\""; break;
                case "2.4": FeetValue = "7'10\""; break;
                case "0,7": FeetValue = "2'4\""; break;
                case "0,8": FeetValue = "2'8\""; break;
                case "0,9": FeetValue = "2'11\""; break;
                case "1,1": FeetValue = "3'7\""; break;
                case "1,2": FeetValue = "3'11\""; break;
                case "1,3": FeetValue = "4'3\""; break;
                case "1,4": FeetValue = "4'7\""; break;
                case "1,5": FeetValue = "4'11\""; break;
                case "1,6": FeetValue = "5'3\""; break;
                case "1,7": FeetValue = "5'7\""; break;
                case "1,8": FeetValue = "5'11\""; break;
                case "1,9": FeetValue = "6'3\""; break;
                case "2,1": FeetValue = "6'11\""; break;
                case "2,2": FeetValue = "7'3\""; break;
                case "2,3": FeetValue = "7'7\""; break;
                case "2,4": FeetValue = "7'10\""; break;
            }
            // The target label is chosen by the control's Name string, so renaming a distance
            // TextBox in the markup stops its feet label from updating.
            switch (((TextBox)sender).Name)
            {
                case "lblFLDistance": lblFLDistanceInFeet.Text = FeetValue; break;
                case "lblFRDistance": lblFRDistanceInFeet.Text = FeetValue; break;
                case "lblFCtrDistance": lblFCtrDistanceInFeet.Text = FeetValue; break;
                case "lblSLDistance": lblSLDistanceInFeet.Text = FeetValue; break;
                case "lblSRDistance": lblSRDistanceInFeet.Text = FeetValue; break;
                case "lblRLDistance": lblRLDistanceInFeet.Text = FeetValue; break;
                case "lblRRDistance": lblRRDistanceInFeet.Text = FeetValue; break;
            }
        }
        /// <summary>
        /// The delay update runs before the feet label, so a FormatException from TextChangeEvent
        /// leaves the feet label unchanged.
        /// </summary>
        private void lblFLDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChangeEvent(sender);
            AssignFeetDistanceValue(sender, e);
        }

        private void lblFRDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChangeEvent(sender);
            AssignFeetDistanceValue(sender, e);
        }

        private void lblFCtrDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChangeEvent(sender);
            AssignFeetDistanceValue(sender, e);
        }

        private void lblSLDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChangeEvent(sender);
            AssignFeetDistanceValue(sender, e);
        }

        private void lblSRDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChangeEvent(sender);
            AssignFeetDistanceValue(sender, e);
        }

        private void lblRLDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChangeEvent(sender);
            AssignFeetDistanceValue(sender, e);
        }

        private void lblRRDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChangeEvent(sender);
            AssignFeetDistanceValue(sender, e);
        }

        /// <summary>
        /// Level changes go straight to MeltazoCtrl with no loaded-page check and no registry
        /// write; the text must parse as a number in the current culture.
        /// </summary>
        private void lblFLLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.FrontLeftSpeakerLevel, Convert.ToDouble(lblFLLevel.Text));
        }

        private void lblFRLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.FrontRightSpeakerLevel, Convert.ToDouble(lblFRLevel.Text));
        }

        private void lblFCtrLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.FrontCenterSpeakerLevel, Convert.ToDouble(lblFCtrLevel.Text));
        }

        private void lblSLLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.SideLeftSpeakerLevel, Convert.ToDouble(lblSLLevel.Text));
        }

        private void lblSRLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.SideRightSpeakerLevel, Convert.ToDouble(lblSRLevel.Text));
        }

        private void lblRLLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.RearLeftSpeakerLevel, Convert.ToDouble(lblRLLevel.Text));
        }

        private void lblRRLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.RearRightSpeakerLevel, Convert.ToDouble(lblRRLevel.Text));
        }

        private void lblWooferLevel_TextChanged(object sender, TextChangedEventArgs e)
        {
            MeltazoCtrl.SetParamDouble(MeltazoControlID.SubWooferLevel, Convert.ToDouble(lblWooferLevel.Text));
        }

        private void cboxPick_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        /// <summary>
        /// Applies the preset picked in cboxPick to the speaker type chosen in cboxSelectSpeaker,
        /// whose Tag selects which of the two branches below runs.
        /// </summary>
        private void cboxPick_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tag must hold a boxed uint; a null selection or a Tag of any other type throws
            // before either branch is reached.
            ComboBoxItem tempItem = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;

            // This branch also refreshes the frequency slider after the preset is applied, which
            // the other branch does not do.
            if ((uint)tempItem.Tag == 0x80000000u)
            {
                if (cboxPick.Text != "")
                {
                    // While isFirstTimePickOver is true the selection is ignored, so a selection
                    // change at that point applies no preset.
                    if (isFirstTimePickOver == true)
                    {
                    }
                    else
                    {
                        // The chosen index is kept in a field because GetSource later uses it to
                        // find the headphone image file.
                        cboxSelectionInInteger = cboxPick.SelectedIndex;
                        // Any failure in this block, such as an index outside mSpkEnhancementList,
                        // is swallowed, leaving the preset and slider as they were.
                        try
                        {
                            // imageFile is copied as two bytes per element and decoded as UTF-16,
                            // so an element count of n yields n characters of path text.
                            byte[] imageFileBytes = new byte[mSpkEnhancementList[cboxSelectionInInteger].imageFile.Length * 2];
                            System.Buffer.BlockCopy(mSpkEnhancementList[cboxSelectionInInteger].imageFile, 0, imageFileBytes, 0, imageFileBytes.Length);
                            string imagelocation = System.Text.Encoding.Unicode.GetString(imageFileBytes);
                            // The padding NUL characters are trimmed from both ends so the
                            // remaining text can be parsed as a URI.
                            imagelocation = imagelocation.Trim(new char[] { '\0' });
                            try
                            {
                                // The path must be absolute; if it is malformed or cannot be
                                // loaded, the picture is cleared instead of showing the previous
                                // preset's image.
                                imgHeadphones.Source = new BitmapImage(new Uri(imagelocation, UriKind.Absolute));
                            }
                            catch
                            {
                                imgHeadphones.Source = null;
                            }
                            // The preset index is sent together with the tag value that selected
                            // this branch.
                            MeltazoCtrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, mSpkEnhancementList[cboxSelectionInInteger].SEPreset.index, 0x80000000u);
                            double val;
                            // When the bass frequency can be read, the slider takes that value and
                            // accepts input; when it cannot, the slider is set to zero and
                            // disabled.
                            if (MeltazoCtrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out val))
                            {
                                if (MeltazoCtrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out val))
                                {
                                    sliderFreq.Value = val;
                                }
                                sliderFreq.IsHitTestVisible = true;
                                sliderFreq.IsEnabled = true;
                            }
                            else
                            {
                                // Zeroing and disabling together keep the slider from showing or
                                // accepting a value that the preset does not provide.
                                sliderFreq.Value = 0;
                                sliderFreq.IsHitTestVisible = false;
                                sliderFreq.IsEnabled = false;
                            }
                        }
                        catch
                        {
                        }

                    }
                }
            }
            // Same path as above for the other tag value: image and preset are applied, but the
            // frequency slider is left untouched.
            if ((uint)tempItem.Tag == 0x3003u)
            {
                if (cboxPick.Text != "")
                {


                    if (isFirstTimePickOver == true)
                    {

                    }
                    else
                    {
                        cboxSelectionInInteger = cboxPick.SelectedIndex;
                        try
                        {
                            byte[] imageFileBytes = new byte[mSpkEnhancementList[cboxSelectionInInteger].imageFile.Length * 2];
                            System.Buffer.BlockCopy(mSpkEnhancementList[cboxSelectionInInteger].imageFile, 0, imageFileBytes, 0, imageFileBytes.Length);
                            string imagelocation = System.Text.Encoding.Unicode.GetString(imageFileBytes);
                            imagelocation = imagelocation.Trim(new char[] { '\0' });
                            try
                            {
                                imgHeadphones.Source = new BitmapImage(new Uri(imagelocation, UriKind.Absolute));
                            }
                            catch
                            {
                                imgHeadphones.Source = null;
                            }
                            // The preset is sent with this branch's own tag value.
                            MeltazoCtrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, mSpkEnhancementList[cboxSelectionInInteger].SEPreset.index, 0x3003u);

                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This will change the bitmap to source format.
        /// </summary>
        private BitmapSource GetSource()
        {
            // Builds a WPF frame from the GDI+ bitmap; on any exception a message box shows the
            // error and the method returns the previous _source, which may be null.
            try
            {
                IntPtr handle = IntPtr.Zero;

                try
                {
                    // The bitmap is loaded only once; after _bitmap is set, cboxSelectionInInteger
                    // is no longer read here, so later frames reuse that same bitmap.
                    if (_bitmap == null)
                    {
                        _bitmap = new System.Drawing.Bitmap(AppDomain.CurrentDomain.BaseDirectory + "//HeadphonesImages//" + Convert.ToString(arrayHeadphonesImage[cboxSelectionInInteger]));
                    }
                    // GetHbitmap creates a new GDI bitmap for the bitmap's current frame, which is
                    // why a fresh handle is made on each call.
                    handle = _bitmap.GetHbitmap();
                    _source = Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    // The GDI handle is released in finally, so a failing conversion does not leak
                    // a handle on each animation frame.
                    if (handle != IntPtr.Zero)
                        DeleteObject(handle);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            // _source is assigned only after a successful conversion, so a failure leaves it
            // unchanged.
            return _source;
        }
        /// <summary>
        /// The animator's frame event is not raised on the UI thread, so the image update is queued
        /// onto the page's dispatcher instead of touching controls here.
        /// </summary>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                         new FrameUpdatedEventHandler(FrameUpdatedCallBack));
        }
        /// <summary>
        /// Advances the animation and shows the new frame; it runs on the dispatcher thread queued
        /// by OnFrameChanged.
        /// </summary>
        private void FrameUpdatedCallBack()
        {
            // UpdateFrames moves animated bitmaps to their current frame, so the following
            // GetHbitmap call captures that frame.
            System.Drawing.ImageAnimator.UpdateFrames();

            // The outgoing frame is frozen before it is replaced, leaving it unchangeable while
            // the image may still hold it.
            if (_source != null)
                _source.Freeze();

            // The new frame comes from GetSource; if that fails, the older, now frozen, frame is
            // assigned again.
            _source = GetSource();

            imgHeadphones.Source = _source;

            // The page is invalidated so its layout and rendering pick up the new image source.
            this.InvalidateVisual();
        }
	}

}
