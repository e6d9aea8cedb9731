/*
 * A WPF dialog that edits the bass crossover frequency, the active speaker configuration and
 * speaker distance settings, reading and writing them through the MeltazoControl passed to its
 * constructor. On load it fills the configuration combo box from the control, selects the current
 * entry, loads the frequency slider under a guard flag, sets slider ranges, and then restores two
 * check boxes whose Checked handlers uncheck each other. Frequency, configuration, all-speaker
 * distance and check-box changes are written back at once with SetParam calls, so closing saves
 * nothing further. Distance sliders move speaker images and labels on a diagram by margins
 * computed from the offset above 0.7. Which speakers show or are enabled depends on the combo
 * text, the checked mode and two specific tags.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CTSoundCore;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using EQSpectrumAnalyzer;
using System.Windows.Media.Effects;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for CrossoverFrequencySetting.xaml
    /// </summary>
    public partial class CrossoverFrequencySetting : Window
    {
        /// <summary>
        /// Every read and write in the dialog goes through this control. It is assigned once in the
        /// constructor and used by all handlers from Window_Loaded on, so it must be non-null
        /// before the window loads.
        /// </summary>
        private MeltazoControl MeltazoCtrl = null;
        /// <summary>
        /// Raised only while UpdateCrossoverFreq assigns sliderFreq.Value. sliderFreq_ValueChanged
        /// checks it, so a value loaded from the control is not echoed back through SetFrequency as
        /// if the user had dragged the slider.
        /// </summary>
        private bool IsCrossoverFreqUpdating = false;
        /// <summary>
        /// Level sliders run from -20 to +20 around a default of 0 and move 1 per large change.
        /// These four values are applied alike to each of the seven per-speaker level sliders.
        /// </summary>
        private static double m_dMaxLevel = 20.0;
        private static double m_dMinLevel = -20.0;
        private static double m_dDefaultLevelValue = 0.0;
        private static double m_dLevelLargeChange = 1.0;
        /// <summary>
        /// Distance range shared by the all-speaker slider and the seven per-speaker distance
        /// sliders: 0.7 to 2.4, default 0.7, large step 0.1. The default is also the zero point of
        /// every layout formula below, so at 0.7 each speaker image sits at its base margin;
        /// changing it shifts the whole diagram.
        /// </summary>
        private static double m_dMinDistance = 0.7;
        private static double m_dMaxDistance = 2.4;
        private static double m_dDefaultDistanceValue = 0.7;
        private static double m_dDistanceLargeChange = 0.1;
        /// <summary>
        /// Folder and file names joined to the application base directory in
        /// cboxSelectSpeaker_TextChanged to build the INI path
        /// BaseDirectory\DeviceType\DeviceType.dat.
        /// </summary>
        private static string m_strFolderName = "DeviceType";
        private static string m_strFileName = "DeviceType.dat";
        /// <summary>
        /// Holds the second comma-separated field of each device entry, index-aligned with
        /// cboxPick.Items, so the play button can take the entry at cboxPick.SelectedIndex. Both
        /// collections are cleared together before they are refilled.
        /// </summary>
        private ArrayList arrayFileName = new ArrayList();

        public CrossoverFrequencySetting(MeltazoControl malCtrl)
        {
            // InitializeComponent creates the named XAML elements first; the control reference is
            // only stored here and not read until Window_Loaded.
            this.InitializeComponent();
            this.MeltazoCtrl = malCtrl;
        }

        private void gridDragMove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a single click starts a drag; a double click arrives with ClickCount 2 and is
            // ignored.
            if (e.ClickCount <= 1)
            {
                this.DragWindow(sender, e);
            }
        }

        void DragWindow(object sender, MouseButtonEventArgs e)
        {
            // WPF's DragMove runs only while the left mouse button is down, which holds here
            // because the only caller is the left-button-down handler.
            DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Order matters: the speaker list and crossover frequency load first, then slider
            // ranges, and only then the check boxes. Setting IsChecked raises Checked or
            // Unchecked, and those handlers read slider values and the selected speaker item, so
            // both must already be in place.
            this.InitDialogSetting();
            bool bAllEnable;
            bool bIndividualEnable = false;

            // These two flags are the values the Checked and Unchecked handlers below store with
            // SetParamBool, so the dialog reopens in the mode last chosen.
            this.MeltazoCtrl.GetParamBool(MeltazoControlID.THXAllSpeakerDistanceCheckBox, out bAllEnable);
            this.MeltazoCtrl.GetParamBool(MeltazoControlID.THXIndividualSpeakerDistanceCheckBox, out bIndividualEnable);

            //This is the Main Speaker Setup Window Slider initialization
            InitializeComponentAllSliderForSpeakerSetup();

            // If both stored flags are true, the second assignment wins: checking Individual runs
            // its Checked handler, which unchecks All and stores All as false.
            this.ckControlForAllSpeaker.IsChecked = bAllEnable;
            this.ckControlForIndividualSpeaker.IsChecked = bIndividualEnable;
        }

        private void InitializeComponentAllSliderForSpeakerSetup()
        {
            // Only the all-speaker slider gets its Value from the control here, through
            // GetControlForAllSpeaker; the per-speaker distance and level sliders keep whatever
            // Value they already hold.
            this.CTSliderControlForAllSpeaker.MaxValue = m_dMaxDistance;
            this.CTSliderControlForAllSpeaker.MinValue = m_dMinDistance;
            this.CTSliderControlForAllSpeaker.DefaultValue = m_dDefaultDistanceValue;
            this.CTSliderControlForAllSpeaker.Value = this.GetControlForAllSpeaker();
            this.CTSliderControlForAllSpeaker.MainSlider.LargeChange = m_dDistanceLargeChange;

            // The seven level sliders receive the shared -20 to +20 range, default 0 and step 1.
            this.CTSliderFrontLeftLevel.MaxValue = m_dMaxLevel;
            this.CTSliderFrontLeftLevel.MinValue = m_dMinLevel;
            this.CTSliderFrontLeftLevel.DefaultValue = m_dDefaultLevelValue;
            this.CTSliderFrontLeftLevel.MainSlider.LargeChange = m_dLevelLargeChange;

            this.CTSliderFrontRightLevel.MaxValue = m_dMaxLevel;
            this.CTSliderFrontRightLevel.MinValue = m_dMinLevel;
            this.CTSliderFrontRightLevel.DefaultValue = m_dDefaultLevelValue;
            this.CTSliderFrontRightLevel.MainSlider.LargeChange = m_dLevelLargeChange;

            this.CTSliderFrontCenterLevel.MaxValue = m_dMaxLevel;
            this.CTSliderFrontCenterLevel.MinValue = m_dMinLevel;
            this.CTSliderFrontCenterLevel.DefaultValue = m_dDefaultLevelValue;
            this.CTSliderFrontCenterLevel.MainSlider.LargeChange = m_dLevelLargeChange;

            this.CTSliderMiddleLeftLevel.MaxValue = m_dMaxLevel;
            this.CTSliderMiddleLeftLevel.MinValue = m_dMinLevel;
            this.CTSliderMiddleLeftLevel.DefaultValue = m_dDefaultLevelValue;
            this.CTSliderMiddleLeftLevel.MainSlider.LargeChange = m_dLevelLargeChange;

            this.CTSliderMiddleRightLevel.MaxValue = m_dMaxLevel;
            this.CTSliderMiddleRightLevel.MinValue = m_dMinLevel;
            this.CTSliderMiddleRightLevel.DefaultValue = m_dDefaultLevelValue;
            this.CTSliderMiddleRightLevel.MainSlider.LargeChange = m_dLevelLargeChange;

            this.CTSliderBackLeftLevel.MaxValue = m_dMaxLevel;
            this.CTSliderBackLeftLevel.MinValue = m_dMinLevel;
            this.CTSliderBackLeftLevel.DefaultValue = m_dDefaultLevelValue;
            this.CTSliderBackLeftLevel.MainSlider.LargeChange = m_dLevelLargeChange;

            this.CTSliderBackRightLevel.MaxValue = m_dMaxLevel;
            this.CTSliderBackRightLevel.MinValue = m_dMinLevel;
            this.CTSliderBackRightLevel.DefaultValue = m_dDefaultLevelValue;
            this.CTSliderBackRightLevel.MainSlider.LargeChange = m_dLevelLargeChange;

            // The seven per-speaker distance sliders use the same range as the all-speaker slider,
            // so a layout drawn from either mode uses the same 0.7 to 2.4 span.
            this.CTSliderFrontLeft.MaxValue = m_dMaxDistance;
            this.CTSliderFrontLeft.MinValue = m_dMinDistance;
            this.CTSliderFrontLeft.DefaultValue = m_dDefaultDistanceValue;
            this.CTSliderFrontLeft.MainSlider.LargeChange = m_dDistanceLargeChange;

            this.CTSliderFrontRight.MaxValue = m_dMaxDistance;
            this.CTSliderFrontRight.MinValue = m_dMinDistance;
            this.CTSliderFrontRight.DefaultValue = m_dDefaultDistanceValue;
            this.CTSliderFrontRight.MainSlider.LargeChange = m_dDistanceLargeChange;

            this.CTSliderFrontCenter.MaxValue = m_dMaxDistance;
            this.CTSliderFrontCenter.MinValue = m_dMinDistance;
            this.CTSliderFrontCenter.DefaultValue = m_dDefaultDistanceValue;
            this.CTSliderFrontCenter.MainSlider.LargeChange = m_dDistanceLargeChange;

            this.CTSliderMiddleLeft.MaxValue = m_dMaxDistance;
            this.CTSliderMiddleLeft.MinValue = m_dMinDistance;
            this.CTSliderMiddleLeft.DefaultValue = m_dDefaultDistanceValue;
            this.CTSliderMiddleLeft.MainSlider.LargeChange = m_dDistanceLargeChange;

            this.CTSliderMiddleRight.MaxValue = m_dMaxDistance;
            this.CTSliderMiddleRight.MinValue = m_dMinDistance;
            this.CTSliderMiddleRight.DefaultValue = m_dDefaultDistanceValue;
            this.CTSliderMiddleRight.MainSlider.LargeChange = m_dDistanceLargeChange;

            this.CTSliderBackLeft.MaxValue = m_dMaxDistance;
            this.CTSliderBackLeft.MinValue = m_dMinDistance;
            this.CTSliderBackLeft.DefaultValue = m_dDefaultDistanceValue;
            this.CTSliderBackLeft.MainSlider.LargeChange = m_dDistanceLargeChange;

            this.CTSliderBackRight.MaxValue = m_dMaxDistance;
            this.CTSliderBackRight.MinValue = m_dMinDistance;
            this.CTSliderBackRight.DefaultValue = m_dDefaultDistanceValue;
            this.CTSliderBackRight.MainSlider.LargeChange = m_dDistanceLargeChange;

            // Every value label starts collapsed; the MouseEnter handlers show a label only while
            // its slider is hovered, and MouseLeave hides it again.
            this.CTSliderControlForAllSpeaker.ValueLabel.Visibility = Visibility.Collapsed;
            this.CTSliderFrontLeft.ValueLabel.Visibility = Visibility.Collapsed;
            this.CTSliderFrontRight.ValueLabel.Visibility = Visibility.Collapsed;
            this.CTSliderFrontCenter.ValueLabel.Visibility = Visibility.Collapsed;
            this.CTSliderMiddleLeft.ValueLabel.Visibility = Visibility.Collapsed;
            this.CTSliderMiddleRight.ValueLabel.Visibility = Visibility.Collapsed;
            this.CTSliderBackLeft.ValueLabel.Visibility = Visibility.Collapsed;
            this.CTSliderBackRight.ValueLabel.Visibility = Visibility.Collapsed;
            CTSliderFrontLeftLevel.ValueLabel.Visibility = Visibility.Collapsed;
            CTSliderFrontRightLevel.ValueLabel.Visibility = Visibility.Collapsed;
            CTSliderFrontCenterLevel.ValueLabel.Visibility = Visibility.Collapsed;
            CTSliderMiddleLeftLevel.ValueLabel.Visibility = Visibility.Collapsed;
            CTSliderMiddleRightLevel.ValueLabel.Visibility = Visibility.Collapsed;
            CTSliderBackLeftLevel.ValueLabel.Visibility = Visibility.Collapsed;
            CTSliderBackRightLevel.ValueLabel.Visibility = Visibility.Collapsed;
        }

        private void InitDialogSetting()
        {
            // The combo box must be filled and selected before UpdateCrossoverFreq, which reads
            // the selected item to decide whether to disable sliderFreq.
            this.UpdateSpkConfigList();
            UpdateCrossoverFreq();
        }


        private void UpdateCrossoverFreq()
        {
            // Raised before any assignment to sliderFreq.Value, so ValueChanged events fired
            // during the load do not write back to the control.
            this.IsCrossoverFreqUpdating = true;

            // With the THXBassEnable feature available, the slider is configured from the
            // THXBassFreqValue parameter and loaded with the current frequency (0 if the read
            // fails); otherwise it is parked at its MinValue.
            if (MeltazoUtil.ValidateFeature(MeltazoControlID.THXBassEnable))
            {
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXBassFreqValue, this.sliderFreq);
                this.sliderFreq.Value = this.GetFrequency();
            }
            else
            {
                this.sliderFreq.Value = this.sliderFreq.MinValue;
            }
            // Runs in both branches, after the slider already holds its value.
            MeltazoUtil.UpdateFeatureValue(MeltazoControlID.THXBassEnable, this.sliderFreq);

            // disable slider if child device
            if (this.cboxSelectSpeaker.Items.Count > 0 && this.cboxSelectSpeaker.SelectedIndex >= 0)
            {
                // Needs a selection; the Tag is the speaker mask boxed as UInt32 by
                // AddComboBoxItem. When IsBuiltInSpeakers reports true for it, the frequency
                // slider is disabled.
                ComboBoxItem curConfigItem = (ComboBoxItem)this.cboxSelectSpeaker.SelectedItem;
                if (MeltazoUtil.IsBuiltInSpeakers((UInt32)curConfigItem.Tag))
                {
                    this.sliderFreq.IsEnabled = false;
                }
            }

            // Lowered once the loaded value is in place, so later user drags reach SetFrequency.
            this.IsCrossoverFreqUpdating = false;
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // No save step is needed on close: each setting handled here was already sent with a
            // SetParam call as it changed.
            this.Close();
        }

        private void cboxSelectSpeaker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 0 is the no-config result of GetCurrentSpeakerConfig (no selection, null item or
            // failed cast) and is also the tag of each fallback test item, so none of those is
            // written to SpkConfig.
            UInt32 uiNewSpkConfig = this.GetCurrentSpeakerConfig();
            if (uiNewSpkConfig != 0)
            {
                this.MeltazoCtrl.SetParamInt(MeltazoControlID.SpkConfig, uiNewSpkConfig);
            }

            // Refreshes unconditionally so the frequency slider and its enabled state follow the
            // newly selected item, whether or not a config was written.
            this.UpdateCrossoverFreq();
        }

        private UInt32 GetCurrentSpeakerConfig()
        {
            // Returns the selected item's UInt32 tag, or 0 for no selection (index -1), a null
            // SelectedItem, or an exception during the cast. Unboxing Tag needs it to be exactly
            // UInt32, which AddComboBoxItem ensures for the items it adds.
            if (this.cboxSelectSpeaker.SelectedIndex >= 0)
            {
                try
                {
                    ComboBoxItem curConfigItem = (ComboBoxItem)this.cboxSelectSpeaker.SelectedItem;
                    if (curConfigItem != null)
                    {
                        return ((UInt32)curConfigItem.Tag);
                    }

                    return 0;
                }
                catch
                {
                    // Any exception is swallowed and logged as a debug line, and 0 makes the
                    // caller skip the write.
                    Util.PrintDebug("Error: Speaker Configuration Selection Changed");
                    return 0;
                }
            }

            return 0;
        }

        private void sliderFreq_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Ignored while UpdateCrossoverFreq is loading; otherwise each change goes straight to
            // the control.
            if (!this.IsCrossoverFreqUpdating)
            {
                this.SetFrequency(this.sliderFreq.Value);
            }
        }

        private double GetFrequency()
        {
            double bassManagementFreq = 0;
            // A failed read yields 0, whatever the out parameter was left holding.
            if (!this.MeltazoCtrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out bassManagementFreq))
            {
                bassManagementFreq = 0;
            }

            return bassManagementFreq;
        }

        private double GetControlForAllSpeaker()
        {
            double dControlForAllSpeaker = 0;
            // A failed read yields 0, which lies below the 0.7 minimum of the distance range the
            // result is loaded into.
            if (!this.MeltazoCtrl.GetParamDouble(MeltazoControlID.THXControlForAllSpeaker, out dControlForAllSpeaker))
            {
                dControlForAllSpeaker = 0;
            }

            return dControlForAllSpeaker;
        }

        private void SetFrequency(double dFrequency)
        {
            // Sole write point for the crossover frequency, reached only from
            // sliderFreq_ValueChanged.
            this.MeltazoCtrl.SetParamDouble(MeltazoControlID.THXBassFreqValue, dFrequency);
        }

        private void SelectCurrentSpkConfig()
        {
            UInt32 uiCurSpkConfig;
            // Linear search for the first item whose tag equals the stored SpkConfig; with
            // duplicate tags, such as the seven test items all tagged 0, the earliest wins. If the
            // read fails or nothing matches, the selection stays at -1 as UpdateSpkConfigList left
            // it.
            if (this.MeltazoCtrl.GetParamInt(MeltazoControlID.SpkConfig, out uiCurSpkConfig))
            {
                for (int i = 0; i < cboxSelectSpeaker.Items.Count; i++)
                {
                    // Every item is a ComboBoxItem built by AddComboBoxItem after the list was
                    // cleared, so the as-cast yields an item whose Tag unboxes as UInt32.
                    if ((UInt32)((cboxSelectSpeaker.Items[i] as ComboBoxItem).Tag) == uiCurSpkConfig)
                    {
                        cboxSelectSpeaker.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        private void AddComboBoxItem(ComboBox AComboBox, UInt32 ASpkConfigID, string AContent)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Foreground = MeltazoUtil.GetComboboxTextColor();
            item.Content = AContent;
            // The UInt32 parameter makes even a literal 0 box as UInt32, which keeps the (UInt32)
            // unboxing casts elsewhere valid; a boxed int would make them throw
            // InvalidCastException.
            item.Tag = ASpkConfigID;
            AComboBox.Items.Add(item);
        }

        private void UpdateSpkConfigList()
        {
            // Rebuilds the list from scratch: selection reset to -1, items cleared, then filled
            // from SpkEnumSpkConfig.
            this.cboxSelectSpeaker.SelectedIndex = -1;
            this.cboxSelectSpeaker.Items.Clear();

            //get latest speaker config list
            List<_stEnumSpeakerConfigData> SpkConfigList = new List<_stEnumSpeakerConfigData>();
            // Each entry's speakerMask is both the tag and, through GetSpeakerConfigStr, the
            // display text; masks with an empty text are dropped. Other handlers compare that text
            // to literal strings such as "5.1 Surround".
            if (this.MeltazoCtrl.GetSpkConfigList(MeltazoControlID.SpkEnumSpkConfig, SpkConfigList))
            {
                for (int i = 0; i < SpkConfigList.Count; i++)
                {
                    string strContent = MeltazoUtil.GetSpeakerConfigStr(SpkConfigList[i].speakerMask);
                    if (strContent != "")
                    {
                        AddComboBoxItem(this.cboxSelectSpeaker, SpkConfigList[i].speakerMask, strContent);
                    }
                }
            }
            else if (MeltazoUtil.IsInternalTest())
            {
                // Fallback used only when enumeration fails and the internal-test check passes.
                // All seven items carry tag 0, so choosing one leaves the control's SpkConfig
                // unchanged because cboxSelectSpeaker_SelectionChanged skips 0.
                AddComboBoxItem(this.cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStrBuildInSpeakers"));
                AddComboBoxItem(this.cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStrHeadphones"));
                AddComboBoxItem(this.cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStrSpeakers"));
                AddComboBoxItem(this.cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStrStereo"));
                AddComboBoxItem(this.cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStrQuadraphonic"));
                AddComboBoxItem(this.cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStr51Surround"));
                AddComboBoxItem(this.cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStr71Surround"));
            }

            // set selection to current config
            if (cboxSelectSpeaker.Items.Count > 0)
            {
                // With at least one item the box is enabled and the current config preselected;
                // with none it is disabled and left unselected.
                this.cboxSelectSpeaker.IsEnabled = true;
                this.SelectCurrentSpkConfig();
            }
            else
            {
                // empty list
                this.cboxSelectSpeaker.IsEnabled = false;
            }
        }

        //Control For All Speaker value changed event handler
        private void CTSliderControlForAllSpeaker_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Stores the shared distance on every change, then redraws.
            this.MeltazoCtrl.SetParamDouble(MeltazoControlID.THXControlForAllSpeaker, this.CTSliderControlForAllSpeaker.Value);

            // In All mode every speaker image and label moves to this one value; in Individual
            // mode the per-speaker sliders are redrawn instead; with neither checked nothing
            // moves.
            RetrieveSpeakerPosition();
        }

        //Front Left SLider Value changed event handler
        private void CTSliderFrontLeft_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //Speaker layout changeds
            imgSpeakerFrontLeft.Margin = new Thickness(0, 90 - (CTSliderFrontLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 160 + (CTSliderFrontLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0);
            // Both margins use offset = (Value - 0.7) / 0.1 * 10 / 2.9, about 3.45 units per 0.1
            // step. At 2.4 there are 17 steps, 170 / 2.9 ≈ 58.6, so the image gets top 90 - 58.6 ≈
            // 31.4 and right 160 + 58.6 ≈ 218.6, and the label gets left 115 - 58.6 ≈ 56.4 and
            // bottom 170 + 58.6 ≈ 228.6. The same formulas appear in RetrieveSpeakerPosition and
            // must change with these.
            lblFrontLeft.Margin = new Thickness(115 - (CTSliderFrontLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0, 170 + (CTSliderFrontLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);

            // Content receives the raw double with no formatting.
            lblFrontLeft.Content = CTSliderFrontLeft.Value;
        }

        //Front Right Slider Value changed event handler
        private void CTSliderFrontRight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //Speaker layout changeds
            imgSpeakerFrontRight.Margin = new Thickness(160 + (CTSliderFrontRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 90 - (CTSliderFrontRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0);
            // Mirrors front left with the same offset: the image's left margin grows as 160 +
            // offset while its top shrinks as 90 - offset. At the default 0.7 the offset is 0, so
            // the image sits at left 160, top 90.
            lblFrontRight.Margin = new Thickness(165 + (CTSliderFrontRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0, 170 + (CTSliderFrontRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);

            lblFrontRight.Content = CTSliderFrontRight.Value;
        }

        //Front Center Slider Value changed event handler
        private void CTSliderFrontCenter_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //Speaker layout changeds
            imgSpeakerFrontCenter.Margin = new Thickness(0, 74 - (CTSliderFrontCenter.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2, 0, 0);
            // Center uses divisor 2 instead of 2.9, so 5 units per 0.1 step and vertical movement
            // only. At 2.4: 170 / 2 = 85, giving an image top margin of 74 - 85 = -11 and a label
            // bottom of 180 + 85 = 265, with the label's left fixed at 140.
            lblFrontCenter.Margin = new Thickness(140, 0, 0, 180 + (CTSliderFrontCenter.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2);

            lblFrontCenter.Content = CTSliderFrontCenter.Value;
        }

        //Middle Left Slider Value changed event handler
        private void CTSliderMiddleLeft_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //Speaker layout changeds
            imgSpeakerMiddleLeft.Margin = new Thickness(74 - (CTSliderMiddleLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2, 0, 0, 0);
            // Middle left moves horizontally only, also with divisor 2. At 2.4 the image's left
            // margin is 74 - 85 = -11 and the label's left is 100 - 85 = 15, with the label's
            // bottom fixed at 140.
            lblMiddleLeft.Margin = new Thickness(100 - (CTSliderMiddleLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2, 0, 0, 140);

            lblMiddleLeft.Content = CTSliderMiddleLeft.Value;
        }

        //Middle Right Slider Value changed event handler
        private void CTSliderMiddleRight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //Speaker layout changeds
            imgSpeakerMiddleRight.Margin = new Thickness(0, 0, 74 - (CTSliderMiddleRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2, 0);
            // Mirror of middle left: the image's right margin shrinks as 74 - offset and the
            // label's left grows as 180 + offset.
            lblMiddleRight.Margin = new Thickness(180 + (CTSliderMiddleRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2, 0, 0, 140);

            lblMiddleRight.Content = CTSliderMiddleRight.Value;
        }

        //Back Left Slider Value changed event handler
        private void CTSliderBackLeft_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //Speaker layout changeds
            imgSpeakerBackLeft.Margin = new Thickness(0, 0, 160 + (CTSliderBackLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 90 - (CTSliderBackLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);
            // Back left uses divisor 2.9 again: the image's right margin grows and its bottom
            // shrinks by the offset, and both label margins are 110 - offset. At 1.0: 3 steps, 30
            // / 2.9 ≈ 10.3, so the label sits at left and bottom ≈ 99.7.
            lblBackLeft.Margin = new Thickness(110 - (CTSliderBackLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0, 110 - (CTSliderBackLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);

            lblBackLeft.Content = CTSliderBackLeft.Value;
        }

        //Back Right Slider Value changed event handler
        private void CTSliderBackRight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //Speaker layout changeds
            imgSpeakerBackRight.Margin = new Thickness(160 + (CTSliderBackRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0, 90 - (CTSliderBackRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);
            // Back right: the image's left is 160 + offset and its bottom 90 - offset; the label's
            // left is 170 + offset and its bottom 110 - offset.
            lblBackRight.Margin = new Thickness(170 + (CTSliderBackRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0, 110 - (CTSliderBackRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);

            lblBackRight.Content = CTSliderBackRight.Value;
        }

        //Retrive Speaker Position after changing Speaker distance control method
        private void RetrieveSpeakerPosition()
        {
            // Recomputes all seven image and label margins with the same formulas as the
            // per-slider handlers. The two checks are independent: if both boxes were checked, the
            // Individual block runs last and its positions win. The (bool) casts require IsChecked
            // to be non-null.
            double Value;

            //If "Control for All Speaker is checked
            if ((bool)this.ckControlForAllSpeaker.IsChecked)
            {
                // All mode: one value drives every speaker, and each label shows that shared
                // value.
                Value = this.CTSliderControlForAllSpeaker.Value;
                imgSpeakerFrontLeft.Margin = new Thickness(0, 90 - (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 160 + (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0);
                imgSpeakerFrontRight.Margin = new Thickness(160 + (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 90 - (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0);
                imgSpeakerFrontCenter.Margin = new Thickness(0, 74 - (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2, 0, 0);
                imgSpeakerMiddleLeft.Margin = new Thickness(74 - (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2, 0, 0, 0);
                imgSpeakerMiddleRight.Margin = new Thickness(0, 0, 74 - (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2, 0);
                imgSpeakerBackLeft.Margin = new Thickness(0, 0, 160 + (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 90 - (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);
                imgSpeakerBackRight.Margin = new Thickness(160 + (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0, 90 - (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);

                lblFrontLeft.Margin = new Thickness(115 - (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0, 170 + (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);
                lblFrontLeft.Content = Value;

                lblFrontRight.Margin = new Thickness(165 + (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0, 170 + (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);
                lblFrontRight.Content = Value;

                lblFrontCenter.Margin = new Thickness(140, 0, 0, 180 + (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2);
                lblFrontCenter.Content = Value;

                lblMiddleLeft.Margin = new Thickness(100 - (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2, 0, 0, 140);
                lblMiddleLeft.Content = Value;

                lblMiddleRight.Margin = new Thickness(180 + (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2, 0, 0, 140);
                lblMiddleRight.Content = Value;

                lblBackLeft.Margin = new Thickness(110 - (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0, 110 - (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);
                lblBackLeft.Content = Value;

                lblBackRight.Margin = new Thickness(170 + (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0, 110 - (Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);
                lblBackRight.Content = Value;
            }

            //If "Individual Speaker Checked"
            if ((bool)this.ckControlForIndividualSpeaker.IsChecked)
            {
                // Individual mode: each speaker reads its own distance slider.
                imgSpeakerFrontLeft.Margin = new Thickness(0, 90 - (CTSliderFrontLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 160 + (CTSliderFrontLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0);
                imgSpeakerFrontRight.Margin = new Thickness(160 + (CTSliderFrontRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 90 - (CTSliderFrontRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0);
                imgSpeakerFrontCenter.Margin = new Thickness(0, 74 - (CTSliderFrontCenter.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2, 0, 0);
                imgSpeakerMiddleLeft.Margin = new Thickness(74 - (CTSliderMiddleLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2, 0, 0, 0);
                imgSpeakerMiddleRight.Margin = new Thickness(0, 0, 74 - (CTSliderMiddleRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2, 0);
                imgSpeakerBackLeft.Margin = new Thickness(0, 0, 160 + (CTSliderBackLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 90 - (CTSliderBackLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);
                imgSpeakerBackRight.Margin = new Thickness(160 + (CTSliderBackRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0, 90 - (CTSliderBackRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);

                lblFrontLeft.Margin = new Thickness(115 - (CTSliderFrontLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0, 170 + (CTSliderFrontLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);
                lblFrontLeft.Content = CTSliderFrontLeft.Value;

                lblFrontRight.Margin = new Thickness(165 + (CTSliderFrontRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0, 170 + (CTSliderFrontRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);
                lblFrontRight.Content = CTSliderFrontRight.Value;

                lblFrontCenter.Margin = new Thickness(140, 0, 0, 180 + (CTSliderFrontCenter.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2);
                lblFrontCenter.Content = CTSliderFrontCenter.Value;

                lblMiddleLeft.Margin = new Thickness(100 - (CTSliderMiddleLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2, 0, 0, 140);
                lblMiddleLeft.Content = CTSliderMiddleLeft.Value;

                lblMiddleRight.Margin = new Thickness(180 + (CTSliderMiddleRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2, 0, 0, 140);
                lblMiddleRight.Content = CTSliderMiddleRight.Value;

                lblBackLeft.Margin = new Thickness(110 - (CTSliderBackLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0, 110 - (CTSliderBackLeft.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);
                lblBackLeft.Content = CTSliderBackLeft.Value;

                lblBackRight.Margin = new Thickness(170 + (CTSliderBackRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9, 0, 0, 110 - (CTSliderBackRight.Value - m_dDefaultDistanceValue) / 0.1 * 10 / 2.9);
                lblBackRight.Content = CTSliderBackRight.Value;
            }
        }

        private void IsAllSelectiveSpeakerCollapse(Boolean IsCollapsed)
        {
            // Every per-speaker slider and play button is disabled and every image and label
            // hidden first, so the tier checks below only ever turn things back on.
            this.CTSliderFrontLeft.IsEnabled = false;
            this.CTSliderFrontRight.IsEnabled = false;
            this.CTSliderFrontCenter.IsEnabled = false;
            this.CTSliderMiddleLeft.IsEnabled = false;
            this.CTSliderMiddleRight.IsEnabled = false;
            this.CTSliderBackLeft.IsEnabled = false;
            this.CTSliderBackRight.IsEnabled = false;
            this.CTSliderFrontLeftLevel.IsEnabled = false;
            this.CTSliderFrontRightLevel.IsEnabled = false;
            this.CTSliderFrontCenterLevel.IsEnabled = false;
            this.CTSliderMiddleLeftLevel.IsEnabled = false;
            this.CTSliderMiddleRightLevel.IsEnabled = false;
            this.CTSliderBackLeftLevel.IsEnabled = false;
            this.CTSliderBackRightLevel.IsEnabled = false;
            this.btnPlayFrontLeftSpeaker.IsEnabled = false;
            this.btnPlayFrontRightSpeaker.IsEnabled = false;
            this.btnPlayFrontCenterSpeaker.IsEnabled = false;
            this.btnPlayMiddleLeftSpeaker.IsEnabled = false;
            this.btnPlayMiddleRightSpeaker.IsEnabled = false;
            this.btnPlayBackLeftSpeaker.IsEnabled = false;
            this.btnPlayBackRightSpeaker.IsEnabled = false;

            this.lblFrontLeft.Visibility = Visibility.Collapsed;
            this.lblFrontRight.Visibility = Visibility.Collapsed;
            this.lblFrontCenter.Visibility = Visibility.Collapsed;
            this.lblMiddleLeft.Visibility = Visibility.Collapsed;
            this.lblMiddleRight.Visibility = Visibility.Collapsed;
            this.lblBackLeft.Visibility = Visibility.Collapsed;
            this.lblBackRight.Visibility = Visibility.Collapsed;

            this.imgSpeakerFrontLeft.Visibility = Visibility.Collapsed;
            this.imgSpeakerFrontRight.Visibility = Visibility.Collapsed;
            this.imgSpeakerFrontCenter.Visibility = Visibility.Collapsed;
            this.imgSpeakerMiddleLeft.Visibility = Visibility.Collapsed;
            this.imgSpeakerMiddleRight.Visibility = Visibility.Collapsed;
            this.imgSpeakerBackLeft.Visibility = Visibility.Collapsed;
            this.imgSpeakerBackRight.Visibility = Visibility.Collapsed;

            // Enabling happens only when IsCollapsed is false, that is, in Individual mode.
            if (IsCollapsed != true)
            {
                // Tiers are cumulative exact text matches: "2.1 Surround" enables front left and
                // right, "3.1" adds center, "5.1" adds the middle pair, "7.1" adds the back pair.
                // For "5.1 Surround" the first three checks pass and the last fails, enabling five
                // speakers; any other text enables none.
                if (this.cboxSelectSpeaker.Text == "2.1 Surround" || this.cboxSelectSpeaker.Text == "3.1 Surround" || this.cboxSelectSpeaker.Text == "5.1 Surround" || this.cboxSelectSpeaker.Text == "7.1 Surround")
                {
                    this.CTSliderFrontLeft.IsEnabled = true;
                    this.CTSliderFrontRight.IsEnabled = true;
                    this.CTSliderFrontLeftLevel.IsEnabled = true;

                    this.CTSliderFrontRightLevel.IsEnabled = true;
                    this.btnPlayFrontLeftSpeaker.IsEnabled = true;
                    this.btnPlayFrontRightSpeaker.IsEnabled = true;
                }
                if (this.cboxSelectSpeaker.Text == "3.1 Surround" || this.cboxSelectSpeaker.Text == "5.1 Surround" || this.cboxSelectSpeaker.Text == "7.1 Surround")
                {
                    this.CTSliderFrontCenter.IsEnabled = true;
                    this.CTSliderFrontCenterLevel.IsEnabled = true;
                    this.btnPlayFrontCenterSpeaker.IsEnabled = true;
                }

                if (this.cboxSelectSpeaker.Text == "5.1 Surround" || this.cboxSelectSpeaker.Text == "7.1 Surround")
                {
                    this.CTSliderMiddleLeft.IsEnabled = true;
                    this.CTSliderMiddleRight.IsEnabled = true;
                    this.CTSliderMiddleLeftLevel.IsEnabled = true;
                    this.CTSliderMiddleRightLevel.IsEnabled = true;
                    this.btnPlayMiddleLeftSpeaker.IsEnabled = true;
                    this.btnPlayMiddleRightSpeaker.IsEnabled = true;
                }
                if (this.cboxSelectSpeaker.Text == "7.1 Surround")
                {
                    this.CTSliderBackLeft.IsEnabled = true;
                    this.CTSliderBackRight.IsEnabled = true;
                    this.CTSliderBackLeftLevel.IsEnabled = true;
                    this.CTSliderBackRightLevel.IsEnabled = true;
                    this.btnPlayBackLeftSpeaker.IsEnabled = true;
                    this.btnPlayBackRightSpeaker.IsEnabled = true;
                }

            }

            // Visibility uses the same tiers but outside the IsCollapsed check, so speakers of the
            // current layout stay drawn even while their sliders are disabled in All mode.
            if (this.cboxSelectSpeaker.Text == "2.1 Surround" || this.cboxSelectSpeaker.Text == "3.1 Surround" || this.cboxSelectSpeaker.Text == "5.1 Surround" || this.cboxSelectSpeaker.Text == "7.1 Surround")
            {
                this.imgSpeakerFrontLeft.Visibility = Visibility.Visible;
                this.imgSpeakerFrontRight.Visibility = Visibility.Visible;
                this.lblFrontLeft.Visibility = Visibility.Visible;
                this.lblFrontRight.Visibility = Visibility.Visible;
            }
            if (this.cboxSelectSpeaker.Text == "3.1 Surround" || this.cboxSelectSpeaker.Text == "5.1 Surround" || this.cboxSelectSpeaker.Text == "7.1 Surround")
            {
                this.imgSpeakerFrontCenter.Visibility = Visibility.Visible;
                this.lblFrontCenter.Visibility = Visibility.Visible;
            }
            if (this.cboxSelectSpeaker.Text == "5.1 Surround" || this.cboxSelectSpeaker.Text == "7.1 Surround")
            {
                this.imgSpeakerMiddleLeft.Visibility = Visibility.Visible;
                this.imgSpeakerMiddleRight.Visibility = Visibility.Visible;
                this.lblMiddleLeft.Visibility = Visibility.Visible;
                this.lblMiddleRight.Visibility = Visibility.Visible;
            }
            if (this.cboxSelectSpeaker.Text == "7.1 Surround")
            {
                this.imgSpeakerBackLeft.Visibility = Visibility.Visible;
                this.imgSpeakerBackRight.Visibility = Visibility.Visible;
                this.lblBackLeft.Visibility = Visibility.Visible;
                this.lblBackRight.Visibility = Visibility.Visible;
            }


            // Requires a selected item: a null SelectedItem casts without error, but reading Tag
            // then throws NullReferenceException. For tags 12291 and 2147483648 the front-left and
            // front-right images are shown even without a tier match, while their labels stay
            // collapsed.
            ComboBoxItem curConfigItem = (ComboBoxItem)this.cboxSelectSpeaker.SelectedItem;
            if ((UInt32)curConfigItem.Tag == 12291 || (UInt32)curConfigItem.Tag == 2147483648)
            {
                this.imgSpeakerFrontLeft.Visibility = Visibility.Visible;
                this.imgSpeakerFrontRight.Visibility = Visibility.Visible;
            }

        }

        private void ckControlForAllSpeaker_Checked(object sender, RoutedEventArgs e)
        {
            // Stores the new state before unchecking the other box. Unchecking Individual runs its
            // Unchecked handler, which sees All already checked and resets groupBox2 and the text
            // boxes to #000000; this is what makes the two boxes exclusive.
            this.MeltazoCtrl.SetParamBool(MeltazoControlID.THXAllSpeakerDistanceCheckBox, (bool)this.ckControlForAllSpeaker.IsChecked);

            this.ckControlForIndividualSpeaker.IsChecked = false;
            // The all-speaker slider and its play button follow this box, and passing true keeps
            // every per-speaker slider and play button disabled while still drawing the current
            // layout.
            this.CTSliderControlForAllSpeaker.IsEnabled = true;
            this.btnPlayControlForAllSpeaker.IsEnabled = true;
            IsAllSelectiveSpeakerCollapse(true);

            // Redraws after the exclusion has settled, so positions come from the shared slider.
            RetrieveSpeakerPosition();
            //background color change when check
            var converter = new System.Windows.Media.BrushConverter();
            // Highlight brush for the active group, built from a hex string;
            // ckControlForAllSpeaker_Unchecked restores #000000.
            groupBox1.Background = (Brush)converter.ConvertFrom("#FF170000");
        }

        private void ckControlForIndividualSpeaker_Checked(object sender, RoutedEventArgs e)
        {
            // Mirror of the All handler: unchecking All here runs
            // ckControlForAllSpeaker_Unchecked, which sees Individual checked and resets
            // groupBox1.
            this.MeltazoCtrl.SetParamBool(MeltazoControlID.THXIndividualSpeakerDistanceCheckBox, (bool)this.ckControlForIndividualSpeaker.IsChecked);

            this.ckControlForAllSpeaker.IsChecked = false;
            this.CTSliderControlForAllSpeaker.IsEnabled = false;
            this.btnPlayControlForAllSpeaker.IsEnabled = false;
            // Passing false re-enables the per-speaker sliders and play buttons for the tiers of
            // the current text.
            IsAllSelectiveSpeakerCollapse(false);

            RetrieveSpeakerPosition();

            //background color change when check
            var converter = new System.Windows.Media.BrushConverter();
            // The same highlight goes on groupBox2 and all fourteen text boxes; the Unchecked
            // handler resets the same set.
            groupBox2.Background = (Brush)converter.ConvertFrom("#FF170000");
            textBox1.Background = (Brush)converter.ConvertFrom("#FF170000");
            textBox2.Background = (Brush)converter.ConvertFrom("#FF170000");
            textBox3.Background = (Brush)converter.ConvertFrom("#FF170000");
            textBox4.Background = (Brush)converter.ConvertFrom("#FF170000");
            textBox5.Background = (Brush)converter.ConvertFrom("#FF170000");
            textBox6.Background = (Brush)converter.ConvertFrom("#FF170000");
            textBox7.Background = (Brush)converter.ConvertFrom("#FF170000");
            textBox8.Background = (Brush)converter.ConvertFrom("#FF170000");
            textBox9.Background = (Brush)converter.ConvertFrom("#FF170000");
            textBox10.Background = (Brush)converter.ConvertFrom("#FF170000");
            textBox11.Background = (Brush)converter.ConvertFrom("#FF170000");
            textBox12.Background = (Brush)converter.ConvertFrom("#FF170000");
            textBox13.Background = (Brush)converter.ConvertFrom("#FF170000");
            textBox14.Background = (Brush)converter.ConvertFrom("#FF170000");


        }

        private void ckControlForIndividualSpeaker_Unchecked(object sender, RoutedEventArgs e)
        {
            // Stores false, since IsChecked is already cleared when this runs.
            this.MeltazoCtrl.SetParamBool(MeltazoControlID.THXIndividualSpeakerDistanceCheckBox, (bool)this.ckControlForIndividualSpeaker.IsChecked);

            // When neither box is left checked, the two tags 12291 and 2147483648 only clear the
            // highlight, so both boxes may stay unchecked. For any other config the box re-checks
            // itself while enabled, so an enabled pair cannot end with both unchecked.
            if ((bool)this.ckControlForAllSpeaker.IsChecked != true)
            {
                ComboBoxItem curConfigItem = (ComboBoxItem)this.cboxSelectSpeaker.SelectedItem;
                if ((UInt32)curConfigItem.Tag == 12291 || (UInt32)curConfigItem.Tag == 2147483648)
                {
                    //background color change when check
                    var converter = new System.Windows.Media.BrushConverter();

                    groupBox2.Background = (Brush)converter.ConvertFrom("#000000");
                    textBox1.Background = (Brush)converter.ConvertFrom("#000000");
                    textBox2.Background = (Brush)converter.ConvertFrom("#000000");
                    textBox3.Background = (Brush)converter.ConvertFrom("#000000");
                    textBox4.Background = (Brush)converter.ConvertFrom("#000000");
                    textBox5.Background = (Brush)converter.ConvertFrom("#000000");
                    textBox6.Background = (Brush)converter.ConvertFrom("#000000");
                    textBox7.Background = (Brush)converter.ConvertFrom("#000000");
                    textBox8.Background = (Brush)converter.ConvertFrom("#000000");
                    textBox9.Background = (Brush)converter.ConvertFrom("#000000");
                    textBox10.Background = (Brush)converter.ConvertFrom("#000000");
                    textBox11.Background = (Brush)converter.ConvertFrom("#000000");
                    textBox12.Background = (Brush)converter.ConvertFrom("#000000");
                    textBox13.Background = (Brush)converter.ConvertFrom("#000000");
                    textBox14.Background = (Brush)converter.ConvertFrom("#000000");
                }
                else if (this.ckControlForIndividualSpeaker.IsEnabled)
                {
                    // Re-checking raises Checked, which stores true again, unchecks All and
                    // reapplies the highlight and layout.
                    this.ckControlForIndividualSpeaker.IsChecked = true;
                }
            }
            else
            {
                //background color change when check
                var converter = new System.Windows.Media.BrushConverter();

                // Reached when All is checked, typically because All's Checked handler unchecked
                // this box; only the highlight is cleared.
                groupBox2.Background = (Brush)converter.ConvertFrom("#000000");
                textBox1.Background = (Brush)converter.ConvertFrom("#000000");
                textBox2.Background = (Brush)converter.ConvertFrom("#000000");
                textBox3.Background = (Brush)converter.ConvertFrom("#000000");
                textBox4.Background = (Brush)converter.ConvertFrom("#000000");
                textBox5.Background = (Brush)converter.ConvertFrom("#000000");
                textBox6.Background = (Brush)converter.ConvertFrom("#000000");
                textBox7.Background = (Brush)converter.ConvertFrom("#000000");
                textBox8.Background = (Brush)converter.ConvertFrom("#000000");
                textBox9.Background = (Brush)converter.ConvertFrom("#000000");
                textBox10.Background = (Brush)converter.ConvertFrom("#000000");
                textBox11.Background = (Brush)converter.ConvertFrom("#000000");
                textBox12.Background = (Brush)converter.ConvertFrom("#000000");
                textBox13.Background = (Brush)converter.ConvertFrom("#000000");
                textBox14.Background = (Brush)converter.ConvertFrom("#000000");
            }
        }

        private void ckControlForAllSpeaker_Unchecked(object sender, RoutedEventArgs e)
        {
            // Stores false; the logic that follows mirrors ckControlForIndividualSpeaker_Unchecked
            // but resets only groupBox1.
            this.MeltazoCtrl.SetParamBool(MeltazoControlID.THXAllSpeakerDistanceCheckBox, (bool)this.ckControlForAllSpeaker.IsChecked);

            if ((bool)this.ckControlForIndividualSpeaker.IsChecked != true)
            {
                ComboBoxItem curConfigItem = (ComboBoxItem)this.cboxSelectSpeaker.SelectedItem;
                if ((UInt32)curConfigItem.Tag == 12291 || (UInt32)curConfigItem.Tag == 2147483648)
                {
                    //background color change when check
                    var converter = new System.Windows.Media.BrushConverter();

                    groupBox1.Background = (Brush)converter.ConvertFrom("#000000");
                }
                else if (this.ckControlForAllSpeaker.IsEnabled)
                {
                    // Re-checking raises Checked, which stores true, unchecks Individual and
                    // redraws from the shared slider.
                    this.ckControlForAllSpeaker.IsChecked = true;
                }
            }
            else
            {
                //background color change when check
                var converter = new System.Windows.Media.BrushConverter();

                groupBox1.Background = (Brush)converter.ConvertFrom("#000000");
            }
        }

        private void cboxSelectSpeaker_TextChanged(object sender, RoutedEventArgs e)
        {
            // Requires a selected item, since Tag is read with no null check. The pick list and
            // arrayFileName are cleared together so their indices stay aligned.
            ComboBoxItem curConfigItem = (ComboBoxItem)this.cboxSelectSpeaker.SelectedItem;
            cboxPick.Items.Clear();

            arrayFileName.Clear();

            // Tag 2147483648 shows the headphone background and loads the Headphones section; tag
            // 12291 loads the Stereo section; any other tag hides the pick list and leaves it
            // empty.
            if ((UInt32)curConfigItem.Tag == 2147483648)
            {
                imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHeadphone");
                txtPick.Text = "Select HeadPhone";
                cboxPick.Visibility = Visibility.Visible;

                for (int i = 1; ; i++)
                {
                    // Reads keys "Device 1", "Device 2" and so on until a read returns an empty
                    // string, so the numbering must be contiguous: a gap ends the list. Each value
                    // is trimmed as a whole, then split on commas; field 0 is shown and field 1
                    // stored. "Name, File" shows "Name" and stores " File" with its leading space,
                    // and an entry without a comma makes words[1] throw IndexOutOfRangeException.
                    string strTmp = Util.GetIniFileString(AppDomain.CurrentDomain.BaseDirectory + "\\" + m_strFolderName + "\\" + m_strFileName, "Headphones", "Device " + System.Convert.ToString(i), "");
                    if (strTmp == "")
                    {
                        break;
                    }

                    string[] words = strTmp.Trim().Split(new Char[] { ',' });
                    cboxPick.Items.Add(words[0]);
                    arrayFileName.Add(System.Convert.ToString(words[1]));
                }

            }
            else if ((UInt32)curConfigItem.Tag == 12291)
            {
                imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");
                txtPick.Text = "Select Speaker";
                cboxPick.Visibility = Visibility.Visible;

                for (int i = 1; ; i++)
                {
                    // Same contiguous-key loop and comma rule as the Headphones branch, reading
                    // the Stereo section.
                    string strTmp = Util.GetIniFileString(AppDomain.CurrentDomain.BaseDirectory + "\\" + m_strFolderName + "\\" + m_strFileName, "Stereo", "Device " + System.Convert.ToString(i), "");
                    if (strTmp == "")
                    {
                        break;
                    }

                    string[] words = strTmp.Trim().Split(new Char[] { ',' });
                    cboxPick.Items.Add(words[0]);
                    arrayFileName.Add(System.Convert.ToString(words[1]));
                }
            }
            else
            {
                imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");
                txtPick.Text = "";
                cboxPick.Visibility = Visibility.Collapsed;
            }
            // Preselects the first device; in the last branch the list is empty.
            cboxPick.SelectedIndex = 0;     // the first device of the list just filled

            //Control Speaker Conrtol Group
            if (this.cboxSelectSpeaker.Text == "2.1 Surround" || this.cboxSelectSpeaker.Text == "3.1 Surround" || this.cboxSelectSpeaker.Text == "5.1 Surround" || this.cboxSelectSpeaker.Text == "7.1 Surround")
            {
                // The mode check boxes are usable only for the four surround texts. The
                // all-speaker slider follows the All box, and per-speaker controls are enabled
                // only when Individual is checked.
                this.ckControlForAllSpeaker.IsEnabled = true;
                this.ckControlForIndividualSpeaker.IsEnabled = true;

                if ((bool)this.ckControlForAllSpeaker.IsChecked)
                {
                    this.CTSliderControlForAllSpeaker.IsEnabled = true;
                    this.btnPlayControlForAllSpeaker.IsEnabled = true;
                }
                else
                {
                    this.CTSliderControlForAllSpeaker.IsEnabled = false;
                    this.btnPlayControlForAllSpeaker.IsEnabled = false;
                }

                if ((bool)ckControlForIndividualSpeaker.IsChecked)
                {
                    IsAllSelectiveSpeakerCollapse(false);
                }
                else
                {
                    IsAllSelectiveSpeakerCollapse(true);
                }

            }
            else
            {
                // Other configs: the boxes are disabled before being unchecked, so their Unchecked
                // handlers find IsEnabled false and do not re-check themselves.
                this.ckControlForAllSpeaker.IsEnabled = false;
                this.ckControlForIndividualSpeaker.IsEnabled = false;
                this.ckControlForAllSpeaker.IsChecked = false;
                this.ckControlForIndividualSpeaker.IsChecked = false;
                this.CTSliderControlForAllSpeaker.IsEnabled = false;
                this.btnPlayControlForAllSpeaker.IsEnabled = false;
                // Leaves every per-speaker slider and play button disabled; only the front pair
                // for the two tags checked in IsAllSelectiveSpeakerCollapse remains drawn.
                IsAllSelectiveSpeakerCollapse(true);
            }

        }

        //Control for all speaker slider
        private void CTSliderControlForAllSpeaker_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering the all-speaker slider switches every speaker image to its Over variant and
            // shows the slider's value label; MouseLeave restores each Normal image and hides the
            // label. Both replace any On image a click has set.
            imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
            imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
            imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
            imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
            imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
            imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
            imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
            CTSliderControlForAllSpeaker.ValueLabel.Visibility = Visibility.Visible;
        }

        private void CTSliderControlForAllSpeaker_MouseLeave(object sender, MouseEventArgs e)
        {
            imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
            imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
            imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
            imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
            imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
            imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
            imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
            CTSliderControlForAllSpeaker.ValueLabel.Visibility = Visibility.Collapsed;
        }

        private void imgSpeakerFrontLeft_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }
        private void imgSpeakerFrontLeft_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click switches the speaker image to its On variant; the next hover or leave on a
            // slider that drives this speaker replaces it with an Off image.
            imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOnOver");
        }

        private void imgSpeakerFrontRight_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOnOver");
        }

        private void imgSpeakerFrontCenter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOnOver");
        }

        private void imgSpeakerMiddleLeft_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOnOver");
        }

        private void imgSpeakerMiddleRight_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOnOver");
        }

        private void imgSpeakerBackLeft_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOnOver");
        }

        private void imgSpeakerBackRight_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOnOver");
        }

        //Each speaker slider Mouse enter and leave start
        private void CTSliderFrontLeft_MouseEnter(object sender, MouseEventArgs e)
        {
            // Each per-speaker distance slider swaps only its own speaker's image between Over and
            // Normal and toggles its own value label.
            imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
            CTSliderFrontLeft.ValueLabel.Visibility = Visibility.Visible;
        }
        private void CTSliderFrontLeft_MouseLeave(object sender, MouseEventArgs e)
        {
            imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
            CTSliderFrontLeft.ValueLabel.Visibility = Visibility.Collapsed;
        }
        private void CTSliderFrontRight_MouseEnter(object sender, MouseEventArgs e)
        {
            imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
            CTSliderFrontRight.ValueLabel.Visibility = Visibility.Visible;
        }
        private void CTSliderFrontRight_MouseLeave(object sender, MouseEventArgs e)
        {
            imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
            CTSliderFrontRight.ValueLabel.Visibility = Visibility.Collapsed;
        }
        private void CTSliderFrontCenter_MouseEnter(object sender, MouseEventArgs e)
        {
            imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
            CTSliderFrontCenter.ValueLabel.Visibility = Visibility.Visible;
        }
        private void CTSliderFrontCenter_MouseLeave(object sender, MouseEventArgs e)
        {
            imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
            CTSliderFrontCenter.ValueLabel.Visibility = Visibility.Collapsed;
        }
        private void CTSliderMiddleLeft_MouseEnter(object sender, MouseEventArgs e)
        {
            imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
            CTSliderMiddleLeft.ValueLabel.Visibility = Visibility.Visible;
        }
        private void CTSliderMiddleLeft_MouseLeave(object sender, MouseEventArgs e)
        {
            imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
            CTSliderMiddleLeft.ValueLabel.Visibility = Visibility.Collapsed;
        }
        private void CTSliderMiddleRight_MouseEnter(object sender, MouseEventArgs e)
        {
            imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
            CTSliderMiddleRight.ValueLabel.Visibility = Visibility.Visible;
        }
        private void CTSliderMiddleRight_MouseLeave(object sender, MouseEventArgs e)
        {
            imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
            CTSliderMiddleRight.ValueLabel.Visibility = Visibility.Collapsed;
        }
        private void CTSliderBackLeft_MouseEnter(object sender, MouseEventArgs e)
        {
            imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
            CTSliderBackLeft.ValueLabel.Visibility = Visibility.Visible;
        }
        private void CTSliderBackLeft_MouseLeave(object sender, MouseEventArgs e)
        {
            imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
            CTSliderBackLeft.ValueLabel.Visibility = Visibility.Collapsed;
        }
        private void CTSliderBackRight_MouseEnter(object sender, MouseEventArgs e)
        {
            imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
            CTSliderBackRight.ValueLabel.Visibility = Visibility.Visible;
        }
        private void CTSliderBackRight_MouseLeave(object sender, MouseEventArgs e)
        {
            imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
            CTSliderBackRight.ValueLabel.Visibility = Visibility.Collapsed;
        }

        private void CTSliderFrontLeftLevel_MouseEnter(object sender, MouseEventArgs e)
        {
            // Level sliders change no image; hovering only shows their value label, and leaving
            // hides it.
            CTSliderFrontLeftLevel.ValueLabel.Visibility = Visibility.Visible;
        }
        private void CTSliderFrontLeftLevel_MouseLeave(object sender, MouseEventArgs e)
        {
            CTSliderFrontLeftLevel.ValueLabel.Visibility = Visibility.Collapsed;
        }

        private void CTSliderFrontRightLevel_MouseEnter(object sender, MouseEventArgs e)
        {
            CTSliderFrontRightLevel.ValueLabel.Visibility = Visibility.Visible;
        }
        private void CTSliderFrontRightLevel_MouseLeave(object sender, MouseEventArgs e)
        {
            CTSliderFrontRightLevel.ValueLabel.Visibility = Visibility.Collapsed;
        }

        private void CTSliderFrontCenterLevel_MouseEnter(object sender, MouseEventArgs e)
        {
            CTSliderFrontCenterLevel.ValueLabel.Visibility = Visibility.Visible;
        }
        private void CTSliderFrontCenterLevel_MouseLeave(object sender, MouseEventArgs e)
        {
            CTSliderFrontCenterLevel.ValueLabel.Visibility = Visibility.Collapsed;
        }

        private void CTSliderMiddleLeftLevel_MouseEnter(object sender, MouseEventArgs e)
        {
            CTSliderMiddleLeftLevel.ValueLabel.Visibility = Visibility.Visible;
        }
        private void CTSliderMiddleLeftLevel_MouseLeave(object sender, MouseEventArgs e)
        {
            CTSliderMiddleLeftLevel.ValueLabel.Visibility = Visibility.Collapsed;
        }

        private void CTSliderMiddleRightLevel_MouseEnter(object sender, MouseEventArgs e)
        {
            CTSliderMiddleRightLevel.ValueLabel.Visibility = Visibility.Visible;
        }
        private void CTSliderMiddleRightLevel_MouseLeave(object sender, MouseEventArgs e)
        {
            CTSliderMiddleRightLevel.ValueLabel.Visibility = Visibility.Collapsed;
        }

        private void CTSliderBackLeftLevel_MouseEnter(object sender, MouseEventArgs e)
        {
            CTSliderBackLeftLevel.ValueLabel.Visibility = Visibility.Visible;
        }
        private void CTSliderBackLeftLevel_MouseLeave(object sender, MouseEventArgs e)
        {
            CTSliderBackLeftLevel.ValueLabel.Visibility = Visibility.Collapsed;
        }
        //Each speaker Mouse enter and leave End
        private void CTSliderBackRightLevel_MouseEnter(object sender, MouseEventArgs e)
        {
            CTSliderBackRightLevel.ValueLabel.Visibility = Visibility.Visible;
        }
        private void CTSliderBackRightLevel_MouseLeave(object sender, MouseEventArgs e)
        {
            CTSliderBackRightLevel.ValueLabel.Visibility = Visibility.Collapsed;
        }

        private void btnPlayControlForAllSpeaker_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnPlayFrontLeftSpeaker_Click(object sender, RoutedEventArgs e)
        {
            // The bounds check covers an empty pick list and SelectedIndex -1. The message shows
            // the second field stored in arrayFileName at the same index as the chosen device.
            if (cboxPick.SelectedIndex >= 0 && cboxPick.SelectedIndex < arrayFileName.Count)
            {
                MessageBox.Show("FileName that send the EQ is: " + System.Convert.ToString(arrayFileName[cboxPick.SelectedIndex]));
            }
        }


    }
}
