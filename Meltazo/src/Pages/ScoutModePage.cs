/*
 * Shows the scout mode on/off checkbox as a feature row, plus a button outside the rows that opens
 * HotKeyDialog. The dialog is owned by the main window and given the current playback endpoint ID.
 */
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Scout mode on/off and the hot keys that turn it on and off
    /// </summary>
    public class ScoutModePage : MeltazoFeaturePage
    {
        public ScoutModePage(MeltazoControl ACtrl)
            : base(ACtrl, MeltazoGroupID.ScoutMode)
        {
            AddCheckBox(MeltazoControlID.ScoutModeOnOff);

            Button btnHotKey = new Button() { HorizontalAlignment = HorizontalAlignment.Left, Padding = new Thickness(8, 2, 8, 2) };
            btnHotKey.SetResourceReference(ContentControl.ContentProperty, "resStrHotKeyConfig");
            btnHotKey.Click += new RoutedEventHandler(btnHotKey_Click);
            spnlPage.Children.Add(btnHotKey);
        }

        private void btnHotKey_Click(object sender, RoutedEventArgs e)
        {
            HotKeyDialog dlgHotKey = new HotKeyDialog();
            dlgHotKey.Owner = Application.Current.MainWindow;
            dlgHotKey.UpdateHotKey(MalCtrl.GetCurrentPlaybackEndpointID());
        }
    }
}
