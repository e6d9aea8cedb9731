/*
 * Shows one hardware profile as a clickable avatar button with a title. AssignHWProfile takes a
 * profile object, reads its name through MeltazoHWProfileUtil and its avatar number, and turns
 * that number into a named style resource that is applied to the button. A null profile hides the
 * button and resets the name and number. The button's nullable checked state doubles as a
 * three-way selection state, and clicks are passed on to listeners with the control itself as the
 * argument.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for CTProfileAvatar.xaml
    /// </summary>
    public partial class CTProfileAvatar : UserControl
    {
        /// <summary>
        /// Each value maps to one IsChecked value of AvatarButton through CurrentAvatarState: true,
        /// false and null, in that order.
        /// </summary>
        public enum AvatarState
        {
            SelectedWithSBXOn = 0,
            SelectedWithSBXOff,
            Unselected
        }
        /// <summary>
        /// Profile last passed to AssignHWProfile, or null; it is exposed read-only through
        /// HWProfile.
        /// </summary>
        private HWProfileObject HWProObject = null;
        public event ProfileAvatarSelectedEventHandler ProfileAvatarMouseClick;
        /// <summary>
        /// Starts at 0, so a first assignment of 0 counts as no change and loads no style.
        /// </summary>
        private int _avatarid;

        public string ProfileName
        {
            get
            {
                return TitleText.Text;
            }
            set
            {
                TitleText.Text = value;
            }
        }

        public int AvatarID
        {
            set
            {
                string AvatarStyleName = "";
                // Reassigning the current number does nothing, so the style resource is looked up
                // only when the number actually changes.
                if (value != _avatarid)
                {
                    _avatarid = value;
                    // Numbers 1 to 16 pick a named style, and anything else, including 0 and
                    // negatives, picks Default; for example 7 becomes BoomingBass and then the
                    // resource key AvatarStyleBoomingBass.
                    switch (_avatarid)
                    {
                        case 1: AvatarStyleName = "DynamicBoost"; break;
                        case 2: AvatarStyleName = "VolumeEqualizer"; break;
                        case 3: AvatarStyleName = "VolumeAmplifier"; break;
                        case 4: AvatarStyleName = "ClearDialog"; break;
                        case 5: AvatarStyleName = "WarmSound"; break;
                        case 6: AvatarStyleName = "VocalPurity"; break;
                        case 7: AvatarStyleName = "BoomingBass"; break;
                        case 8: AvatarStyleName = "AdaptiveVolume"; break;
                        case 9: AvatarStyleName = "PositionalAudio"; break;
                        case 10: AvatarStyleName = "CinematicAction"; break;
                        case 11: AvatarStyleName = "StadiumSurround"; break;
                        case 12: AvatarStyleName = "ClearComms"; break;
                        case 13: AvatarStyleName = "VoiceCall"; break;
                        case 14: AvatarStyleName = "NoiseElimination"; break;
                        case 15: AvatarStyleName = "SpeechToText"; break;
                        case 16: AvatarStyleName = "VoiceMorph"; break;
                        default: AvatarStyleName = "Default"; break;
                    }
                    LoadAvatarStyle(AvatarStyleName);

                }
            }
            get
            {
                return _avatarid;
            }
        }

        public AvatarState CurrentAvatarState
        {
            get
            {
                // A null IsChecked maps to Unselected; otherwise true and false give the two
                // selected states.
                if (AvatarButton.IsChecked.HasValue)
                    return (AvatarButton.IsChecked==true) ? AvatarState.SelectedWithSBXOn : AvatarState.SelectedWithSBXOff;
                else
                    return AvatarState.Unselected;
            }
            set
            {
               switch (value)
               {
                   case AvatarState.SelectedWithSBXOn:
                       AvatarButton.IsChecked = true; break;
                   case AvatarState.SelectedWithSBXOff:
                       AvatarButton.IsChecked = false; break;
                   case AvatarState.Unselected:
                       AvatarButton.IsChecked = null; break;
               }
            }
        }

        public HWProfileObject HWProfile
        {
            get
            {
                return HWProObject;
            }
        }

        private void LoadAvatarStyle(string AAvatarName)
        {
            // Resource keys are the avatar name with an AvatarStyle prefix, searched from this
            // control up through its parents and then the application resources.
            string StyleName = "AvatarStyle" + AAvatarName;
            try
            {
                // FindResource throws when the key is not found; the exception is swallowed, so
                // the button keeps its previous style.
                AvatarButton.Style = (Style)this.FindResource(StyleName);
            }
            catch (Exception)
            { }
        }

        public CTProfileAvatar()
        {
            InitializeComponent();
        }

        public void AssignHWProfile(HWProfileObject AHWProfile)
        {
            HWProObject = AHWProfile;
            // With no profile the button is hidden rather than collapsed, so it keeps its layout
            // space, and AvatarID 0 selects the Default style unless 0 was already current.
            if (HWProObject != null)
            {
                AvatarButton.Visibility = Visibility.Visible;
                ProfileName = MeltazoHWProfileUtil.GetHWProfileName(HWProObject.MainIndex, HWProObject.SubIndex);
                AvatarID = HWProObject.AvatarID;
            }
            else
            {
                AvatarButton.Visibility = Visibility.Hidden;
                ProfileName = "";
                AvatarID = 0;
            }
        }

        private void AvatarButton_Click(object sender, RoutedEventArgs e)
        {
            // Listeners receive this control, so they can read HWProfile and CurrentAvatarState
            // from it.
            if (ProfileAvatarMouseClick != null)
                ProfileAvatarMouseClick(this);
        }
    }
}
