/*
 * Code-behind for the speaker calibration page. It shows the distance labels that fit the selected
 * speaker layout and forwards bass-management checkbox changes to MeltazoCtrl. Clicking a grid row
 * selects one speaker, and during playback it also restarts a continuous test on that speaker. It
 * also runs the full speaker test, switching THX and bass redirection off and saving their prior
 * state. The remaining handlers swap button images on mouse events and move between the
 * configuration and calibration views. Shared page fields such as isPlayPause, isTestEnable and
 * the Reveal flags tie these handlers together.
 */
namespace Meltazo
{
	using System;
	using System.Runtime.Remoting;
	using System.Runtime.CompilerServices;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Ink;
	using System.Windows.Input;
	using System.Windows.Media.Animation;
	using System.Windows.Interop;
	using System.Windows.Resources;
	using System.Xml.Serialization;
	public partial class SpeakerCalibrationPage : Page
	{
		/// <summary>
		/// Hides all fourteen distance labels, then reshows only the plain (not "InFeet") labels
		/// that match the selected layout's Tag. The InFeet labels therefore always end up hidden.
		/// If the combo box text is empty, every label stays hidden.
		/// </summary>
		private void hideAllDisplayedFeetValue()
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
			
			ComboBoxItem ci = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
			if(cboxSelectSpeaker.Text == "")
				return;
			
			// The Tag checks below overlap, so one Tag can pass several of them. For example,
			// 0x3F03F shows FL, FR, centre, RL and RR but not SL or SR. 0x63F63F shows all seven
			// labels, 0x60F60F shows all but RL and RR, and 0x3003 or 0x80000000 shows only FL and
			// FR.
			if((uint)ci.Tag == 0x3003 || (uint)ci.Tag == 0x80000000)
			{
				lblFLDistanceInFeet.Visibility = Visibility.Hidden;
				lblFRDistanceInFeet.Visibility = Visibility.Hidden;
				lblFLDistance.Visibility = Visibility.Visible;
				lblFRDistance.Visibility = Visibility.Visible;
			}
			
			if((uint)ci.Tag == 0x33033 || (uint)ci.Tag == 0x3F03F || (uint)ci.Tag == 0x60F60F || (uint)ci.Tag == 0x63F63F)
			{
				lblFLDistanceInFeet.Visibility = Visibility.Hidden;
				lblFRDistanceInFeet.Visibility = Visibility.Hidden;
				lblFLDistance.Visibility = Visibility.Visible;
				lblFRDistance.Visibility = Visibility.Visible;
			}
			
			if((uint)ci.Tag == 0x3F03F || (uint)ci.Tag == 0x60F60F || (uint)ci.Tag == 0x63F63F)
			{
				lblFCtrDistanceInFeet.Visibility = Visibility.Hidden;
				lblFCtrDistance.Visibility = Visibility.Visible;
			}
			
			if((uint)ci.Tag == 0x60F60F || (uint)ci.Tag == 0x63F63F)
			{
				lblSLDistanceInFeet.Visibility = Visibility.Hidden;
				lblSRDistanceInFeet.Visibility = Visibility.Hidden;
				lblSLDistance.Visibility = Visibility.Visible;
				lblSRDistance.Visibility = Visibility.Visible;
			}
			
			if((uint)ci.Tag == 0x33033 || (uint)ci.Tag == 0x3F03F || (uint)ci.Tag == 0x63F63F)
			{
				lblRLDistanceInFeet.Visibility = Visibility.Hidden;
				lblRRDistanceInFeet.Visibility = Visibility.Hidden;
				lblRLDistance.Visibility = Visibility.Visible;
				lblRRDistance.Visibility = Visibility.Visible;
			}
		}
		private void ckBassRedirection_Checked(object sender, RoutedEventArgs e)
		{
			// Writes the new setting to the device before enabling the dependent controls. The
			// subwoofer gain checkbox and crossover slider are only usable while redirection is
			// on.
			MeltazoCtrl.SetParamBool(MeltazoControlID.SpkSwfMgtEnable, true);
			
			ckSubwooferGain.IsEnabled = true;
			
			sliderFreq.IsHitTestVisible = true;
			sliderFreq.IsEnabled = true;
			
			#region update 95 slider
			double val;
			// The slider takes the device's current frequency only if the read succeeds; otherwise
			// it keeps its last value.
			if(MeltazoCtrl.GetParamDouble(MeltazoControlID.SpkSwfMgtFreqValue, out val))
			{
				sliderFreq.Value = val;
			}
			#endregion
		}
		
		private void ckBassRedirection_Unchecked(object sender, RoutedEventArgs e)
		{
			// Mirrors the Checked handler. It leaves the slider's value as is and only blocks
			// input to it.
			MeltazoCtrl.SetParamBool(MeltazoControlID.SpkSwfMgtEnable, false);
			
			ckSubwooferGain.IsEnabled = false;
			
			sliderFreq.IsHitTestVisible = false;
			sliderFreq.IsEnabled = false;
		}
		
		private void ckSubwooferGain_Checked(object sender, RoutedEventArgs e)
		{
			// Each subwoofer-boost toggle is written straight to the device with no local state
			// kept.
			MeltazoCtrl.SetParamBool(MeltazoControlID.SpkSwfBoostEnable, true);
		}
		
		private void ckSubwooferGain_Unchecked(object sender, RoutedEventArgs e)
		{
			MeltazoCtrl.SetParamBool(MeltazoControlID.SpkSwfBoostEnable, false);
		}
		/// <summary>
		/// Maps the clicked row to one output. Row 1 is the subwoofer and rows 2 to 8 are FL, FR,
		/// centre, SL, SR, RL and RR; any other row is ignored. Exactly one Reveal flag is set
		/// true, then RevealAddSubstractButtons is called for that speaker's image.
		/// </summary>
		private void GridSpeakerCalibrationData_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// GetRow reads the Grid.Row attached property of the element that raised the event. An
			// element with no row set returns 0, which matches no branch.
			int iRow = System.Windows.Controls.Grid.GetRow(e.Source as System.Windows.UIElement);
			if(iRow == 1)
			{
				// Only while isPlayPause is set: resets the speaker images and sets this speaker's
				// pressed image after that reset. It then stops the running test and starts a
				// continuous test with this row's value (0x4000000 here).
				if(isPlayPause)
				{
					AllSpeakerStoppedTested();
					imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDown");
					ctSpeakers.StopSpeakersTest();
					ctSpeakers.StartSpeakerTestContinuous(0x4000000);
				}
				RevealFL = false;
				RevealFR = false;
				RevealFCtr = false;
				RevealSL = false;
				RevealSR = false;
				RevealRL = false;
				RevealRR = false;
				RevealSubWoofer = true;
				RevealAddSubstractButtons(imgWoofer, true);
			}
			else if(iRow == 2)
			{
				if(isPlayPause)
				{
					AllSpeakerStoppedTested();
					imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
					ctSpeakers.StopSpeakersTest();
					ctSpeakers.StartSpeakerTestContinuous(0x80000);
				}
				RevealFL = true;
				RevealFR = false;
				RevealFCtr = false;
				RevealSL = false;
				RevealSR = false;
				RevealRL = false;
				RevealRR = false;
				RevealSubWoofer = false;
				RevealAddSubstractButtons(imgSpeakerFrontLeft, true);
			}
			else if(iRow == 3)
			{
				if(isPlayPause)
				{
					AllSpeakerStoppedTested();
					imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
					ctSpeakers.StopSpeakersTest();
					ctSpeakers.StartSpeakerTestContinuous(0x100000);
				}
				RevealFL = false;
				RevealFR = true;
				RevealFCtr = false;
				RevealSL = false;
				RevealSR = false;
				RevealRL = false;
				RevealRR = false;
				RevealSubWoofer = false;
				RevealAddSubstractButtons(imgSpeakerFrontRight, true);
			}
			else if(iRow == 4)
			{
				if(isPlayPause)
				{
					AllSpeakerStoppedTested();
					imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
					ctSpeakers.StopSpeakersTest();
					ctSpeakers.StartSpeakerTestContinuous(0x200000);
				}
				RevealFL = false;
				RevealFR = false;
				RevealFCtr = true;
				RevealSL = false;
				RevealSR = false;
				RevealRL = false;
				RevealRR = false;
				RevealSubWoofer = false;
				RevealAddSubstractButtons(imgSpeakerFrontCenter, true);
			}
			else if(iRow == 5)
			{
				if(isPlayPause)
				{
					AllSpeakerStoppedTested();
					imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
					ctSpeakers.StopSpeakersTest();
					ctSpeakers.StartSpeakerTestContinuous(0x400000);
				}
				RevealFL = false;
				RevealFR = false;
				RevealFCtr = false;
				RevealSL = true;
				RevealSR = false;
				RevealRL = false;
				RevealRR = false;
				RevealSubWoofer = false;
				RevealAddSubstractButtons(imgSpeakerMiddleLeft, true);
			}
			else if(iRow == 6)
			{
				if(isPlayPause)
				{
					AllSpeakerStoppedTested();
					imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
					ctSpeakers.StopSpeakersTest();
					ctSpeakers.StartSpeakerTestContinuous(0x800000);
				}
				RevealFL = false;
				RevealFR = false;
				RevealFCtr = false;
				RevealSL = false;
				RevealSR = true;
				RevealRL = false;
				RevealRR = false;
				RevealSubWoofer = false;
				RevealAddSubstractButtons(imgSpeakerMiddleRight, true);
			}
			else if(iRow == 7)
			{
				if(isPlayPause)
				{
					AllSpeakerStoppedTested();
					imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
					ctSpeakers.StopSpeakersTest();
					ctSpeakers.StartSpeakerTestContinuous(0x1000000);
				}
				RevealFL = false;
				RevealFR = false;
				RevealFCtr = false;
				RevealSL = false;
				RevealSR = false;
				RevealRL = true;
				RevealRR = false;
				RevealSubWoofer = false;
				RevealAddSubstractButtons(imgSpeakerBackLeft, true);
			}
			else if(iRow == 8)
			{
				if(isPlayPause)
				{
					AllSpeakerStoppedTested();
					imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
					ctSpeakers.StopSpeakersTest();
					ctSpeakers.StartSpeakerTestContinuous(0x2000000);
				}
				RevealFL = false;
				RevealFR = false;
				RevealFCtr = false;
				RevealSL = false;
				RevealSR = false;
				RevealRL = false;
				RevealRR = true;
				RevealSubWoofer = false;
				RevealAddSubstractButtons(imgSpeakerBackRight, true);
			}
		}
		
		/// <summary>
		/// Button visuals below follow one pattern: MouseDown shows "ButtonClick", MouseEnter
		/// "ButtonOver", MouseLeave "ButtonNormal". MouseUp, where handled, restores
		/// "ButtonNormal".
		/// </summary>
		private void imgPlayPauseForSpeakerCalibration_MouseDown(object sender, MouseButtonEventArgs e)
		{
			btnPlayPauseForSpeakerCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonClick");
		}
		private void imgPlayPauseForSpeakerCalibration_MouseEnter(object sender, MouseEventArgs e)
		{
			if(!isBtnTestSpeakerCalibration)
				btnPlayPauseForSpeakerCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonOver");
			else btnPlayPauseForSpeakerCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonOver");
		}
		private void imgPlayPauseForSpeakerCalibration_MouseLeave(object sender, MouseEventArgs e)
		{
			if(!isBtnTestSpeakerCalibration)
				btnPlayPauseForSpeakerCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonNormal");
			else btnPlayPauseForSpeakerCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonNormal");
		}
		
		private void lblTest_MouseDown(object sender, MouseButtonEventArgs e)
		{
			btnTest.Source = MeltazoUtil.GetResourceImageBrush("ButtonClick");
		}
		private void lblTest_MouseEnter(object sender, MouseEventArgs e)
		{
			btnTest.Source = MeltazoUtil.GetResourceImageBrush("ButtonOver");
		}
		private void lblTest_MouseLeave(object sender, MouseEventArgs e)
		{
			btnTest.Source = MeltazoUtil.GetResourceImageBrush("ButtonNormal");
		}
		
		/// <summary>
		/// Toggles the full speaker test on isTestEnable. Starting it changes the label to the stop
		/// text and runs TestRoundSpeakerthreadRun on a new thread. Stopping it restores the test
		/// text, resets the images, sets CurrentSpkIndex back to 0 and stops the test.
		/// </summary>
		private void lblTest_MouseUp(object sender, MouseButtonEventArgs e)
		{
			btnTest.Source = MeltazoUtil.GetResourceImageBrush("ButtonNormal");
			if(isTestEnable == false)
			{
				ctSpeakers.StartSpeakersTest();
				lblTest.Content = MeltazoUtil.GetResourceString("resStrStop");
				isTestEnable = true;
				
				// Saves THX state before it is switched off below. If GlobalTHXOnOff is already
				// true it stays true; otherwise it copies the mini panel checkbox. Doing this
				// after the switch-off would always save false.
				if(mymain.GlobalTHXOnOff == false)
				{
					if(mymain.BtnMiniApTHXOnOff.IsChecked == true)
						mymain.GlobalTHXOnOff = true;
					else
						mymain.GlobalTHXOnOff = false;
				}
				
				// Saves bass redirection for the same reason. Unchecking the box next raises its
				// Unchecked handler, which writes SpkSwfMgtEnable false and disables the gain
				// checkbox and slider.
				if(ckBassRedirection.IsChecked == true)
					BassRedirectionOnOff = true;
				else BassRedirectionOnOff = false;
				
				mymain.MiniSelectionPage.THXOnOff(false);
				mymain.BtnMiniApTHXOnOff.IsChecked = false;
				// THX and bass redirection are turned off and locked against input while the test
				// runs.
				mymain.BtnMiniApTHXOnOff.IsHitTestVisible = false;
				
				ckBassRedirection.IsChecked = false;
				ckBassRedirection.IsEnabled = false;
				
				// A fresh thread is created on every start, and TestRoundSpeakerThread holds the
				// latest one.
				TestRoundSpeakerThread = new System.Threading.Thread(new System.Threading.ThreadStart(TestRoundSpeakerthreadRun));
				TestRoundSpeakerThread.Start();
			}
			else
			{
				lblTest.Content = MeltazoUtil.GetResourceString("resStrTest");
				isTestEnable = false;
				AllSpeakerStoppedTested();
				ctSpeakers.CurrentSpkIndex = 0;
				ctSpeakers.StopSpeakersTest();
			}
		}
		
		private void ckSpeakerConfigurationAndCalibration_MouseDown(object sender, MouseButtonEventArgs e)
		{
			btnSpeakerConfigurationAndCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonClick");
		}
		private void ckSpeakerConfigurationAndCalibration_MouseEnter(object sender, MouseEventArgs e)
		{
			btnSpeakerConfigurationAndCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonOver");
		}
		private void ckSpeakerConfigurationAndCalibration_MouseLeave(object sender, MouseEventArgs e)
		{
			btnSpeakerConfigurationAndCalibration.Source = MeltazoUtil.GetResourceImageBrush("ButtonNormal");
		}
		private void ckSpeakerConfigurationAndCalibration_MouseUp(object sender, MouseButtonEventArgs e)
		{
			// Switches views based on isSpeakerCalibrationMode. On entering calibration, the seven
			// distance labels' texts are parsed with Convert.ToSingle under the current culture,
			// and the results are passed to SetSpeakerDelay with null as the last argument. Text
			// that is not a valid number makes Convert.ToSingle throw FormatException.
			if(isSpeakerCalibrationMode == false)
			{
				GoToSpeakerCalibrationPage();
				SetSpeakerDelay(Convert.ToSingle(lblFLDistance.Text), Convert.ToSingle(lblFRDistance.Text), Convert.ToSingle(lblFCtrDistance.Text), Convert.ToSingle(lblSLDistance.Text), Convert.ToSingle(lblSRDistance.Text), Convert.ToSingle(lblRLDistance.Text), Convert.ToSingle(lblRRDistance.Text), null);
			}
			else
			{
				GoToSpeakerConfigurationPage();

			}
		}
		
		private void lblClose_MouseDown(object sender, MouseButtonEventArgs e)
		{
			btnClose.Source = MeltazoUtil.GetResourceImageBrush("ButtonClick");
		}
		private void lblClose_MouseEnter(object sender, MouseEventArgs e)
		{
			btnClose.Source = MeltazoUtil.GetResourceImageBrush("ButtonOver");
		}
		private void lblClose_MouseLeave(object sender, MouseEventArgs e)
		{
			btnClose.Source = MeltazoUtil.GetResourceImageBrush("ButtonNormal");
		}
		private void lblClose_MouseUp(object sender, MouseButtonEventArgs e)
		{
			// Closing does not save page values here; it only asks the main window to restore its
			// previous profile.
			mymain.RetrievePreviousProfile();
		}
		/// <summary>
		/// Shows the bass-management caption and both checkboxes when GetParamBool returns true,
		/// and hides them otherwise. The onoff value it reads is not used.
		/// </summary>
		private void UpdateBassManagementVisibility()
		{
			bool onoff;
			if(MeltazoCtrl.GetParamBool(MeltazoControlID.SpkSwfMgtEnable, out onoff))
			{
				txtBassManagement.Visibility = Visibility.Visible;
				ckBassRedirection.Visibility = Visibility.Visible;
				ckSubwooferGain.Visibility = Visibility.Visible;
			}
			else
			{
				txtBassManagement.Visibility = Visibility.Hidden;
				ckBassRedirection.Visibility = Visibility.Hidden;
				ckSubwooferGain.Visibility = Visibility.Hidden;
			}
		}
	}
}
