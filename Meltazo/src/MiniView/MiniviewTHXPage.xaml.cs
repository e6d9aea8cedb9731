/*
 * Shows one THX audio effect at a time, picked by the THXType dependency property, with an enable
 * checkbox, a level slider, a Smart Volume mode selector and a demo-music play button.
 * InitializePage reads THXType, fills the labels from resource strings and calls
 * MiniTHXLoadSetting, which sizes the slider, loads the checkbox and slider from the
 * MeltazoControl parameters and points MiniTHXEffectCtrl at the matching effect mode. User edits
 * go the other way: the checkbox, slider and radio-button handlers write back through malCtr's
 * SetParam methods and copy levels and enable states into MiniTHXEffectCtrl. Two flags,
 * boolUpdateUI and IsNotSendEvent, mark updates made by the code, so the handlers neither write
 * loaded values back nor raise EventChanged. The play button starts demo music through CTSpeakers
 * and a background thread that restores the Play image once the speaker index returns to 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Forms = System.Windows.Forms;
using System.Threading;
using System.Windows.Ink;
using System.Windows.Media.Effects;

namespace Meltazo
{
	/// <summary>
	/// Interaction logic for MiniviewTHXPage.xaml
	/// </summary>	
	public partial class MiniviewTHXPage : System.Windows.Controls.Page
	{
		/// <summary>
		/// Parameter store passed in by the constructor; every feature value, enable flag and Smart
		/// Volume mode is read and written through its GetParam and SetParam methods.
		/// </summary>
		MeltazoControl malCtr;
		/// <summary>
		/// Selects which feature the page shows; it defaults to Surround, and InitializePage
		/// converts it to an int held in FeatureType.
		/// </summary>
		public static DependencyProperty THXTypeProperty = DependencyProperty.Register(
			"THXType", typeof(MiniviewTHXSetting), typeof(MiniviewTHXPage), new PropertyMetadata(MiniviewTHXSetting.Surround));
		/// <summary>
		/// The five enabled properties default to false and are written whenever an enable state
		/// changes; InitializePage reads them back into the checkbox only when
		/// MeltazoUtil.IsInternalTest() is true.
		/// </summary>
		public static DependencyProperty SurroundEnabledProperty = DependencyProperty.Register(
			"MiniSurroundEnabled", typeof(bool), typeof(MiniviewTHXPage), new PropertyMetadata(false));
		public static DependencyProperty CrystalizerEnabledProperty = DependencyProperty.Register(
			"MiniCrystalizerEnabled", typeof(bool), typeof(MiniviewTHXPage), new PropertyMetadata(false));
		public static DependencyProperty BassEnabledProperty = DependencyProperty.Register(
			"MiniBassEnabled", typeof(bool), typeof(MiniviewTHXPage), new PropertyMetadata(false));
		public static DependencyProperty DialogPlusEnabledProperty = DependencyProperty.Register(
			"MiniDialogPlusEnabled", typeof(bool), typeof(MiniviewTHXPage), new PropertyMetadata(false));
		public static DependencyProperty SmartVolEnabledProperty = DependencyProperty.Register(
			"MiniSmartVolEnabled", typeof(bool), typeof(MiniviewTHXPage), new PropertyMetadata(false));

		/// <summary>
		/// Integer copy of THXType taken in InitializePage; all later switches compare it against
		/// the MiniviewTHXSetting values, so it stays stale until InitializePage runs again.
		/// </summary>
		int FeatureType;
		/* 
		  INDEX FEATURETYPE
		  ---------------------
		* 0 		THX Surround
		* 1 		THX Crystalizer
		* 2 		THX Bass
		* 3 		THX SmartVolume
		* 4 		THX DialogPlus
		* */

		bool boolUpdateUI = false;

		/// <summary>
		/// Set while the code itself changes controls; THXStatusChangedEvent stays silent while
		/// this or boolUpdateUI is true, and boolUpdateUI also stops slider changes from being
		/// written to malCtr.
		/// </summary>
		bool IsNotSendEvent;

		// Declare the event
		public event THXStatusChangedByUI EventChanged;

		/// <summary>
		/// Static accessors that take any DependencyObject; inside the page they are always called
		/// with this.
		/// </summary>
		public static void SetTHXTypeProperty(DependencyObject d, MiniviewTHXSetting use)
		{
			d.SetValue(THXTypeProperty, use);
		}

		public static MiniviewTHXSetting GetTHXTypeProperty(DependencyObject d)
		{
			return (MiniviewTHXSetting)d.GetValue(THXTypeProperty);
		}

		private static void OnTypeChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
		{
		}
		public static void SetSurroundEnabledProperty(DependencyObject d, bool use)
		{
			d.SetValue(SurroundEnabledProperty, use);
		}

		public static bool GetSurroundEnabledProperty(DependencyObject d)
		{
			return (bool)d.GetValue(SurroundEnabledProperty);
		}

		public static void SetCrystalizerEnabledProperty(DependencyObject d, bool use)
		{
			d.SetValue(CrystalizerEnabledProperty, use);
		}

		public static bool GetCrystalizerEnabledProperty(DependencyObject d)
		{
			return (bool)d.GetValue(CrystalizerEnabledProperty);
		}

		public static void SetBassEnabledProperty(DependencyObject d, bool use)
		{
			d.SetValue(BassEnabledProperty, use);
		}

		public static bool GetBassEnabledProperty(DependencyObject d)
		{
			return (bool)d.GetValue(BassEnabledProperty);
		}

		public static void SetDialogPlusEnabledProperty(DependencyObject d, bool use)
		{
			d.SetValue(DialogPlusEnabledProperty, use);
		}

		public static bool GetDialogPlusEnabledProperty(DependencyObject d)
		{
			return (bool)d.GetValue(DialogPlusEnabledProperty);
		}

		public static void SetSmartVolEnabledProperty(DependencyObject d, bool use)
		{
			d.SetValue(SmartVolEnabledProperty, use);
		}

		public static bool GetSmartVolEnabledProperty(DependencyObject d)
		{
			return (bool)d.GetValue(SmartVolEnabledProperty);
		}


		private string explanation = string.Empty;

		private string featureName = string.Empty;

		/// <summary>
		/// Public play state read by the hover handlers to pick Play or Stop images, and cleared by
		/// the watcher thread when playback ends.
		/// </summary>
		public bool isPlaying = false;
		CTSpeakers ctSpeakers;

		/// <summary>
		/// InitializeComponent must run first so the named controls exist before any handler or
		/// InitializePage touches them.
		/// </summary>
		public MiniviewTHXPage(MeltazoControl malCtl, CTSpeakers ctSpeakersTemp)
		{
			InitializeComponent();
			malCtr = malCtl;
			ctSpeakers = ctSpeakersTemp;
		}


		/// <summary>
		/// The checkbox is hidden after loading, but its IsChecked still drives slider enablement
		/// and parameter writes; SetFeatureEnabled is then the way its state changes.
		/// </summary>
		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			InitializePage();
			ChkBxTHXFeature.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Reloads the current feature from malCtr, then redraws the effect page.
		/// </summary>
		public void Refresh()
		{
			InitializePage();
			RefreshSurroundSpeaker();
		}

		/// <summary>
		/// Reloads one feature's slider and checkbox with boolUpdateUI set, so slider ValueChanged
		/// events update only the effect control and neither write to malCtr nor raise
		/// EventChanged.
		/// </summary>
		public void UpdateFeature(MeltazoControlID enable, MeltazoControlID value, THXEffectControl.THXEffectMode effectMode)
		{
			boolUpdateUI = true;
			InitializeTHXFeature(enable, value, effectMode);
			UpdateTHXFeature(enable, value);
			boolUpdateUI = false;
		}

		public void RefreshSurroundSpeaker()
		{
			MiniTHXEffectCtrl.ShowEffectPage();
		}

		/// <summary>
		/// Rebuilds the whole page for the feature selected by THXType; both flags are set for the
		/// whole method and cleared together at the end.
		/// </summary>
		private void InitializePage()
		{
			IsNotSendEvent = true;

			// Reset while IsNotSendEvent is true, so the Checked handler this may fire cannot
			// raise EventChanged.
			ChkBxTHXFeature.IsChecked = false;
			// Gives the enum's underlying number, e.g. MiniviewTHXSetting.Surround becomes
			// whatever integer that member holds, matched below by the (int) casts.
			FeatureType = Convert.ToInt16(GetTHXTypeProperty(this));

			boolUpdateUI = true;

			switch (FeatureType)
			{
				case (int)MiniviewTHXSetting.Surround: // THX Surround
					explanation = MeltazoUtil.GetResourceString("resStrSurroundToolTip");
                    featureName = MeltazoUtil.GetResourceString("resStrTHXSurround");
					
					// In internal-test mode the checkbox comes from the page's own enabled
					// property; otherwise UpdateTHXFeature fills it through
					// MeltazoUtil.UpdateCheckboxValue.
					if (MeltazoUtil.IsInternalTest())
					{
						ChkBxTHXFeature.IsChecked = GetSurroundEnabledProperty(this);
					}
					THXEffectImage.Visibility = Visibility.Hidden;
					MiniTHXLoadSetting(featureName, MeltazoControlID.THXSurroundEnable, MeltazoControlID.THXSurroundValue,
						explanation,
						false,
						THXEffectControl.THXEffectMode.THXEffectSurround);
					break;
				case (int)MiniviewTHXSetting.Crystalizer: // THX Crystalizer
					explanation = MeltazoUtil.GetResourceString("resStrCrystalizerToolTip");
                    featureName = MeltazoUtil.GetResourceString("resStrTHXCrystalizer");
					
					if (MeltazoUtil.IsInternalTest())
					{
						ChkBxTHXFeature.IsChecked = GetCrystalizerEnabledProperty(this);
					}
					THXEffectImage.Visibility = Visibility.Hidden;
					MiniTHXLoadSetting(featureName, MeltazoControlID.THXCrystalEnable, MeltazoControlID.THXCrystalValue, 
						explanation,
						false,
						THXEffectControl.THXEffectMode.THXEffectCrystalizer);
					break;
				case (int)MiniviewTHXSetting.Bass: // THX Bass
					explanation = MeltazoUtil.GetResourceString("resStrXBassToolTip");
                    featureName = MeltazoUtil.GetResourceString("resStrTHXBass");
					
					if (MeltazoUtil.IsInternalTest())
					{
						ChkBxTHXFeature.IsChecked = GetBassEnabledProperty(this);
					}
					THXEffectImage.Visibility = Visibility.Hidden;
					MiniTHXLoadSetting(featureName, MeltazoControlID.THXBassEnable, MeltazoControlID.THXBassValue,
						explanation,
						false,
						THXEffectControl.THXEffectMode.THXEffectBass);
					break;
				case (int)MiniviewTHXSetting.SmartVolume: // THX Smart Volume
					explanation = MeltazoUtil.GetResourceString("resStrSmartVolToolTip");
                    featureName = MeltazoUtil.GetResourceString("resStrTHXSmartVol");

					if (MeltazoUtil.IsInternalTest())
					{
						ChkBxTHXFeature.IsChecked = GetSmartVolEnabledProperty(this);
					}
					THXEffectImage.Visibility = Visibility.Hidden;
					MiniTHXLoadSetting(featureName, MeltazoControlID.THXSmrtVolEnable, MeltazoControlID.THXSmrtVolValue,
						explanation,
						true,
						THXEffectControl.THXEffectMode.THXEffectSmartVolume);
					break;
				case (int)MiniviewTHXSetting.DialogPlus: // THX Dialog Plus
					explanation = MeltazoUtil.GetResourceString("resStrDialogPlusToolTip");
                    featureName = MeltazoUtil.GetResourceString("resStrTHXDialogPlus");
					
					if (MeltazoUtil.IsInternalTest())
					{
						ChkBxTHXFeature.IsChecked = GetDialogPlusEnabledProperty(this);
					}
					THXEffectImage.Visibility = Visibility.Hidden;
					MiniTHXLoadSetting(featureName, MeltazoControlID.THXDlgPlusEnable, MeltazoControlID.THXDlgPlusValue,
						explanation,
						false,
						THXEffectControl.THXEffectMode.THXEffectDialogPlus);
					break;
				// An unknown feature only clears the label and tooltip; MiniTHXLoadSetting is
				// skipped, so the slider and effect control keep their previous state.
				default:
					THXEffectImage.Visibility = Visibility.Hidden;
					LblTHXFeatureName.Content = string.Empty;
					ChkBxTHXFeature.ToolTip = "";
					break;
			}
			boolUpdateUI = false;
			IsNotSendEvent = false;
		}

		/// <summary>
		/// Order matters: labels first, then slider range and effect normalizer
		/// (InitializeTHXFeature), then loaded values (UpdateTHXFeature), and last the effect mode
		/// and redraw.
		/// </summary>
		private void MiniTHXLoadSetting(string thxName, MeltazoControlID featureEnable, MeltazoControlID featureValue,
			string strToolTip, bool optionVisible, THXEffectControl.THXEffectMode effectMode)
		{
            lblExplaination.Content = new TextBlock()
			{
				Text = strToolTip,
				TextWrapping = TextWrapping.Wrap,
				TextAlignment = TextAlignment.Center,
				Foreground = Brushes.White
			};

            LblTHXFeatureName.Content = thxName;
            ChkBxTHXFeature.ToolTip = strToolTip;

			// Only the Smart Volume call passes true, so the mode radio buttons appear for that
			// feature alone.
			if (optionVisible)
			{
				GridSmartVolOption.Visibility = Visibility.Visible;
			}
			else
			{
				GridSmartVolOption.Visibility = Visibility.Collapsed;
			}

			// Called here, inside InitializePage, while boolUpdateUI is true, so setting the
			// slider value does not write it back to malCtr.
			InitializeTHXFeature(featureEnable, featureValue, effectMode);
			UpdateTHXFeature(featureEnable, featureValue);

			SetTHXEffect(effectMode);
		}

		/// <summary>
		/// Switches the effect control to the feature's mode and redraws it.
		/// </summary>
		private void SetTHXEffect(THXEffectControl.THXEffectMode effectMode)
		{
			MiniTHXEffectCtrl.EffectMode = effectMode;
			MiniTHXEffectCtrl.ShowEffectPage();
		}

		/// <summary>
		/// Raises EventChanged if no flag suppresses it, then copies the checkbox state into the
		/// effect control's enable for the current FeatureType; a null IsChecked counts as false.
		/// </summary>
		private void ChkBxTHXFeature_Checked(object sender, RoutedEventArgs e)
		{
			THXStatusChangedEvent();

			switch (FeatureType)
			{
				case (int)MiniviewTHXSetting.Surround: // THX Surround
					MiniTHXEffectCtrl.SurroundEnable = ChkBxTHXFeature.IsChecked == true;
					break;
				case (int)MiniviewTHXSetting.Crystalizer: // THX Crystalizer
					MiniTHXEffectCtrl.CrystalizerEnable = ChkBxTHXFeature.IsChecked == true;
					break;
				case (int)MiniviewTHXSetting.Bass: // THX Bass
					MiniTHXEffectCtrl.XbassEnable = ChkBxTHXFeature.IsChecked == true;
					break;
				case (int)MiniviewTHXSetting.SmartVolume: // THX Smart Volume
					MiniTHXEffectCtrl.SmartVolumeEnable = ChkBxTHXFeature.IsChecked == true;
					break;
				case (int)MiniviewTHXSetting.DialogPlus: // THX Dialog Plus
					MiniTHXEffectCtrl.DialogPlusEnable = ChkBxTHXFeature.IsChecked == true;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Sets the slider up for the value's control ID and passes the slider's resulting min and
		/// max to the effect control, so the slider and its display share one range.
		/// </summary>
		private void InitializeTHXFeature(MeltazoControlID currentControlEnabled, MeltazoControlID currentControlValue, THXEffectControl.THXEffectMode effectMode)
		{
			MeltazoUtil.InitializeSlider(currentControlValue, CTSliderTHXFeature);

			MiniTHXEffectCtrl.InitializeNormalizer(effectMode, CTSliderTHXFeature.MinValue, CTSliderTHXFeature.MaxValue);

			// Smart Volume also has its mode grid checked against the THXSmrtVolMode control.
			if (currentControlEnabled == MeltazoControlID.THXSmrtVolEnable)
			{
				MeltazoUtil.ValidateControl(MeltazoControlID.THXSmrtVolMode, GridSmartVolOption);
			}

		}

		/// <summary>
		/// Loads the enable flag, slider value and, for Smart Volume, the mode from malCtr, then
		/// copies the slider value into the effect control's level for the current feature.
		/// </summary>
		private void UpdateTHXFeature(MeltazoControlID currentControlEnable, MeltazoControlID currentControlValue)
		{
			IsNotSendEvent = true;
			double paramDouble;
			uint paramInt;
			// Outside internal-test mode the checkbox state comes from the enable control ID; in
			// internal-test mode it keeps the value InitializePage set from the page property.
			if (!MeltazoUtil.IsInternalTest())
			{
				MeltazoUtil.UpdateCheckboxValue(currentControlEnable, ChkBxTHXFeature);
			}

			CTSliderTHXFeature.IsEnabled = ChkBxTHXFeature.IsChecked == true;

			// A failed read leaves the slider at 0 rather than at its last value.
			if (malCtr.GetParamDouble(currentControlValue, out paramDouble))
				CTSliderTHXFeature.Value = paramDouble;
			else
				CTSliderTHXFeature.Value = 0;

			// Smart Volume mode: a stored value of Loud or Night checks that radio button, and any
			// other value, unknown ones included, falls to Normal.
			if (currentControlEnable == MeltazoControlID.THXSmrtVolEnable)
			{
				if (malCtr.GetParamInt(MeltazoControlID.THXSmrtVolMode, out paramInt))
				{
					GridSmartVolOption.IsEnabled = true;

					switch (paramInt)
					{
						case (uint)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_LOUD: // Loud
							RBtnMiniTHXSVLoud.IsChecked = true;
							break;
						case (uint)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NIGHT: // Night
							RBtnMiniTHXSVNight.IsChecked = true;
							break;
						case (uint)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NORMAL: // Normal
						default:
							RBtnMiniTHXSVNormal.IsChecked = true;
							break;
					}
				}
				else
					GridSmartVolOption.IsEnabled = false;


				// Decides grid enablement from the checkbox whether or not the mode read
				// succeeded; when enabled, the slider works only in Normal mode, e.g. checked with
				// Night selected leaves the slider disabled.
				if (ChkBxTHXFeature.IsChecked == true)
				{
					GridSmartVolOption.IsEnabled = true;
					CTSliderTHXFeature.IsEnabled = RBtnMiniTHXSVNormal.IsChecked == true;
				}
				else
				{
					GridSmartVolOption.IsEnabled = false;
					
					if (!MeltazoUtil.IsInternalTest())
					{
						CTSliderTHXFeature.IsEnabled = false;
					}
				}
			}

			// Copies the loaded slider value into the effect control; an unknown FeatureType
			// leaves it untouched.
			switch (FeatureType)
			{
				case (int)MiniviewTHXSetting.Surround: // THX Surround
					MiniTHXEffectCtrl.SurroundLevel = CTSliderTHXFeature.Value;
					break;
				case (int)MiniviewTHXSetting.Crystalizer: // THX Crystalizer
					MiniTHXEffectCtrl.CrystalizerLevel = CTSliderTHXFeature.Value;
					break;
				case (int)MiniviewTHXSetting.Bass: // THX Bass
					MiniTHXEffectCtrl.XbassLevel = CTSliderTHXFeature.Value;
					break;
				case (int)MiniviewTHXSetting.SmartVolume: // THX Smart Volume
					MiniTHXEffectCtrl.SmartVolumeLevel = CTSliderTHXFeature.Value;
					break;
				case (int)MiniviewTHXSetting.DialogPlus: // THX Dialog Plus
					MiniTHXEffectCtrl.DialogPlusLevel = CTSliderTHXFeature.Value;
					break;
				default:
					break;
			}

			IsNotSendEvent = false;
		}

		/// <summary>
		/// Each change may raise EventChanged and always updates the effect control's level; the
		/// value goes to malCtr only when boolUpdateUI is false, i.e. when the change does not come
		/// from UpdateFeature or InitializePage.
		/// </summary>
		private void CTSliderTHXFeature_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			THXStatusChangedEvent();

			switch (FeatureType)
			{
				case (int)MiniviewTHXSetting.Surround: // THX Surround
					if (!boolUpdateUI)
						malCtr.SetParamDouble(MeltazoControlID.THXSurroundValue, CTSliderTHXFeature.Value);
					MiniTHXEffectCtrl.SurroundLevel = CTSliderTHXFeature.Value;
					break;
				case (int)MiniviewTHXSetting.Crystalizer: // THX Crystalizer
					if (!boolUpdateUI)
						malCtr.SetParamDouble(MeltazoControlID.THXCrystalValue, CTSliderTHXFeature.Value);
					MiniTHXEffectCtrl.CrystalizerLevel = CTSliderTHXFeature.Value;
					break;
				case (int)MiniviewTHXSetting.Bass: // THX Bass
					if (!boolUpdateUI)
						malCtr.SetParamDouble(MeltazoControlID.THXBassValue, CTSliderTHXFeature.Value);
					MiniTHXEffectCtrl.XbassLevel = CTSliderTHXFeature.Value;
					break;
				case (int)MiniviewTHXSetting.SmartVolume: // THX Smart Volume
					if (!boolUpdateUI)
						malCtr.SetParamDouble(MeltazoControlID.THXSmrtVolValue, CTSliderTHXFeature.Value);
					MiniTHXEffectCtrl.SmartVolumeLevel = CTSliderTHXFeature.Value;
					break;
				case (int)MiniviewTHXSetting.DialogPlus: // THX Dialog Plus
					if (!boolUpdateUI)
						malCtr.SetParamDouble(MeltazoControlID.THXDlgPlusValue, CTSliderTHXFeature.Value);
					MiniTHXEffectCtrl.DialogPlusLevel = CTSliderTHXFeature.Value;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Handles a user click: writes the new enable flag to malCtr and copies it to the page's
		/// enabled property, which InitializePage reads back in internal-test mode.
		/// </summary>
		private void ChkBxTHXFeature_Click(object sender, RoutedEventArgs e)
		{
			// Only in internal-test mode does a click enable or disable the slider and Smart
			// Volume grid here; otherwise they change on the next UpdateTHXFeature.
			if (MeltazoUtil.IsInternalTest())
			{
				CTSliderTHXFeature.IsEnabled = ChkBxTHXFeature.IsChecked == true;

				GridSmartVolOption.IsEnabled = ChkBxTHXFeature.IsChecked == true;
			}

			switch (FeatureType)
			{
				// No default case, so an unknown FeatureType writes nothing.
				case (int)MiniviewTHXSetting.Surround: // THX Surround
					malCtr.SetParamBool(MeltazoControlID.THXSurroundEnable, ChkBxTHXFeature.IsChecked == true);
					SetSurroundEnabledProperty(this, ChkBxTHXFeature.IsChecked == true);
					break;
				case (int)MiniviewTHXSetting.Crystalizer: // THX Crystalizer
					malCtr.SetParamBool(MeltazoControlID.THXCrystalEnable, ChkBxTHXFeature.IsChecked == true);
					SetCrystalizerEnabledProperty(this, ChkBxTHXFeature.IsChecked == true);
					break;
				case (int)MiniviewTHXSetting.Bass: // THX Bass
					malCtr.SetParamBool(MeltazoControlID.THXBassEnable, ChkBxTHXFeature.IsChecked == true);
					SetBassEnabledProperty(this, ChkBxTHXFeature.IsChecked == true);
					break;
				case (int)MiniviewTHXSetting.SmartVolume: // THX Smart Volume
					malCtr.SetParamBool(MeltazoControlID.THXSmrtVolEnable, ChkBxTHXFeature.IsChecked == true);
					SetSmartVolEnabledProperty(this, ChkBxTHXFeature.IsChecked == true);
					break;
				case (int)MiniviewTHXSetting.DialogPlus: // THX Dialog Plus
					malCtr.SetParamBool(MeltazoControlID.THXDlgPlusEnable, ChkBxTHXFeature.IsChecked == true);
					SetDialogPlusEnabledProperty(this, ChkBxTHXFeature.IsChecked == true);
					break;
			}
		}

		/// <summary>
		/// Maps the checked radio button to a mode, falling back to Normal when neither Loud nor
		/// Night is checked, and stores it in malCtr.
		/// </summary>
		private void RBtnMiniTHXSVMode_Click(object sender, RoutedEventArgs e)
		{
			THX_DynamX_SVM_MODE theMode;
			if (RBtnMiniTHXSVLoud.IsChecked == true)
				theMode = THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_LOUD;
			else if (RBtnMiniTHXSVNight.IsChecked == true)
				theMode = THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NIGHT;
			else
				theMode = THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NORMAL;
			
			malCtr.SetParamInt(MeltazoControlID.THXSmrtVolMode, (uint)theMode);
		}

		/// <summary>
		/// Sets a feature's enable state from outside; it switches on Mode rather than FeatureType,
		/// so it can write a feature other than the one shown, and null IsChecked is stored as
		/// false.
		/// </summary>
		public void SetFeatureEnabled(THXEffectControl.THXEffectMode Mode, bool? IsChecked)
		{
			// Setting IsChecked can fire the Checked handler, which may raise EventChanged and set
			// the effect enable for FeatureType before the Mode-based switch below.
			ChkBxTHXFeature.IsChecked = IsChecked;

			switch (Mode)
			{
				case THXEffectControl.THXEffectMode.THXEffectSurround:
					MiniTHXEffectCtrl.SurroundEnable = ChkBxTHXFeature.IsChecked == true;
					break;
				case THXEffectControl.THXEffectMode.THXEffectCrystalizer:
					MiniTHXEffectCtrl.CrystalizerEnable = ChkBxTHXFeature.IsChecked == true;
					break;
				case THXEffectControl.THXEffectMode.THXEffectBass:
					MiniTHXEffectCtrl.XbassEnable = ChkBxTHXFeature.IsChecked == true;
					break;
				case THXEffectControl.THXEffectMode.THXEffectSmartVolume:
					MiniTHXEffectCtrl.SmartVolumeEnable = ChkBxTHXFeature.IsChecked == true;
					break;
				case THXEffectControl.THXEffectMode.THXEffectDialogPlus:
					MiniTHXEffectCtrl.DialogPlusEnable = ChkBxTHXFeature.IsChecked == true;
					break;
				default:
					break;
			}

			// Matches ChkBxTHXFeature_Click: slider and grid enablement follow the new state only
			// in internal-test mode.
			if (MeltazoUtil.IsInternalTest())
			{
				CTSliderTHXFeature.IsEnabled = IsChecked == true;

				GridSmartVolOption.IsEnabled = IsChecked == true;
			}

			// Set Enabled value
			switch (Mode)
			{
				case THXEffectControl.THXEffectMode.THXEffectSurround: // THX Surround
					malCtr.SetParamBool(MeltazoControlID.THXSurroundEnable, IsChecked == true);
					SetSurroundEnabledProperty(this, IsChecked == true);
					break;
				case THXEffectControl.THXEffectMode.THXEffectCrystalizer: // THX Crystalizer
					malCtr.SetParamBool(MeltazoControlID.THXCrystalEnable, IsChecked == true);
					SetCrystalizerEnabledProperty(this, IsChecked == true);
					break;
				case THXEffectControl.THXEffectMode.THXEffectBass: // THX Bass
					malCtr.SetParamBool(MeltazoControlID.THXBassEnable, IsChecked == true);
					SetBassEnabledProperty(this, IsChecked == true);
					break;
				case THXEffectControl.THXEffectMode.THXEffectSmartVolume: // THX Smart Volume
					malCtr.SetParamBool(MeltazoControlID.THXSmrtVolEnable, IsChecked == true);
					SetSmartVolEnabledProperty(this, IsChecked == true);
					break;
				case THXEffectControl.THXEffectMode.THXEffectDialogPlus: // THX Dialog Plus
					malCtr.SetParamBool(MeltazoControlID.THXDlgPlusEnable, IsChecked == true);
					SetDialogPlusEnabledProperty(this, IsChecked == true);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Single gate for EventChanged: it fires only when a subscriber exists and neither
		/// boolUpdateUI nor IsNotSendEvent is set.
		/// </summary>
		private void THXStatusChangedEvent()
		{
			if (EventChanged != null && !boolUpdateUI && !IsNotSendEvent)
			{
				EventChanged();
			}
		}

		private void RBtnMiniTHXSV_CheckedChanged(object sender, RoutedEventArgs e)
		{
			THXStatusChangedEvent();
		}


		/// <summary>
		/// Toggles demo playback; stopping also resets CurrentSpkIndex to 0, which lets any running
		/// watcher thread leave its wait loop.
		/// </summary>
		private void imgPlayPause_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (isPlaying == false)
			{
				ctSpeakers.StartPlayOnlyDemoMusic();
				imgPlayPause.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonBtnStopNormal");
				isPlaying = true;

				// A fresh watcher thread is started on each play so the Play image returns when
				// playback finishes by itself.
				PlayMusicThread = new Thread(new ThreadStart(PlayMusicthreadRun));
				PlayMusicThread.IsBackground = true;	// ends with the application
				PlayMusicThread.Start();
			}
			else
			{
				ctSpeakers.StopSpeakersTest();
				imgPlayPause.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonBtnPlayNormal");
				// Resetting to 0 is the same condition the watcher polls for, so a pending watcher
				// finishes within about 100 ms.
				ctSpeakers.CurrentSpkIndex = 0;
				isPlaying = false;
			}
		}
		/// <summary>
		/// Last watcher thread started; a new play replaces the reference without waiting for the
		/// older thread.
		/// </summary>
		private Thread PlayMusicThread;

		/// <summary>
		/// Runs off the UI thread: polls every 100 ms until the speaker index is 0, then restores
		/// the Play image through the dispatcher and clears isPlaying.
		/// </summary>
		private void PlayMusicthreadRun()
		{

			// If the index is already 0 when the thread starts, the loop is skipped and the image
			// resets at once.
			while (ctSpeakers.CurrentSpkIndex != 0)
			{
				Thread.Sleep(100);
			}

			PlayMusicUpdateImage();
			isPlaying = false;
			Thread.CurrentThread.Abort();	// this worker, not a newer play's
		}


		private delegate void PlayMusicUpdateImageDelegate();

		/// <summary>
		/// Callable from any thread; on the UI thread it sets the image directly, otherwise it runs
		/// itself again through the image's dispatcher.
		/// </summary>
		private void PlayMusicUpdateImage()
		{
			if (imgPlayPause.Dispatcher.Thread == Thread.CurrentThread)
			{
				imgPlayPause.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonBtnPlayNormal");
			}
			else
			{
				// Invoke blocks the calling worker until the UI thread has updated the image.
				imgPlayPause.Dispatcher.Invoke(new PlayMusicUpdateImageDelegate(PlayMusicUpdateImage));
			}
		}

		/// <summary>
		/// Hover images follow isPlaying: Play over when idle, Stop over while music plays;
		/// MouseLeave restores the matching normal image.
		/// </summary>
		private void imgPlayPause_MouseEnter(object sender, MouseEventArgs e)
		{
			if (isPlaying == false)
				imgPlayPause.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonBtnPlayOver");
			else
				imgPlayPause.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonBtnStopOver");
		}

		private void imgPlayPause_MouseLeave(object sender, MouseEventArgs e)
		{
			if (isPlaying == false)
				imgPlayPause.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonBtnPlayNormal");
			else
				imgPlayPause.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonBtnStopNormal");
		}


	}
}
