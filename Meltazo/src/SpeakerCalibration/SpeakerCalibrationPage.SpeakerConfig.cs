/*
 * Switches the speaker-setup page between surround, stereo, built-in, quadraphonic and headphone
 * layouts, and fills its controls from values read through MeltazoCtrl and the current-user
 * registry. The stereo and headphone layouts share one flow. They enumerate enhancement presets
 * into mSpkEnhancementList and decode each UTF-16 name into a cboxPick entry. They then restore
 * the preset index the device reports, or write 0 back when that read fails.
 * DisplaySelectedSpeaker hides every per-channel control and then shows those that match the Tag
 * of the item selected in cboxSelectSpeaker. The level and distance loaders write numbers into the
 * labels; the distance loader then reads those same label texts back to position the speaker
 * images, so it relies on them being current-culture number strings.
 */
namespace Meltazo
{
    using System; 
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Effects;
    using System.Windows.Controls;  
    using System.Windows.Media.Imaging;  
    using System.Globalization;
    using System.Text;
    using Microsoft.Win32; 
     

    public partial class SpeakerCalibrationPage : Page
    {
        /// <summary>
        /// Surround layout: hides the headphone picture and the preset picker and shows the three
        /// bass-management controls. It then calls GetBassManagement, so the checkboxes reflect
        /// device state as soon as they appear. The other layouts leave bass visibility to
        /// UpdateBassManagementVisibility instead.
        /// </summary>
        private void CallSurroundSpeaker()
        {    
            imgHeadphones.Visibility = Visibility.Hidden;
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");  
            // Rows 5 and 6 are the compact placement; the stereo and headphone layouts move the
            // same two controls to rows 6 and 11. For that reason every layout method sets both
            // rows rather than relying on the previous layout.
            Grid.SetRow(txtPick, 5);
            Grid.SetRow(cboxPick, 6);
            txtPick.Visibility = Visibility.Hidden;
            cboxPick.Visibility = Visibility.Hidden;
            txtBassManagement.Visibility = Visibility.Visible;
            ckBassRedirection.Visibility = Visibility.Visible;
            ckSubwooferGain.Visibility = Visibility.Visible;
            GetBassManagement();
        } 

        /// <summary>
        /// Stereo layout: rebuilds cboxPick from the presets enumerated with 12291 as the last
        /// argument, then selects and pictures the active preset. If GetSpkEnhancementList returns
        /// false, nothing after it runs and the picker is left cleared but visible.
        /// </summary>
        private void CallStereoSpeaker() 
        {
            // Cleared first because the loop below adds one entry per preset, and entries from an
            // earlier layout switch would otherwise remain in the list.
            cboxPick.Items.Clear();
            cboxPick.SelectedIndex = 0;
            imgHeadphones.Visibility = Visibility.Visible;
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");  
            Grid.SetRow(txtPick, 6);
            Grid.SetRow(cboxPick, 11);
            txtPick.Visibility = Visibility.Visible;
            cboxPick.Visibility = Visibility.Visible;
            UpdateBassManagementVisibility();
            // Everything below reads mSpkEnhancementList after this call, so the list the call
            // receives is treated as the current preset set.
            if (MeltazoCtrl.GetSpkEnhancementList(MeltazoControlID.SpkEnumSpkEnhancementPreset, mSpkEnhancementList, 12291u))
            {
                // With no presets, the picker, its caption and the picture are hidden. The method
                // returns before the index lookups, which would read element 0 of an empty list.
                if (mSpkEnhancementList.Count == 0)
                {
                    cboxPick.Visibility = Visibility.Hidden;
                    imgHeadphones.Visibility = Visibility.Hidden;
                    txtPick.Visibility = Visibility.Hidden;
                    return;
                }
                
                for (int count = 0; count < mSpkEnhancementList.Count; count++)
                {
                    // displayName has 2-byte elements, so Length * 2 is its size in bytes.
                    // BlockCopy moves the raw bytes, and Encoding.Unicode reads them as UTF-16
                    // little-endian. Example: a 32-element name holding "Music" followed by 27
                    // NULs gives 64 bytes, then a 32-char string, then "Music" after the trim.
                    byte[] buffer = new byte[mSpkEnhancementList[count].displayName.Length * 2];
                    System.Buffer.BlockCopy(mSpkEnhancementList[count].displayName, 0, buffer, 0, buffer.Length);
                    string displayName = System.Text.Encoding.Unicode.GetString(buffer);
                    // Trim strips NUL padding only at the two ends of the string; the headphone
                    // path instead cuts the name at its first NUL.
                    displayName = displayName.Trim(new char[] { '\0' });
                    // Each preset's SEPreset.speakerConfig is handed to AddComboBoxItem together
                    // with its decoded name, in list order.
                    AddComboBoxItem(cboxPick, mSpkEnhancementList[count].SEPreset.speakerConfig, displayName);
                }

                uint index;
                // The returned index is used both to look up mSpkEnhancementList and as
                // cboxPick.SelectedIndex. That relies on the picker holding the presets in the
                // same order as the list. The uint goes through Convert.ToInt32 for both uses.
                if (MeltazoCtrl.GetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 12291u, out index))
                {
                    // Show image and select the combo box
                    // Convert the Unicode encoded in buffer to Unicode and trim the EmptyNull Characters
                    byte[] buffer = new byte[mSpkEnhancementList[Convert.ToInt32(index)].imageFile.Length * 2];
                    // imageFile is decoded the same way as the names: its 2-byte elements become a
                    // UTF-16 string with NUL padding trimmed from both ends.
                    System.Buffer.BlockCopy(mSpkEnhancementList[Convert.ToInt32(index)].imageFile, 0, buffer, 0, buffer.Length);
                    string fileName = System.Text.Encoding.Unicode.GetString(buffer);
                    fileName = fileName.Trim(new char[] { '\0' });

                    try
                    {
                        // new Uri requires an absolute path or URI, so an empty or relative file
                        // name throws here. The catch turns that error, or any bitmap load
                        // failure, into an empty picture rather than letting the exception escape
                        // the layout switch.
                        imgHeadphones.Source = new BitmapImage(new Uri(fileName));
                    }
                    catch
                    {
                        imgHeadphones.Source = null;
                    }
                    
                    cboxPick.SelectedIndex = Convert.ToInt32(index);
                }
                else
                {
                    // When the stored index can't be read, preset 0 is written back with the same
                    // 12291 argument. The code below then pictures and selects entry 0 to match.
                    MeltazoCtrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0u, 12291u); 

                    // Convert the Unicode encoded in buffer to Unicode and trim the EmptyNull Characters
                    byte[] buffer = new byte[mSpkEnhancementList[0].imageFile.Length * 2];
                    System.Buffer.BlockCopy(mSpkEnhancementList[0].imageFile, 0, buffer, 0, buffer.Length);
                    string fileName = System.Text.Encoding.Unicode.GetString(buffer);
                    fileName = fileName.Trim(new char[] { '\0' });

                    try
                    {
                        imgHeadphones.Source = new BitmapImage(new Uri(fileName));
                    }
                    catch
                    {
                        imgHeadphones.Source = null;
                    }

                    // Entry 0 exists here because the empty-list case has already returned.
                    cboxPick.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Built-in layout: same placement and hiding as the quadraphonic layout, with bass-control
        /// visibility delegated to UpdateBassManagementVisibility. No preset list is read.
        /// </summary>
        private void CallBuiltInSpeaker() 
        {
            imgHeadphones.Visibility = Visibility.Hidden;
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");  
            Grid.SetRow(txtPick, 5);
            Grid.SetRow(cboxPick, 6);
            txtPick.Visibility = Visibility.Hidden;
            cboxPick.Visibility = Visibility.Hidden;
            UpdateBassManagementVisibility();
        }

        /// <summary>
        /// Quadraphonic layout: identical steps to the built-in layout; the presets and the picker
        /// play no part.
        /// </summary>
        private void CallQuadraphonicSpeaker() 
        {
            imgHeadphones.Visibility = Visibility.Hidden;
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");  
            Grid.SetRow(txtPick, 5);
            Grid.SetRow(cboxPick, 6);
            txtPick.Visibility = Visibility.Hidden;
            cboxPick.Visibility = Visibility.Hidden;
            UpdateBassManagementVisibility();
        }

        /// <summary>
        /// Headphone layout: same flow as the stereo layout, but it passes 2147483648 as the
        /// enumeration and preset argument and uses the headphone background. It also gates
        /// sliderFreq on whether a bass-frequency value can be read.
        /// </summary>
        private void CallHeadphone()     
        {
            cboxPick.Items.Clear();
            imgHeadphones.Visibility = Visibility.Visible;
            // Only this layout swaps the background to the headphone image; the other four set the
            // human image.
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHeadphone"); 
            Grid.SetRow(txtPick, 6);
            Grid.SetRow(cboxPick, 11);
            txtPick.Visibility = Visibility.Visible;  
            cboxPick.Visibility = Visibility.Visible;  
            UpdateBassManagementVisibility();
            // As in the stereo path, none of the code below runs when this call returns false.
            if (MeltazoCtrl.GetSpkEnhancementList(MeltazoControlID.SpkEnumSpkEnhancementPreset, mSpkEnhancementList, 2147483648u))
            {
                if (mSpkEnhancementList.Count == 0)
                {
                    cboxPick.Visibility = Visibility.Hidden;
                    imgHeadphones.Visibility = Visibility.Hidden;
                    txtPick.Visibility = Visibility.Hidden;
                    return;
                }
                
                for (int count = 0; count < mSpkEnhancementList.Count; count++)
                {
                    byte[] buffer = new byte[mSpkEnhancementList[count].displayName.Length * 2];
                    System.Buffer.BlockCopy(mSpkEnhancementList[count].displayName, 0, buffer, 0, buffer.Length);
                    string displayName = System.Text.Encoding.Unicode.GetString(buffer);
                    // Names are cut at the first NUL, so anything after it is dropped; a name with
                    // no NUL is kept whole. Example: "Movie\0\0x" becomes "Movie", where Trim
                    // would keep "Movie\0\0x" unchanged.
                    int end = displayName.IndexOf('\0');
                    if (end >= 0)
                    {
                        displayName = displayName.Substring(0, end);
                    }
                    AddComboBoxItem(cboxPick, mSpkEnhancementList[count].SEPreset.speakerConfig, displayName);
                }

                uint index;
                if (MeltazoCtrl.GetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 2147483648u, out index))
                {
                    // Show image and select the combo box
                    // Convert the Unicode encoded in buffer to Unicode and trim the EmptyNull Characters
                    byte[] buffer = new byte[mSpkEnhancementList[Convert.ToInt32(index)].imageFile.Length * 2];
                    System.Buffer.BlockCopy(mSpkEnhancementList[Convert.ToInt32(index)].imageFile, 0, buffer, 0, buffer.Length);
                    string fileName = System.Text.Encoding.Unicode.GetString(buffer);
                    fileName = fileName.Trim(new char[] { '\0' });
                    double dLevel;

                    // Only the success of this read is used. If THXBassFreqValue can be read,
                    // sliderFreq takes input; otherwise it is disabled and also excluded from hit
                    // testing. This check runs only when the stored preset index was read, so the
                    // fallback branch leaves the slider as it was.
                    if (MeltazoCtrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out dLevel))
                    {
                        sliderFreq.IsHitTestVisible = true;
                        sliderFreq.IsEnabled = true;
                    }
                    else
                    {
                        sliderFreq.IsHitTestVisible = false;
                        sliderFreq.IsEnabled = false;
                    }
                    
                    try
                    {
                        imgHeadphones.Source = new BitmapImage(new Uri(fileName));
                    }
                    catch
                    {
                        imgHeadphones.Source = null;
                    }

                    cboxPick.SelectedIndex = Convert.ToInt32(index);
                }
                else
                {
                    // Same fallback as the stereo path: preset 0 is written back under the
                    // headphone argument, and entry 0 is pictured and selected.
                    MeltazoCtrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0u, 2147483648u);
                    
                    // Convert the Unicode encoded in buffer to Unicode and trim the EmptyNull Characters
                    byte[] buffer = new byte[mSpkEnhancementList[0].imageFile.Length * 2];
                    System.Buffer.BlockCopy(mSpkEnhancementList[0].imageFile, 0, buffer, 0, buffer.Length);
                    string fileName = System.Text.Encoding.Unicode.GetString(buffer);
                    fileName = fileName.Trim(new char[] { '\0' });

                    try
                    {
                        imgHeadphones.Source = new BitmapImage(new Uri(fileName));
                    }
                    catch
                    {
                        imgHeadphones.Source = null;
                    }
                    
                    cboxPick.SelectedIndex = 0;
                }
            }  
        }

        private void cboxSelectSpeaker_TextChanged(object sender, TextChangedEventArgs e)
        { 
        }
  
        /// <summary>
        /// Hides every distance label, level label, speaker image, caption and ctSpeakers button
        /// first, so only the controls matched by the selected Tag end up visible. The branches
        /// below may overlap, which is harmless because they only ever set Visible.
        /// </summary>
        private void DisplaySelectedSpeaker()
        {
            lblFLDistance.Visibility = Visibility.Hidden;
            lblFRDistance.Visibility = Visibility.Hidden;
            lblFCtrDistance.Visibility = Visibility.Hidden;
            lblSLDistance.Visibility = Visibility.Hidden;
            lblSRDistance.Visibility = Visibility.Hidden;
            lblRLDistance.Visibility = Visibility.Hidden;
            lblRRDistance.Visibility = Visibility.Hidden;
            lblWooferDistance.Visibility = Visibility.Hidden;
            lblFLLevel.Visibility = Visibility.Hidden;
            lblFRLevel.Visibility = Visibility.Hidden;
            lblFCtrLevel.Visibility = Visibility.Hidden;
            lblSLLevel.Visibility = Visibility.Hidden;
            lblSRLevel.Visibility = Visibility.Hidden;
            lblRLLevel.Visibility = Visibility.Hidden;
            lblRRLevel.Visibility = Visibility.Hidden;
            lblWooferLevel.Visibility = Visibility.Hidden;
            imgSpeakerFrontLeft.Visibility = Visibility.Hidden;
            imgSpeakerFrontRight.Visibility = Visibility.Hidden;
            imgSpeakerFrontCenter.Visibility = Visibility.Hidden;
            imgSpeakerMiddleLeft.Visibility = Visibility.Hidden;
            imgSpeakerMiddleRight.Visibility = Visibility.Hidden;
            imgSpeakerBackLeft.Visibility = Visibility.Hidden;
            imgSpeakerBackRight.Visibility = Visibility.Hidden;
            imgWoofer.Visibility = Visibility.Hidden;
            lblTextFrontLeft.Visibility = Visibility.Hidden;
            lblTextFrontRight.Visibility = Visibility.Hidden;
            lblTextFrontCenter.Visibility = Visibility.Hidden;
            lblTextSideLeft.Visibility = Visibility.Hidden;
            lblTextSideRight.Visibility = Visibility.Hidden;
            lblTextRearLeft.Visibility = Visibility.Hidden;
            lblTextRearRight.Visibility = Visibility.Hidden;
            lblTextWoofer.Visibility = Visibility.Hidden;
            ctSpeakers.btnSpkFL.Visibility = Visibility.Hidden;
            ctSpeakers.btnSpkFR.Visibility = Visibility.Hidden;
            ctSpeakers.btnSpkCtr.Visibility = Visibility.Hidden;
            ctSpeakers.btnSpkSL.Visibility = Visibility.Hidden;
            ctSpeakers.btnSpkSR.Visibility = Visibility.Hidden;
            ctSpeakers.btnSpkRL.Visibility = Visibility.Hidden;
            ctSpeakers.btnSpkRR.Visibility = Visibility.Hidden;
            // btnSpkBC is hidden here, and no branch in this method makes it visible again.
            ctSpeakers.btnSpkBC.Visibility = Visibility.Hidden;
            ctSpeakers.btnSpkSub.Visibility = Visibility.Hidden;
            // SelectedItem is cast to ComboBoxItem and its Tag is unboxed as uint, so every item
            // in cboxSelectSpeaker must carry a boxed uint. A boxed int, or no selection, would
            // make the casts below throw.
            ComboBoxItem cbi = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;

            // Tag 2147483648 shows the front-left and front-right controls and swaps both front
            // images to the headphone-off artwork. The other branches never touch the image
            // Source.
            if ((uint)cbi.Tag == 2147483648u)
            {
                lblFLDistance.Visibility = Visibility.Visible;
                lblFRDistance.Visibility = Visibility.Visible;
                lblFLLevel.Visibility = Visibility.Visible;
                lblFRLevel.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkFL.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkFR.Visibility = Visibility.Visible;
                lblTextFrontLeft.Visibility = Visibility.Visible;
                lblTextFrontRight.Visibility = Visibility.Visible;
                imgSpeakerFrontLeft.Visibility = Visibility.Visible;
                imgSpeakerFrontRight.Visibility = Visibility.Visible;
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffNormal");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffNormal");
            }

            // Tag 1073741824 shows the same front pair of controls but keeps whatever images they
            // already had.
            if ((uint)cbi.Tag == 1073741824u)
            {
                lblFLDistance.Visibility = Visibility.Visible;
                lblFRDistance.Visibility = Visibility.Visible;
                lblFLLevel.Visibility = Visibility.Visible;
                lblFRLevel.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkFL.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkFR.Visibility = Visibility.Visible;
                lblTextFrontLeft.Visibility = Visibility.Visible;
                lblTextFrontRight.Visibility = Visibility.Visible;
                imgSpeakerFrontLeft.Visibility = Visibility.Visible;
                imgSpeakerFrontRight.Visibility = Visibility.Visible;
            }

            // From here, each branch asks ctSpeakers.HasSpeakerConfig whether the Tag includes one
            // channel flag and shows that channel's label pair, button, caption and image. These
            // checks are independent, so a Tag can light any mix of channels; the LF flag shows
            // the woofer controls.
            if (ctSpeakers.HasSpeakerConfig((uint)cbi.Tag, Definitions.HTMOS2_LSF_FL))
            {
                lblFLDistance.Visibility = Visibility.Visible;
                lblFLLevel.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkFL.Visibility = Visibility.Visible;
                lblTextFrontLeft.Visibility = Visibility.Visible;
                imgSpeakerFrontLeft.Visibility = Visibility.Visible;
            }

            if (ctSpeakers.HasSpeakerConfig((uint)cbi.Tag, Definitions.HTMOS2_LSF_FR))
            {
                lblFRDistance.Visibility = Visibility.Visible;
                lblFRLevel.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkFR.Visibility = Visibility.Visible;
                lblTextFrontRight.Visibility = Visibility.Visible;
                imgSpeakerFrontRight.Visibility = Visibility.Visible;
            }

            if (ctSpeakers.HasSpeakerConfig((uint)cbi.Tag, Definitions.HTMOS2_LSF_FC))
            {
                lblFCtrDistance.Visibility = Visibility.Visible;
                lblFCtrLevel.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkCtr.Visibility = Visibility.Visible;
                lblTextFrontCenter.Visibility = Visibility.Visible;
                imgSpeakerFrontCenter.Visibility = Visibility.Visible;
            }

            if (ctSpeakers.HasSpeakerConfig((uint)cbi.Tag, Definitions.HTMOS2_LSF_SL))
            {
                lblSLDistance.Visibility = Visibility.Visible;
                lblSLLevel.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkSL.Visibility = Visibility.Visible;
                lblTextSideLeft.Visibility = Visibility.Visible;
                imgSpeakerMiddleLeft.Visibility = Visibility.Visible;
            }

            if (ctSpeakers.HasSpeakerConfig((uint)cbi.Tag, Definitions.HTMOS2_LSF_SR))
            {
                lblSRDistance.Visibility = Visibility.Visible;
                lblSRLevel.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkSR.Visibility = Visibility.Visible;
                lblTextSideRight.Visibility = Visibility.Visible;
                imgSpeakerMiddleRight.Visibility = Visibility.Visible;
            }

            if (ctSpeakers.HasSpeakerConfig((uint)cbi.Tag, Definitions.HTMOS2_LSF_RL))
            {
                lblRLDistance.Visibility = Visibility.Visible;
                lblRLLevel.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkRL.Visibility = Visibility.Visible;
                lblTextRearLeft.Visibility = Visibility.Visible;
                imgSpeakerBackLeft.Visibility = Visibility.Visible;
            }

            if (ctSpeakers.HasSpeakerConfig((uint)cbi.Tag, Definitions.HTMOS2_LSF_RR))
            {
                lblRRDistance.Visibility = Visibility.Visible;
                lblRRLevel.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkRR.Visibility = Visibility.Visible;
                lblTextRearRight.Visibility = Visibility.Visible;
                imgSpeakerBackRight.Visibility = Visibility.Visible;
            }

            if (ctSpeakers.HasSpeakerConfig((uint)cbi.Tag, Definitions.HTMOS2_LSF_LF))
            {
                lblWooferDistance.Visibility = Visibility.Visible;
                lblWooferLevel.Visibility = Visibility.Visible;
                ctSpeakers.btnSpkSub.Visibility = Visibility.Visible;
                lblTextWoofer.Visibility = Visibility.Visible;
                imgWoofer.Visibility = Visibility.Visible;
            }  
        }

        /// <summary>
        /// Drag handler: acts only while isSpeakerCalibrationMode is set and the image holds mouse
        /// capture, which the code treats as the button being held down. sender must be an Image,
        /// or the casts throw.
        /// </summary>
        private void SpeakerImage_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isSpeakerCalibrationMode)
            {
                if (((Image)sender).IsMouseCaptured)  // mouse is down and captured    
                {
                // Get the mouse position relative to the window
                    System.Windows.Point p = e.GetPosition(null);

                    // Set the window coordinates to the mouse position
                    DragOffsetX = p.X - mouseClick.X;
                    // Offsets are measured in root-element coordinates (GetPosition(null)) from
                    // mouseClick, a field this handler reads but does not set. Example: click at
                    // (100, 200), pointer now at (112, 185), giving DragOffsetX 12 and DragOffsetY
                    // -15.
                    DragOffsetY = p.Y - mouseClick.Y;

                    // Get the current left and top of the image
                    canvasLeft = Canvas.GetLeft((Image)sender);
                    // The image's current Canvas position is stored in canvasLeft and canvasTop
                    // before the move, so AllocateSpeakerToNewLocation can read where the drag
                    // started from.
                    canvasTop = Canvas.GetTop((Image)sender); 

                    // The Y offset is passed before the X offset.
                    AllocateSpeakerToNewLocation(sender, e, DragOffsetY, DragOffsetX); 
                } 
            }
        }
        
        /// <summary>
        /// Fills each level label from the device as a double. A failed read falls back to
        /// m_dDefaultLevelValue for that channel only, so one missing parameter doesn't blank the
        /// others. GetAllSpeakerLevel fills the same labels but reads floats.
        /// </summary>
        public void GetDefaultSpeakerLevel()
        {
            double dLevel; 
            if (MeltazoCtrl.GetParamDouble(MeltazoControlID.FrontLeftSpeakerLevel, out dLevel))
            {
                lblFLLevel.Text = Convert.ToString(dLevel);
            }
            else
            {
                lblFLLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }
            if (MeltazoCtrl.GetParamDouble(MeltazoControlID.FrontRightSpeakerLevel, out dLevel))
            {
                lblFRLevel.Text = Convert.ToString(dLevel);
            }
            else
            {
                lblFRLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }
            if (MeltazoCtrl.GetParamDouble(MeltazoControlID.FrontCenterSpeakerLevel, out dLevel))
            {
                lblFCtrLevel.Text = Convert.ToString(dLevel);
            }
            else
            {
                lblFCtrLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }
            if (MeltazoCtrl.GetParamDouble(MeltazoControlID.SideLeftSpeakerLevel, out dLevel))
            {
                lblSLLevel.Text = Convert.ToString(dLevel);
            }
            else
            {
                lblSLLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }
            if (MeltazoCtrl.GetParamDouble(MeltazoControlID.SideRightSpeakerLevel, out dLevel))
            {
                lblSRLevel.Text = Convert.ToString(dLevel);
            }
            else
            {
                lblSRLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }
            if (MeltazoCtrl.GetParamDouble(MeltazoControlID.RearLeftSpeakerLevel, out dLevel))
            {
                lblRLLevel.Text = Convert.ToString(dLevel);
            }
            else
            {
                lblRLLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }
            if (MeltazoCtrl.GetParamDouble(MeltazoControlID.RearRightSpeakerLevel, out dLevel))
            {
                lblRRLevel.Text = Convert.ToString(dLevel);
            }
            else
            {
                lblRRLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }
            if (MeltazoCtrl.GetParamDouble(MeltazoControlID.SubWooferLevel, out dLevel))
            {
                lblWooferLevel.Text = Convert.ToString(dLevel);
            }
            else
            {
                lblWooferLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }
        }

        /// <summary>
        /// Syncs the two bass checkboxes with device flags. SpkSwfMgtEnable drives the redirection
        /// check and whether the gain checkbox can be used; SpkSwfBoostEnable drives the gain
        /// check. A failed read unchecks the matching box, and for the first flag
        /// ckSubwooferGain.IsEnabled keeps its previous state.
        /// </summary>
        public void GetBassManagement()
        {
            bool bEnabled;
            if (MeltazoCtrl.GetParamBool(MeltazoControlID.SpkSwfMgtEnable, out bEnabled))
            {
                if (bEnabled)
                {
                    ckBassRedirection.IsChecked = true;
                    ckSubwooferGain.IsEnabled = true;
                }
                else
                {
                    ckBassRedirection.IsChecked = false;
                    ckSubwooferGain.IsEnabled = false;
                }
            }
            else
              ckBassRedirection.IsChecked = false;
            
            if (MeltazoCtrl.GetParamBool(MeltazoControlID.SpkSwfBoostEnable, out bEnabled))
            {
                if (bEnabled)
                {
                    ckSubwooferGain.IsChecked = true;
                }
                else
                {
                    ckSubwooferGain.IsChecked = false;
                }
            }
            else
              ckSubwooferGain.IsChecked = false;  
        }
         
        /// <summary>
        /// Reads seven channel distances from current-user registry values named by the RegKey*
        /// fields, defaulting to m_dDefaultDistanceValue. Values are stored and parsed in invariant
        /// culture, then shown in the current culture; under a comma-decimal locale, a stored "3.5"
        /// appears as "3,5".
        /// </summary>
        public void GetAllSpeakerDistance()
        {
            string sPMFLDistanceCurrentUserValue = Double.Parse(MeltazoUtil.GetCurrentUserRegistryKey("", RegKeyFrontLeftDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture)),CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
            string sPMFRDistanceCurrentUserValue = Double.Parse(MeltazoUtil.GetCurrentUserRegistryKey("", RegKeyFrontRightDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture)),CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
            string sPMFCenterDistanceCurrentUserValue = Double.Parse(MeltazoUtil.GetCurrentUserRegistryKey("", RegKeyFrontCenterDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture)),CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
            string sPMSideLeftDistanceCurrentUserValue = Double.Parse(MeltazoUtil.GetCurrentUserRegistryKey("", RegKeySideLeftDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture)),CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
            string sPMSideRightDistanceCurrentUserValue = Double.Parse(MeltazoUtil.GetCurrentUserRegistryKey("", RegKeySideRightDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture)),CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
            string sPMRearLeftDistanceCurrentUserValue = Double.Parse(MeltazoUtil.GetCurrentUserRegistryKey("", RegKeyRearLeftDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture)),CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
            string sPMRearRightDistanceCurrentUserValue = Double.Parse(MeltazoUtil.GetCurrentUserRegistryKey("", RegKeyRearRightDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture)),CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);

            lblFLDistance.Text = sPMFLDistanceCurrentUserValue;
            lblFRDistance.Text = sPMFRDistanceCurrentUserValue;
            lblFCtrDistance.Text = sPMFCenterDistanceCurrentUserValue;
            lblSLDistance.Text = sPMSideLeftDistanceCurrentUserValue;
            lblSRDistance.Text = sPMSideRightDistanceCurrentUserValue;
            lblRLDistance.Text = sPMRearLeftDistanceCurrentUserValue;
            lblRRDistance.Text = sPMRearRightDistanceCurrentUserValue;

            // Position the speakers based on distance retrieved 
            double dOffsetPosition = (Convert.ToDouble(lblFLDistance.Text) - m_dMinDistance) / 0.1;
            imgSpeakerFrontLeft.SetValue(Canvas.TopProperty, FLMinTop - (dOffsetPosition * 3.0));
            imgSpeakerFrontLeft.SetValue(Canvas.LeftProperty, FLMinLeft - (dOffsetPosition * 2.0));

            dOffsetPosition = (Convert.ToDouble(lblFRDistance.Text) - m_dMinDistance) / 0.1;
            imgSpeakerFrontRight.SetValue(Canvas.TopProperty, FRMinTop - (dOffsetPosition * 3.0));
            // Front right mirrors front left: 3 up and 2 to the right per step.
            imgSpeakerFrontRight.SetValue(Canvas.LeftProperty, FRMinLeft + (dOffsetPosition * 2.0));

            dOffsetPosition = (Convert.ToDouble(lblFCtrDistance.Text) - m_dMinDistance) / 0.1;
            // The center speaker moves only vertically, 3 up per step; its Left is not touched.
            imgSpeakerFrontCenter.SetValue(Canvas.TopProperty, FCtrMinTop - (dOffsetPosition * 3.0));

            dOffsetPosition = (Convert.ToDouble(lblSLDistance.Text) - m_dMinDistance) / 0.1;
            // Side speakers move only horizontally, 5 per step, outward from their Min positions:
            // left for SL, right for SR.
            imgSpeakerMiddleLeft.SetValue(Canvas.LeftProperty, SLMinLeft - (dOffsetPosition * 5.0));

            dOffsetPosition = (Convert.ToDouble(lblSRDistance.Text) - m_dMinDistance) / 0.1;
            imgSpeakerMiddleRight.SetValue(Canvas.LeftProperty, SRMinLeft + (dOffsetPosition * 5.0));

            dOffsetPosition = (Convert.ToDouble(lblRLDistance.Text) - m_dMinDistance) / 0.1;
            // Rear speakers move down rather than up, 3 per step, and 2 outward per step: left for
            // RL, right for RR.
            imgSpeakerBackLeft.SetValue(Canvas.TopProperty, RLMinTop + (dOffsetPosition * 3.0));
            imgSpeakerBackLeft.SetValue(Canvas.LeftProperty, RLMinLeft - (dOffsetPosition * 2.0));
                 
            dOffsetPosition = (Convert.ToDouble(lblRRDistance.Text) - m_dMinDistance) / 0.1;
            imgSpeakerBackRight.SetValue(Canvas.TopProperty, RRMinTop + (dOffsetPosition * 3.0));
            imgSpeakerBackRight.SetValue(Canvas.LeftProperty, RRMinLeft + (dOffsetPosition * 2.0));
        } 
       
        /// <summary>
        /// Same fill as GetDefaultSpeakerLevel, but each level is read as a float and formatted
        /// with Convert.ToString in the current culture. Each channel falls back independently to
        /// m_dDefaultLevelValue when its read fails.
        /// </summary>
        public void GetAllSpeakerLevel()
        {
            float fPMFLLevelCurrentUserValue; 
            if (MeltazoCtrl.GetParamFloat(MeltazoControlID.FrontLeftSpeakerLevel, out fPMFLLevelCurrentUserValue))
            {
                lblFLLevel.Text = Convert.ToString(fPMFLLevelCurrentUserValue);
            }
            else
            {
                lblFLLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }

            float fPMFRLevelCurrentUserValue; 
            if (MeltazoCtrl.GetParamFloat(MeltazoControlID.FrontRightSpeakerLevel, out fPMFRLevelCurrentUserValue))
            {
                lblFRLevel.Text = Convert.ToString(fPMFRLevelCurrentUserValue);
            }
            else
            {
                lblFRLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }

            float fPMFCenterLevelCurrentUserValue; 
            if (MeltazoCtrl.GetParamFloat(MeltazoControlID.FrontCenterSpeakerLevel, out fPMFCenterLevelCurrentUserValue))
            {
                lblFCtrLevel.Text = Convert.ToString(fPMFCenterLevelCurrentUserValue);
            }
            else
            {
                lblFCtrLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }

            float fPMSideLeftLevelCurrentUserValue; 
            if (MeltazoCtrl.GetParamFloat(MeltazoControlID.SideLeftSpeakerLevel, out fPMSideLeftLevelCurrentUserValue))
            {
                lblSLLevel.Text = Convert.ToString(fPMSideLeftLevelCurrentUserValue);
            }
            else
            {
                lblSLLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }

            float fPMSideRightLevelCurrentUserValue; 
            if (MeltazoCtrl.GetParamFloat(MeltazoControlID.SideRightSpeakerLevel, out fPMSideRightLevelCurrentUserValue))
            {
                lblSRLevel.Text = Convert.ToString(fPMSideRightLevelCurrentUserValue);
            }
            else
            {
                lblSRLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }

            float fPMRearLeftLevelCurrentUserValue;
            if (MeltazoCtrl.GetParamFloat(MeltazoControlID.RearLeftSpeakerLevel, out fPMRearLeftLevelCurrentUserValue))
            {
                lblRLLevel.Text = Convert.ToString(fPMRearLeftLevelCurrentUserValue);
            }
            else
            {
                lblRLLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }

            float fPMRearRightLevelCurrentUserValue; 
            if (MeltazoCtrl.GetParamFloat(MeltazoControlID.RearRightSpeakerLevel, out fPMRearRightLevelCurrentUserValue))
            {
                lblRRLevel.Text = Convert.ToString(fPMRearRightLevelCurrentUserValue);
            }
            else
            {
                lblRRLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }

            float fPMWooferLevelCurrentUserValue; 
            if (MeltazoCtrl.GetParamFloat(MeltazoControlID.SubWooferLevel, out fPMWooferLevelCurrentUserValue))
            {
                lblWooferLevel.Text = Convert.ToString(fPMWooferLevelCurrentUserValue);
            }
            else
            {
                lblWooferLevel.Text = Convert.ToString(m_dDefaultLevelValue);
            }
        }
    }
}
