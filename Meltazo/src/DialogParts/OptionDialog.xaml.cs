/*
 * Dialog for the automatic software update option. The labels are formatted with the application
 * title, the checkbox is loaded from the update library when the window loads, and the setting is
 * written back only when OK is pressed; Cancel closes without saving.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for OptionDialog.xaml
    /// </summary>
    public partial class OptionDialog : System.Windows.Window
    {
        public OptionDialog()
        {
            InitializeComponent();

            tboxOptAutoUpdateTitle.Text = String.Format(MeltazoUtil.GetResourceString("resStrAutoUpdateTitle"), App.AppTitle);
            tboxOptAutoUpdate.Text = String.Format(MeltazoUtil.GetResourceString("resStrAutoUpdateOption"), App.AppTitle);
        }

        private void gridDragMove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only single clicks start a drag, so a double click on the grid does not begin
            // DragMove.
            if (e.ClickCount <= 1)
                DragWindow(sender, e);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void OptionWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ckboxOptAutoUpdate.IsChecked = CTSWUpdateLibrary.IsAutoCheckSoftwareUpdate();
        }

        private void btnOptCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnOptOK_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) checkbox is saved as false. Setting DialogResult closes a
            // dialog that was opened with ShowDialog.
            CTSWUpdateLibrary.SetAutoCheckSoftwareUpdate( ckboxOptAutoUpdate.IsChecked ?? false);

            this.DialogResult = true;
       }
   }
}
