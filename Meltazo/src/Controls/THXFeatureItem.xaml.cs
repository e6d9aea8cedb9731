/*
 * Draws one effect tile: a button whose look comes from three images per effect mode (Normal,
 * Down, Over), plus an on/off check box, and passes the button and check box events on to the host
 * with this control as the sender. Mode picks which of the five image sets is live and sets the
 * tooltip. ItemFocus switches that set between its Normal and Down images, and the mouse enter and
 * leave handlers swap in the Over image and then put things back. The two saved visibility fields
 * carry the Normal and Down state across a hover, and SetFocus rewrites them so that a focus
 * change made during a hover still holds after the pointer leaves. Mode has to be set before
 * ItemFocus or hovering changes anything on screen, because with the default THXEffectNone every
 * switch here matches no case.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for THXFeatureItem.xaml
    /// </summary>
    public partial class THXFeatureItem : UserControl
    {
        /// <summary>
        /// Raised after the inner button is clicked, with this control as the sender rather than
        /// the inner button, so a handler shared by several tiles can tell which tile fired.
        /// </summary>
        public event RoutedEventHandler Button_Click;
        /// <summary>
        /// Backing field for ItemFocus; the mouse handlers read it through the property to choose
        /// between their unfocused and focused branches.
        /// </summary>
        private bool _ItemIsFocus = false;
        /// <summary>
        /// Starts as THXEffectNone, which no switch in this class handles, so until Mode is
        /// assigned, focus and hover changes touch no image.
        /// </summary>
        private THXEffectControl.THXEffectMode _Mode = THXEffectControl.THXEffectMode.THXEffectNone;
        /// <summary>
        /// Only the getter reads this field; the enabled state on screen comes from the IsEnabled
        /// flags that the setter pushes onto each child element.
        /// </summary>
        private bool _ItemIsEnabled = true;

        public THXFeatureItem()
        {
            // Loads the XAML that defines the button, the check box and the Normal, Down and Over
            // images used by every member below.
            InitializeComponent();
        }

        public event RoutedEventHandler CheckBox_Unchecked;
        /// <summary>
        /// Re-raises the check box's Unchecked event with this control as the sender; when no
        /// handler is attached, nothing happens.
        /// </summary>
        private void ChkOnOff_Unchecked(object sender, RoutedEventArgs e)
        {
            if (CheckBox_Unchecked != null)
            {
                CheckBox_Unchecked(this, e);
            }
        }

        public event RoutedEventHandler CheckBox_Checked;
        /// <summary>
        /// Same forwarding for Checked; it also fires when IsChecked is set from code, not only on
        /// a user toggle.
        /// </summary>
        private void ChkOnOff_Checked(object sender, RoutedEventArgs e)
        {
            if (CheckBox_Checked != null)
            {
                CheckBox_Checked(this, e);
            }
        }

        public event RoutedEventHandler CheckBox_Click;
        /// <summary>
        /// A user toggle raises both Click and Checked or Unchecked, so a host listening to both
        /// hears each toggle twice; setting IsChecked from code raises no Click.
        /// </summary>
        private void ChkOnOff_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_Click != null) CheckBox_Click(this, e);
        }

        /// <summary>
        /// Forwards the inner button's click as Button_Click; the tile does not change ItemFocus on
        /// its own, so any pressed look after a click depends on the host setting ItemFocus.
        /// </summary>
        private void BtnTHXFeatureItem_Click(object sender, RoutedEventArgs e)
        {
            if (Button_Click != null)
            {
                Button_Click(this, e);
            }
        }

        /// <summary>
        /// Hover entry, chosen by the focus state at the moment the pointer arrives. For example,
        /// an unfocused tile showing Normal Visible and Down Collapsed saves those two values,
        /// hides both images and shows only Over.
        /// </summary>
        private void BtnTHXFeatureItem_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!ItemFocus)
            {
                switch (Mode)
                {
                    case THXEffectControl.THXEffectMode.THXEffectBass:
                        // The save has to come before the collapse lines, or it would record
                        // Collapsed and MouseLeave would then leave the tile showing no image.
                        SavedNormalVisibility = ImageTHXEffectBassNormal.Visibility;
                        SavedDownVisibility = ImageTHXEffectBassDown.Visibility;
                        ImageTHXEffectBassNormal.Visibility = Visibility.Collapsed;
                        ImageTHXEffectBassDown.Visibility = Visibility.Collapsed;
                        ImageTHXEffectBassOver.Visibility = Visibility.Visible;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectCrystalizer:
                        SavedNormalVisibility = ImageTHXEffectCrystalizerNormal.Visibility;
                        SavedDownVisibility = ImageTHXEffectCrystalizerDown.Visibility;
                        ImageTHXEffectCrystalizerNormal.Visibility = Visibility.Collapsed;
                        ImageTHXEffectCrystalizerDown.Visibility = Visibility.Collapsed;
                        ImageTHXEffectCrystalizerOver.Visibility = Visibility.Visible;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectDialogPlus:
                        SavedNormalVisibility = ImageTHXEffectDialogPlusNormal.Visibility;
                        SavedDownVisibility = ImageTHXEffectDialogPlusDown.Visibility;
                        ImageTHXEffectDialogPlusNormal.Visibility = Visibility.Collapsed;
                        ImageTHXEffectDialogPlusDown.Visibility = Visibility.Collapsed;
                        ImageTHXEffectDialogPlusOver.Visibility = Visibility.Visible;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectSmartVolume:
                        SavedNormalVisibility = ImageTHXEffectSmartVolumeNormal.Visibility;
                        SavedDownVisibility = ImageTHXEffectSmartVolumeDown.Visibility;
                        ImageTHXEffectSmartVolumeNormal.Visibility = Visibility.Collapsed;
                        ImageTHXEffectSmartVolumeDown.Visibility = Visibility.Collapsed;
                        ImageTHXEffectSmartVolumeOver.Visibility = Visibility.Visible;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectSurround:
                        SavedNormalVisibility = ImageTHXEffectSurroundNormal.Visibility;
                        SavedDownVisibility = ImageTHXEffectSurroundDown.Visibility;
                        ImageTHXEffectSurroundNormal.Visibility = Visibility.Collapsed;
                        ImageTHXEffectSurroundDown.Visibility = Visibility.Collapsed;
                        ImageTHXEffectSurroundOver.Visibility = Visibility.Visible;
                        break;
                }
            }
            else
            {
                // A focused tile saves nothing: it hides Down and shows Over, and the focused
                // branch of MouseLeave shows Down again whatever values were saved.
                switch (Mode)
                {
                    case THXEffectControl.THXEffectMode.THXEffectBass:
                        if (ImageTHXEffectBassDown.Visibility == Visibility.Visible) ImageTHXEffectBassDown.Visibility = Visibility.Collapsed;
                        ImageTHXEffectBassOver.Visibility = Visibility.Visible;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectCrystalizer:
                        if (ImageTHXEffectCrystalizerDown.Visibility == Visibility.Visible) ImageTHXEffectCrystalizerDown.Visibility = Visibility.Collapsed;
                        ImageTHXEffectCrystalizerOver.Visibility = Visibility.Visible;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectDialogPlus:
                        if (ImageTHXEffectDialogPlusDown.Visibility == Visibility.Visible) ImageTHXEffectDialogPlusDown.Visibility = Visibility.Collapsed;
                        ImageTHXEffectDialogPlusOver.Visibility = Visibility.Visible;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectSmartVolume:
                        if (ImageTHXEffectSmartVolumeDown.Visibility == Visibility.Visible) ImageTHXEffectSmartVolumeDown.Visibility = Visibility.Collapsed;
                        ImageTHXEffectSmartVolumeOver.Visibility = Visibility.Visible;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectSurround:
                        if (ImageTHXEffectSurroundDown.Visibility == Visibility.Visible) ImageTHXEffectSurroundDown.Visibility = Visibility.Collapsed;
                        ImageTHXEffectSurroundOver.Visibility = Visibility.Visible;
                        break;
                }

            }
        }

        /// <summary>
        /// Hover exit, the mirror of MouseEnter. The branch follows ItemFocus at leave time, not at
        /// enter time, so if focus was set while the pointer was over the tile, the focused branch
        /// runs here even though MouseEnter took the unfocused one.
        /// </summary>
        private void BtnTHXFeatureItem_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the values saved by MouseEnter, or by SetFocus if focus was cleared during
            // the hover; in that case they are Normal Visible and Down Collapsed.
            if (!ItemFocus)
            {
                switch (Mode)
                {
                    case THXEffectControl.THXEffectMode.THXEffectBass:
                        ImageTHXEffectBassOver.Visibility = Visibility.Collapsed;
                        ImageTHXEffectBassNormal.Visibility = SavedNormalVisibility;
                        ImageTHXEffectBassDown.Visibility = SavedDownVisibility;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectCrystalizer:
                        ImageTHXEffectCrystalizerOver.Visibility = Visibility.Collapsed;
                        ImageTHXEffectCrystalizerNormal.Visibility = SavedNormalVisibility;
                        ImageTHXEffectCrystalizerDown.Visibility = SavedDownVisibility;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectDialogPlus:
                        ImageTHXEffectDialogPlusOver.Visibility = Visibility.Collapsed;
                        ImageTHXEffectDialogPlusNormal.Visibility = SavedNormalVisibility;
                        ImageTHXEffectDialogPlusDown.Visibility = SavedDownVisibility;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectSmartVolume:
                        ImageTHXEffectSmartVolumeOver.Visibility = Visibility.Collapsed;
                        ImageTHXEffectSmartVolumeNormal.Visibility = SavedNormalVisibility;
                        ImageTHXEffectSmartVolumeDown.Visibility = SavedDownVisibility;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectSurround:
                        ImageTHXEffectSurroundOver.Visibility = Visibility.Collapsed;
                        ImageTHXEffectSurroundNormal.Visibility = SavedNormalVisibility;
                        ImageTHXEffectSurroundDown.Visibility = SavedDownVisibility;
                        break;
                }
            }
            else
            {
                // Focused exit always ends with Down visible and Over hidden, the same images
                // SetFocus(true) leaves.
                switch (Mode)
                {
                    case THXEffectControl.THXEffectMode.THXEffectBass:
                        if (ImageTHXEffectBassOver.Visibility == Visibility.Visible) ImageTHXEffectBassOver.Visibility = Visibility.Collapsed;
                        ImageTHXEffectBassDown.Visibility = Visibility.Visible;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectCrystalizer:
                        if (ImageTHXEffectCrystalizerOver.Visibility == Visibility.Visible) ImageTHXEffectCrystalizerOver.Visibility = Visibility.Collapsed;
                        ImageTHXEffectCrystalizerDown.Visibility = Visibility.Visible;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectDialogPlus:
                        if (ImageTHXEffectDialogPlusOver.Visibility == Visibility.Visible) ImageTHXEffectDialogPlusOver.Visibility = Visibility.Collapsed;
                        ImageTHXEffectDialogPlusDown.Visibility = Visibility.Visible;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectSmartVolume:
                        if (ImageTHXEffectSmartVolumeOver.Visibility == Visibility.Visible) ImageTHXEffectSmartVolumeOver.Visibility = Visibility.Collapsed;
                        ImageTHXEffectSmartVolumeDown.Visibility = Visibility.Visible;
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectSurround:
                        if (ImageTHXEffectSurroundOver.Visibility == Visibility.Visible) ImageTHXEffectSurroundOver.Visibility = Visibility.Collapsed;
                        ImageTHXEffectSurroundDown.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        /// <summary>
        /// Normal and Down visibility for an unfocused MouseLeave to restore, shared by all five
        /// modes because only one mode's images are live at a time. MouseEnter writes them on an
        /// unfocused hover and SetFocus on every focus change; before either runs they hold the
        /// enum default, Visible.
        /// </summary>
        private Visibility SavedNormalVisibility;
        private Visibility SavedDownVisibility;

        /// <summary>
        /// Applies a focus state to the current mode's Normal and Down images: focused shows Down
        /// and hides Normal, unfocused does the reverse. Only the ItemFocus setter calls it.
        /// </summary>
        private void SetFocus(bool focus)
        {
            Visibility NormalVisibility;
            Visibility DownVisibility;
            if (focus)
            {
                NormalVisibility = Visibility.Collapsed;
                DownVisibility = Visibility.Visible;
            }
            else
            {
                NormalVisibility = Visibility.Visible;
                DownVisibility = Visibility.Collapsed;
            }
            SavedNormalVisibility = NormalVisibility;     // what MouseLeave restores
            SavedDownVisibility = DownVisibility;

            // With THXEffectNone no case matches, so only the saved values change and the images
            // stay as they were.
            switch (Mode)
            {
                case THXEffectControl.THXEffectMode.THXEffectBass:
                    ImageTHXEffectBassNormal.Visibility = NormalVisibility;
                    ImageTHXEffectBassDown.Visibility = DownVisibility;
                    // Only focusing hides Over; unfocusing leaves it alone, so clearing focus
                    // while the pointer is over the tile keeps Over showing next to Normal until
                    // MouseLeave hides it.
                    if (focus)
                    {
                        ImageTHXEffectBassOver.Visibility = Visibility.Collapsed;
                    }
                    break;
                case THXEffectControl.THXEffectMode.THXEffectCrystalizer:
                    ImageTHXEffectCrystalizerNormal.Visibility = NormalVisibility;
                    ImageTHXEffectCrystalizerDown.Visibility = DownVisibility;
                    if (focus)
                    {
                        ImageTHXEffectCrystalizerOver.Visibility = Visibility.Collapsed;
                    }
                    break;
                case THXEffectControl.THXEffectMode.THXEffectDialogPlus:
                    ImageTHXEffectDialogPlusNormal.Visibility = NormalVisibility;
                    ImageTHXEffectDialogPlusDown.Visibility = DownVisibility;
                    if (focus)
                    {
                        ImageTHXEffectDialogPlusOver.Visibility = Visibility.Collapsed;
                    }
                    break;
                case THXEffectControl.THXEffectMode.THXEffectSmartVolume:
                    ImageTHXEffectSmartVolumeNormal.Visibility = NormalVisibility;
                    ImageTHXEffectSmartVolumeDown.Visibility = DownVisibility;
                    if (focus)
                    {
                        ImageTHXEffectSmartVolumeOver.Visibility = Visibility.Collapsed;
                    }
                    break;
                case THXEffectControl.THXEffectMode.THXEffectSurround:
                    ImageTHXEffectSurroundNormal.Visibility = NormalVisibility;
                    ImageTHXEffectSurroundDown.Visibility = DownVisibility;
                    if(focus)
                    {
                        ImageTHXEffectSurroundOver.Visibility = Visibility.Collapsed;
                    }
                    break;
            }
        }

        /// <summary>
        /// Every assignment redraws through SetFocus, even when the value does not change, and so
        /// also resets the saved hover state.
        /// </summary>
        public bool ItemFocus
        {
            get
            {
                return _ItemIsFocus;
            }
            set
            {
                _ItemIsFocus = value;
                SetFocus(_ItemIsFocus);
            }
        }

        public THXEffectControl.THXEffectMode Mode
        {
            get
            {
                return _Mode;
            }
            set
            {
                // reset
                if (_Mode != THXEffectControl.THXEffectMode.THXEffectNone)
                {
                    // Hides the outgoing mode's Normal image; this has to run before _Mode is
                    // overwritten, because the old mode is what picks the image.
                    switch (_Mode)
                    {
                        case THXEffectControl.THXEffectMode.THXEffectBass:
                            ImageTHXEffectBassNormal.Visibility = Visibility.Collapsed;
                            break;
                        case THXEffectControl.THXEffectMode.THXEffectCrystalizer:
                            ImageTHXEffectCrystalizerNormal.Visibility = Visibility.Collapsed;
                            break;
                        case THXEffectControl.THXEffectMode.THXEffectDialogPlus:
                            ImageTHXEffectDialogPlusNormal.Visibility = Visibility.Collapsed;
                            break;
                        case THXEffectControl.THXEffectMode.THXEffectSmartVolume:
                            ImageTHXEffectSmartVolumeNormal.Visibility = Visibility.Collapsed;
                            break;
                        case THXEffectControl.THXEffectMode.THXEffectSurround:
                            ImageTHXEffectSurroundNormal.Visibility = Visibility.Collapsed;
                            break;
                    }
                }
                _Mode = value;
                // Shows the new mode's Normal image and loads its tooltip text from resources
                // through MeltazoUtil.GetResourceString. THXEffectNone matches no case, leaving no
                // image shown and the earlier tooltip in place. The Normal image is shown even if
                // ItemFocus is already true, so set ItemFocus again after changing Mode to get the
                // Down image.
                switch (_Mode)
                {
                    case THXEffectControl.THXEffectMode.THXEffectBass:
                        ImageTHXEffectBassNormal.Visibility = Visibility.Visible;
                        BtnTHXFeatureItem.ToolTip = MeltazoUtil.GetResourceString("resStrXBassToolTip");
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectCrystalizer:
                        ImageTHXEffectCrystalizerNormal.Visibility = Visibility.Visible;
                        BtnTHXFeatureItem.ToolTip = MeltazoUtil.GetResourceString("resStrCrystalizerToolTip");
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectDialogPlus:
                        ImageTHXEffectDialogPlusNormal.Visibility = Visibility.Visible;
                        BtnTHXFeatureItem.ToolTip = MeltazoUtil.GetResourceString("resStrDialogPlusToolTip");
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectSmartVolume:
                        ImageTHXEffectSmartVolumeNormal.Visibility = Visibility.Visible;
                        BtnTHXFeatureItem.ToolTip = MeltazoUtil.GetResourceString("resStrSmartVolToolTip");
                        break;
                    case THXEffectControl.THXEffectMode.THXEffectSurround:
                        ImageTHXEffectSurroundNormal.Visibility = Visibility.Visible;
                        BtnTHXFeatureItem.ToolTip = MeltazoUtil.GetResourceString("resStrSurroundToolTip");
                        break;
                }
            }
        }

        /// <summary>
        /// Passes straight through to the check box: writing true or false raises Checked or
        /// Unchecked when the value changes, and this control forwards those; null sets the
        /// indeterminate state, which raises neither forwarded event.
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return ChkOnOff.IsChecked;
            }
            set
            {
                ChkOnOff.IsChecked = value;
            }
        }

        /// <summary>
        /// Pushes the flag onto all fifteen images, the button and the check box whatever the
        /// current Mode, so the images of inactive modes are already in the right state when Mode
        /// later switches to them.
        /// </summary>
        public bool ItemIsEnabled
        {
            get
            {
                return _ItemIsEnabled;
            }
            set
            {
                _ItemIsEnabled = value;
                ImageTHXEffectBassNormal.IsEnabled = _ItemIsEnabled;
                ImageTHXEffectCrystalizerNormal.IsEnabled = _ItemIsEnabled;
                ImageTHXEffectDialogPlusNormal.IsEnabled = _ItemIsEnabled;
                ImageTHXEffectSmartVolumeNormal.IsEnabled = _ItemIsEnabled;
                ImageTHXEffectSurroundNormal.IsEnabled = _ItemIsEnabled;
                ImageTHXEffectBassDown.IsEnabled = _ItemIsEnabled;
                ImageTHXEffectCrystalizerDown.IsEnabled = _ItemIsEnabled;
                ImageTHXEffectDialogPlusDown.IsEnabled = _ItemIsEnabled;
                ImageTHXEffectSmartVolumeDown.IsEnabled = _ItemIsEnabled;
                ImageTHXEffectSurroundDown.IsEnabled = _ItemIsEnabled;
                ImageTHXEffectBassOver.IsEnabled = _ItemIsEnabled;
                ImageTHXEffectCrystalizerOver.IsEnabled = _ItemIsEnabled;
                ImageTHXEffectDialogPlusOver.IsEnabled = _ItemIsEnabled;
                ImageTHXEffectSmartVolumeOver.IsEnabled = _ItemIsEnabled;
                ImageTHXEffectSurroundOver.IsEnabled = _ItemIsEnabled;
                // A disabled button or check box takes no clicks and a disabled button gets no
                // mouse enter or leave, so while disabled neither the forwarded events nor the
                // hover swaps come from user input.
                BtnTHXFeatureItem.IsEnabled = _ItemIsEnabled;
                ChkOnOff.IsEnabled = _ItemIsEnabled;
            }
        }

    }
}
