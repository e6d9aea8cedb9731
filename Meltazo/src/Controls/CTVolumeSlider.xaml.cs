/*
 * Forwards VolumeValue and IsMute straight to the inner slider and mute toggle. Their change and
 * click events are re-raised with this control as sender, and the owner applies them to the
 * device.
 */
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Vertical master volume slider (0 - 100) with its value label and a mute button
    /// </summary>
    public partial class CTVolumeSlider : UserControl
    {
        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
        public event RoutedEventHandler MuteClick;

        public CTVolumeSlider()
        {
            InitializeComponent();
        }

        public double VolumeValue
        {
            get { return MainSlider.Value; }
            set { MainSlider.Value = value; }
        }

        public bool IsMute
        {
            // IsChecked is a nullable bool, so comparing it with true reads an indeterminate state
            // as not muted.
            get { return (MuteButton.IsChecked == true); }
            set { MuteButton.IsChecked = value; }
        }

        private void MainSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ValueChanged != null) ValueChanged(this, e);
        }

        private void MuteButton_Click(object sender, RoutedEventArgs e)
        {
            if (MuteClick != null) MuteClick(this, e);
        }
    }
}
