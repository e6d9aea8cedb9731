/*
 * Shows a page's title and text from string resources and, when the page has a demo clip, lets the
 * user play it in the shared LordaVioWindow over the page's demo area. The constructor builds the
 * controls. Play and Stop both go through PlayDemo. The player's events arrive in
 * OnLordaVioCallback, which sets the Play and Stop buttons to match the playback state. The window
 * is fetched and the callback registered on the first Play. UnloadPage releases both when the page
 * unloads, so the next Play fetches and registers again.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Base of the demo pages: a title and a text, and for a page with a demo clip its Play and Stop
    /// (the clip beside the exe, played in the shared LordaVioWindow over the page's demo area)
    /// </summary>
    public class MeltazoDemoPage : MeltazoPage
    {
        private CTAudioLibrary AudioLib;
        private string DemoFilename;
        private LordaVioWindow winCTMPlayer = null;
        private MalLordaVioEventDelegate LordaVioCallback;
        /// <summary>
        /// The player is placed 1 px inside this grid on each side, so the gray border stays
        /// visible: at 398 x 225 the clip fills 396 x 223.
        /// </summary>
        private Grid gridDemo = new Grid() { Width = 398, Height = 225, HorizontalAlignment = HorizontalAlignment.Left };   // the player window's size
        private Button btnDemoPlay = new Button() { Margin = new Thickness(0, 0, 8, 0) };
        private Button btnDemoStop = new Button() { IsEnabled = false };

        public MeltazoDemoPage(string ATitleKey, string ATextKey, CTAudioLibrary AAudioLib, string ADemoFile)
        {
            StackPanel spnlDemo = new StackPanel() { Margin = new Thickness(10) };
            Label lblTitle = new Label() { FontSize = 16 };
            lblTitle.SetResourceReference(ContentControl.ContentProperty, ATitleKey);
            TextBlock tblkText = new TextBlock() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(5, 0, 5, 10) };
            tblkText.SetResourceReference(TextBlock.TextProperty, ATextKey);
            spnlDemo.Children.Add(lblTitle);
            spnlDemo.Children.Add(tblkText);
            Content = spnlDemo;

            // A page without a clip stays title and text only: AudioLib, the callback and the
            // Unloaded handler are left unset and no buttons are added.
            if (ADemoFile == null) return;

            AudioLib = AAudioLib;
            // A relative file name resolves against the exe's folder, whatever the current
            // directory is.
            DemoFilename = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ADemoFile);
            LordaVioCallback = new MalLordaVioEventDelegate(OnLordaVioCallback);

            StackPanel spnlDemoCtrls = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 5, 0, 0) };
            btnDemoPlay.SetResourceReference(ContentControl.ContentProperty, "resStrPlay");
            btnDemoStop.SetResourceReference(ContentControl.ContentProperty, "resStrStop");
            btnDemoPlay.Click += delegate { PlayDemo(true); };
            btnDemoStop.Click += delegate { PlayDemo(false); };
            spnlDemoCtrls.Children.Add(btnDemoPlay);
            spnlDemoCtrls.Children.Add(btnDemoStop);
            gridDemo.Children.Add(new Border() { BorderThickness = new Thickness(1), BorderBrush = System.Windows.Media.Brushes.Gray });
            spnlDemo.Children.Add(gridDemo);
            spnlDemo.Children.Add(spnlDemoCtrls);
            // Unloading stops the clip and unregisters the callback, so the shared window stops
            // calling into a page that is no longer shown.
            Unloaded += delegate { UnloadPage(); };
        }

        /// <summary>
        /// Also safe without a clip: PlayDemo(false) only calls Stop when a player window exists,
        /// then resets the buttons.
        /// </summary>
        public void StopActivities()
        {
            PlayDemo(false);
        }

        public void UnloadPage()
        {
            if (winCTMPlayer != null)
            {
                PlayDemo(false);
                winCTMPlayer.UnRegisterLordaVioCallback(LordaVioCallback);
                // Clearing the field makes the next Play fetch the window and register the
                // callback again.
                winCTMPlayer = null;
            }
        }

        private void PlayDemo(bool APlay)
        {
            if (APlay)
            {
                if (winCTMPlayer == null)
                {
                    winCTMPlayer = CTSingleMediaPlayerMgr.GetLordaVioWindow();
                    // With no window available, Play does nothing and its button stays enabled.
                    if (winCTMPlayer == null) return;
                    winCTMPlayer.RegisterLordaVioCallback(LordaVioCallback);
                }

                // The output device is set on every Play, so the clip follows the current playback
                // device.
                winCTMPlayer.SetEndpointID(AudioLib.PlaybackEndpointID);
                // If the file won't open, the buttons are left as they were.
                if (!winCTMPlayer.OpenURL(DemoFilename)) return;

                // The position is taken relative to the main window, and the player is positioned
                // relative to that same window.
                Point point = gridDemo.TranslatePoint(new Point(0, 0), Application.Current.MainWindow);
                winCTMPlayer.SetPlayerRelativePoint(point.X + 1, point.Y + 1);
                winCTMPlayer.SetPlayerSize(gridDemo.ActualWidth - 2, gridDemo.ActualHeight - 2);
                // Stop is enabled only once the PlaybackStarted event arrives.
                btnDemoPlay.IsEnabled = false;
                winCTMPlayer.Play();
            }
            else
            {
                if (winCTMPlayer != null) winCTMPlayer.Stop();
                btnDemoPlay.IsEnabled = true;
                btnDemoStop.IsEnabled = false;
            }
        }

        private void OnLordaVioCallback(MalLordaVioEventType eventType, uint uEventData)
        {
            switch (eventType)
            {
                case MalLordaVioEventType.PlaybackStarted:
                    // The window is shown only once playback has actually started.
                    winCTMPlayer.Show();
                    btnDemoStop.IsEnabled = true;
                    break;
                case MalLordaVioEventType.PlaybackStopped:
                    btnDemoPlay.IsEnabled = true;
                    btnDemoStop.IsEnabled = false;
                    break;
                case MalLordaVioEventType.PlaybackCompleted:
                    // A finished clip goes through the same path as Stop, which re-enables Play
                    // and disables Stop.
                    PlayDemo(false);
                    break;
            }
        }
    }
}
