/*
 * Backs a profile button that shows a main title, an optional subtitle, an avatar image and a
 * highlight marking the current selection, and raises ProfileButtonClick when its inner button is
 * clicked. Title, subtitle and highlight values live directly in the named XAML elements, so the
 * properties read back whatever those elements show; SettingsSelected and FeaturesID are only held
 * for callers and change nothing on screen here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for CTProfileButton.xaml
    /// </summary>
    public partial class CTProfileButton : UserControl
    {
        private bool _settingsselected = false;
        private MeltazoFeaturesID _featuresid = MeltazoFeaturesID.THXTruStudioPro;

        /// <summary>
        /// Registered as a dependency property so the avatar image can be bound or styled from
        /// XAML; it has no default value and no change callback.
        /// </summary>
        public static readonly DependencyProperty ProfileAvatarProperty =
            DependencyProperty.Register("ProfileAvatar", typeof(ImageSource), typeof(CTProfileButton));
        
        public string ProfileMainTitle
        {
            get
            {
                return MainTitleTextBlock.Text;
            }
            set
            {
                MainTitleTextBlock.Text = value;
            }
        }
        public string ProfileSubTitle
        {
            get
            {
                return SubTitleTextBlock.Text;
            }
            set
            {
                SubTitleTextBlock.Text = value;
                // An empty subtitle collapses its text block, so it takes no space in the layout.
                SubTitleTextBlock.Visibility = ( SubTitleTextBlock.Text == "" ) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public ImageSource ProfileAvatar
        {
            get
            {
                return (ImageSource)GetValue(ProfileAvatarProperty);
            }
            set
            {
                SetValue(ProfileAvatarProperty, value);
            }

        }
        

        public CTProfileButton()
        {
            InitializeComponent();
            // Starts with both the subtitle and the highlight collapsed, so a new button shows
            // only its main title until set otherwise.
            ProfileSubTitle = "";
            CurrentSelected = false;
        }

        public bool SettingsSelected
        {
            get
            {
                return _settingsselected;
            }
            set
            {
                _settingsselected = value;
            }
        }

        public bool CurrentSelected
        {
            get
            {
                // Selection has no separate field: it is true exactly when the highlight image is
                // visible.
                return (ImageHighlight.Visibility == Visibility.Visible);
            }
            set
            {
                ImageHighlight.Visibility = (value) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public MeltazoFeaturesID FeaturesID
        {
            get
            {
                return _featuresid;
            }
            set
            {
                _featuresid = value;
            }
        }


        public event RoutedEventHandler ProfileButtonClick;
        private void MainButton_Click(object sender, RoutedEventArgs e)
        {
            // Forwards the original event arguments, but with this control as the sender.
            if (ProfileButtonClick != null) ProfileButtonClick(this, e);
        }

        
        
    }
}
