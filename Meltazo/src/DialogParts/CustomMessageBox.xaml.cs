/*
 * Shows a modal message box whose caption, text and button set come from the caller, and returns
 * the user's answer once the window closes. ShowDialogWith first scales the window's sizing
 * resources to the main window, then fills in the text, rebuilds the buttons and blocks in
 * ShowDialog. A result button's click handler stores the chosen result in a field and closes the
 * window, and that field is what the call returns. Missing resources fall back to null or zero
 * through the two lookup helpers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System;
using System.Windows.Controls.Primitives;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for CustomMessageBox.xaml
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// Only a result button's click changes this, so closing the window any other way returns
        /// its current value, which is None on a fresh instance.
        /// </summary>
        private MessageBoxResult MsgBoxResult = MessageBoxResult.None;

        public CustomMessageBox()
        {
            InitializeComponent();
        }

        //the method that displays our custom message box
        public MessageBoxResult ShowDialogWith(String AMessageBoxText, String ACaption, MessageBoxButton AButton)
        {
            //matches the title to our message header
            DefineWindowSize();
            lblMainTitle.Content = ACaption;
            tbMessage.Text = AMessageBoxText;
            //we need some logic to determine which button is visible
            InitializeButtons(AButton);
            //shows our custom message box
            ShowDialog();
            //Returns the results of the Msg Messagebox to our main program to determine which action to take
            return MsgBoxResult;
        }

        /// <summary>
        /// Caps the width of the window and, when the main window differs in width from the
        /// WindowWidth resource, stores scaled margins, button width and button gaps in this
        /// window's own resources.
        /// </summary>
        private void DefineWindowSize()
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(handle);

            // The cap is a quarter of the working area of the screen that holds this window, so a
            // working area 1920 wide gives 480.
            this.MaxWidth = Math.Round(screen.WorkingArea.Width * 0.25);

            double curWidth = System.Windows.Application.Current.MainWindow.ActualWidth;
            // Example: a main window 1200 wide against a WindowWidth of 1000 gives a ratio of 1.2,
            // so an original margin of 20 becomes 24; at a ratio of exactly 1.0 the resources stay
            // as defined.
            double ratio = curWidth / MeltazoUtil.GetResourceDouble("WindowWidth");
            if (ratio != 1.0)
            {
                // The margin, offset and gap values are written under keys separate from the
                // _Original keys they are computed from; a missing source resource reads as 0.
                this.Resources["MessageBoxContentMarginGridLength"] = new GridLength(Math.Round(GetLocalResourceDouble("MessageBoxContentMargin_Original") * ratio, 0));
                this.Resources["MessageBoxTextOffsetGridLength"] = new GridLength(Math.Round(GetLocalResourceDouble("MessageBoxTextOffset_Original") * ratio, 0));
                this.Resources["MessageBoxButtonMinWidth"] = Math.Round(GetLocalResourceDouble("MessageBoxButtonMinWidth") * ratio, 0);
                this.Resources["MessageBoxButtonThickness"] = new Thickness(
                    Math.Round(GetLocalResourceDouble("MessageBoxButtonHozGap_Original") * ratio, 0),
                    Math.Round(GetLocalResourceDouble("MessageBoxButtonVertGap_Original") * ratio, 0),
                    Math.Round(GetLocalResourceDouble("MessageBoxButtonHozGap_Original") * ratio, 0),
                    Math.Round(GetLocalResourceDouble("MessageBoxButtonVertGap_Original") * ratio, 0)
                );
            }
        }

        private void gridTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which the MouseLeftButtonDown handler on
            // the title grid ensures.
            DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Close the window
            this.Close();
        }

        // We use this method to setup our button fields
        private void InitializeButtons(MessageBoxButton AButton)
        {
            // Clearing first stops a reused instance from keeping buttons from an earlier call; a
            // MessageBoxButton value not listed below leaves the grid empty.
            gridButtons.Children.Clear();

            switch (AButton)
            {
                case MessageBoxButton.OK:
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrOK"), MessageBoxResult.OK);
                    break;
                case MessageBoxButton.OKCancel:
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrOK"), MessageBoxResult.OK);
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrCancel"), MessageBoxResult.Cancel);
                    break;
                case MessageBoxButton.YesNo:
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrYes"), MessageBoxResult.Yes);
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrNo"), MessageBoxResult.No);
                    break;
                case MessageBoxButton.YesNoCancel:
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrYes"), MessageBoxResult.Yes);
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrNo"), MessageBoxResult.No);
                    CreateControlButton(MeltazoUtil.GetResourceString("resStrCancel"), MessageBoxResult.Cancel);
                    break;
            }
        }

        /// <summary>
        /// Each button carries its result in Tag for OnControlButtonClick to read back; none of the
        /// calls here pass AIsDefault, so no button becomes the Enter default.
        /// </summary>
        private void CreateControlButton(String AText, MessageBoxResult AMsgBoxResult, Boolean AIsDefault = false)
        {
            Button button = new Button();
            // A missing style comes back as null, which leaves the button with its default look.
            button.Style = GetLocalResourceStyle("MessageBoxButtonStyle");

            button.Content = AText;
            button.Tag = AMsgBoxResult;
            button.IsDefault = AIsDefault;
            button.Click += OnControlButtonClick;
            gridButtons.Children.Add(button);
        }

        //when a button is pressed, we call the button that was pressed
        private void OnControlButtonClick(Object sender, RoutedEventArgs e)
        {
            // Only act on Buttons
            if (sender is Button && (sender as Button).Tag is MessageBoxResult)
            {
                // Use a enum to get results
                MsgBoxResult = (MessageBoxResult)(sender as Button).Tag;
            }
            // Closing ends the ShowDialog call inside ShowDialogWith, which then returns the
            // stored result.
            Close();
        }

        public Style GetLocalResourceStyle(string ResName)
        {
            Style retVal = null;
            try
            {
                // FindResource searches this window, its ancestors and the application resources,
                // and throws when the key is absent; that exception, or a failed cast, is
                // swallowed and null is returned.
                retVal = (Style)this.FindResource(ResName);
            }
            catch (Exception)
            {
            }
            return retVal;
        }
        public double GetLocalResourceDouble(string ResName)
        {
            double retVal = 0;
            try
            {
                // The unboxing cast needs the resource to be a double, so an integer resource,
                // like a missing one, leaves the result at 0.
                retVal = (Double)this.FindResource(ResName);
            }
            catch (Exception)
            {
            }
            return retVal;
        }
    }
}
