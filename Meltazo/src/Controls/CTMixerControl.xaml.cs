/*
 * Wraps one mixer strip: a title, a volume slider, a mute toggle, an optional settings panel, a
 * listen check box and a retask button. Slider and mute changes are only re-raised as ValueChanged
 * and MuteButtonClick with this control as sender, so the owning page applies them. The listen box
 * and the retask button instead write straight to the device through MalCtrl. The endpoint ID,
 * handles and most support flags are kept here for the owner and are not read by this class.
 * MalControlID must be set before MalCtrl or MixerListenToDevice, because both setters query the
 * device at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// One endpoint's slider of the mixer: volume, mute and, where the device has them, listening to the input and its retask.
    /// </summary>
    public partial class CTMixerControl : UserControl
    {
        /// <summary>
        /// Kind of endpoint the strip stands for; it is stored in MixerControlType for the owner.
        /// </summary>
        public enum CTMixerControlType
        {
            CTMixerPlayback = 0,
            CTMixerRecording,
            CTMixerOutVolOfAudioInput
        }

        /// <summary>
        /// Three-way answer to whether the device offers a setting; NotChecked (0) is the starting
        /// value of every flag field below.
        /// </summary>
        public enum CTMixerSupportFlag
        {
            CTMixerNotChecked = 0,
            CTMixerNotSupported,
            CTMixerSupported
        }

        /// <summary>
        /// Only CTMixerSoundcoreMonitoring can make the listen check box appear (see
        /// UpdateListenToDevice); every other value keeps it collapsed.
        /// </summary>
        public enum CTMixerListenToDeviceFlag
        {
            CTMixerNotChecked = 0,
            CTMixerNotSupported,
            CTMixerHardwareMonitoring,
            CTMixerSoundcoreMonitoring,
            CTMixerSoftwareMonitoring
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
        public event RoutedEventHandler MuteButtonClick;

        public CTMixerControlType MixerControlType = CTMixerControlType.CTMixerPlayback;
        public String MixerEndpointID = "";
        public IntPtr VolumeHandle = IntPtr.Zero;
        public IntPtr MuteHandle = IntPtr.Zero;
        /// <summary>
        /// The device parameter that the listen check box reads and writes, and the one that
        /// UpdateListenToDevice queries.
        /// </summary>
        public MeltazoControlID MalControlID = MeltazoControlID.Invalid;
        public CTMixerSupportFlag MixerBalance = CTMixerSupportFlag.CTMixerNotChecked;
        public CTMixerSupportFlag MixerMicBoost = CTMixerSupportFlag.CTMixerNotChecked;
        public CTMixerSupportFlag MixerMicAGC = CTMixerSupportFlag.CTMixerNotChecked;

        private CTMixerSupportFlag _mixerdeviceretask = CTMixerSupportFlag.CTMixerNotChecked;
        private CTMixerListenToDeviceFlag _mixerlistentodevice = CTMixerListenToDeviceFlag.CTMixerNotChecked;
        private MeltazoControl _malctrl = null;

        public CTMixerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The device control that listening to the input and the retask go through (set by the page that shows the mixer)
        /// </summary>
        public MeltazoControl MalCtrl
        {
            get { return _malctrl; }
            // The setter re-runs UpdateListenToDevice, so the listen box follows whichever of
            // MalCtrl and MixerListenToDevice is set last.
            set { _malctrl = value; UpdateListenToDevice(); }
        }

        public String MixerTitle
        {
            get { return txtMixerTitle.Text; }
            set { txtMixerTitle.Text = value; }
        }

        public double MasterVolume
        {
            get { return sldrMixerVolume.Value; }
            set { sldrMixerVolume.Value = value; }
        }

        public bool IsMute
        {
            get { return btnMixerMute.IsChecked == true; }
            set { btnMixerMute.IsChecked = value; }
        }

        public bool EnableMixerSettings
        {
            get { return spnlMixerSettings.Visibility == Visibility.Visible; }
            set { spnlMixerSettings.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public CTMixerSupportFlag MixerDeviceRetask
        {
            get { return _mixerdeviceretask; }
            set
            {
                _mixerdeviceretask = value;
                // The retask button shows only for Supported; NotChecked and NotSupported both
                // collapse it.
                btnMixerRetask.Visibility = (value == CTMixerSupportFlag.CTMixerSupported) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public CTMixerListenToDeviceFlag MixerListenToDevice
        {
            get { return _mixerlistentodevice; }
            set { _mixerlistentodevice = value; UpdateListenToDevice(); }
        }

        // Listening through the sound core is a device parameter (MalControlID)
        private void UpdateListenToDevice()
        {
            bool bListen = false;
            // The box shows only when all three hold: sound-core monitoring, a device control, and
            // a successful read of MalControlID. If any test fails, && skips the read and bListen
            // stays false, so a hidden box is also unchecked.
            ckboxMixerListen.Visibility = (MixerListenToDevice == CTMixerListenToDeviceFlag.CTMixerSoundcoreMonitoring && MalCtrl != null &&
                                           MalCtrl.GetParamBool(MalControlID, out bListen)) ? Visibility.Visible : Visibility.Collapsed;
            ckboxMixerListen.IsChecked = bListen;
        }

        private void sldrMixerVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ValueChanged != null) ValueChanged(this, e);
        }

        private void btnMixerMute_Click(object sender, RoutedEventArgs e)
        {
            if (MuteButtonClick != null) MuteButtonClick(this, e);
        }

        private void ckboxMixerListen_Click(object sender, RoutedEventArgs e)
        {
            // Without a device control, a click only toggles the box on screen.
            if (MalCtrl != null) MalCtrl.SetParamBool(MalControlID, ckboxMixerListen.IsChecked == true);
        }

        private void btnMixerRetask_Click(object sender, RoutedEventArgs e)
        {
            RetaskDialog ARetaskDialog = new RetaskDialog();
            ARetaskDialog.Owner = Window.GetWindow(this);
            uint AInputID;
            // The chosen input is written as the mixer's multiplex input only when the dialog
            // returns true; a cancel changes nothing.
            if (ARetaskDialog.ShowGetRetaskID(MalCtrl, out AInputID))
                MalCtrl.SetParamInt(MeltazoControlID.MixerMultiplexInput, AInputID);
        }
    }
}
