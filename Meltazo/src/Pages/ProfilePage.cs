/*
 * Shows MeltazoProfile's profiles in a list box, where selecting an item loads that profile, with
 * buttons for save as, delete, import and export. Every action goes to ProfileMgr. The list is
 * rebuilt from ProfileMgr on Loaded, on ResetPage(true) and, through the Dispatcher, after each
 * status change ProfileMgr raises. A selection made while rebuilding is kept from being loaded as
 * a profile.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Meltazo
{
    /// <summary>
    /// Profiles: the list of factory and own profiles to load, save the current settings as a profile,
    /// delete an own profile, import and export profile files
    /// </summary>
    public class ProfilePage : MeltazoPage
    {
        private const string ProfileFilter = "Profile (*.xml)|*.xml";

        private MeltazoProfile ProfileMgr;
        /// <summary>
        /// Set while UpdateProfileList fills the list, so the selection it makes is not taken as
        /// the user loading a profile.
        /// </summary>
        private bool bUpdateUI = false;
        private ListBox lboxProfile = new ListBox() { Height = 200 };
        private TextBox tboxProfileName = new TextBox() { Width = 200 };

        public ProfilePage(MeltazoProfile AProfileMgr)
        {
            ProfileMgr = AProfileMgr;
            ProfileMgr.MeltazoProfileStatusChanged += new MeltazoProfileStatusChangedEventHandler<MeltazoProfileStatusID>(OnMeltazoProfileStatusChanged);

            StackPanel spnlProfile = new StackPanel() { Margin = new Thickness(10) };
            StackPanel spnlSave = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 8, 0, 8) };
            StackPanel spnlFile = new StackPanel() { Orientation = Orientation.Horizontal };
            lboxProfile.SelectionChanged += new SelectionChangedEventHandler(lboxProfile_SelectionChanged);
            spnlProfile.Children.Add(lboxProfile);
            spnlSave.Children.Add(tboxProfileName);
            spnlSave.Children.Add(NewButton("resStrSaveAs", btnSaveAs_Click));
            spnlProfile.Children.Add(spnlSave);
            spnlFile.Children.Add(NewButton("resStrDelete", btnDelete_Click));
            spnlFile.Children.Add(NewButton("resStrImport", btnImport_Click));
            spnlFile.Children.Add(NewButton("resStrExport", btnExport_Click));
            spnlProfile.Children.Add(spnlFile);
            Content = spnlProfile;
            Loaded += delegate { UpdateProfileList(); };
        }

        public override void ResetPage(bool AUpdateNow)
        {
            // ResetPage(false) does nothing; the list is rebuilt on the next Loaded in any case.
            if (AUpdateNow) UpdateProfileList();
        }

        private static Button NewButton(string AResourceKey, RoutedEventHandler AClick)
        {
            Button btn = new Button() { Margin = new Thickness(8, 0, 0, 0), Padding = new Thickness(8, 2, 8, 2) };
            btn.SetResourceReference(ContentControl.ContentProperty, AResourceKey);
            btn.Click += AClick;
            return btn;
        }

        private void OnMeltazoProfileStatusChanged(MeltazoProfileStatusID AID)
        {
            // after the change that raised it, which may come from this page's own list
            if (IsLoaded) Dispatcher.BeginInvoke(new System.Action(UpdateProfileList));
        }

        // List item i is profile index i + 1 of MeltazoProfile; index 0 is no profile
        private void UpdateProfileList()
        {
            bUpdateUI = true;
            lboxProfile.Items.Clear();
            List<MeltazoProfileInfo> ProfileList = ProfileMgr.GetProfileList();
            for (int i = 0; i < ProfileList.Count; i++)
                lboxProfile.Items.Add(ProfileList[i].DisplayName);
            // A profile index of 0 gives -1, so nothing is selected; index 3 selects item 2.
            lboxProfile.SelectedIndex = ProfileMgr.GetProfileIndex() - 1;
            // The whole page is disabled when the device doesn't support profiles.
            IsEnabled = ProfileMgr.ProfileSupported;
            bUpdateUI = false;
        }

        private void lboxProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Item 0 loads profile index 1, matching the shift in UpdateProfileList.
            if (!bUpdateUI && lboxProfile.SelectedIndex >= 0) ProfileMgr.SetProfileIndex(lboxProfile.SelectedIndex + 1);
        }

        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            // A name that is empty or only spaces is ignored without a message.
            if (tboxProfileName.Text.Trim() != "") ProfileMgr.SaveAsProfile(tboxProfileName.Text.Trim());
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Delete does nothing while no item is selected.
            if (lboxProfile.SelectedIndex >= 0) ProfileMgr.DeleteProfileIndex(lboxProfile.SelectedIndex + 1);
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlgOpen = new OpenFileDialog() { Filter = ProfileFilter };
            // ShowDialog returns a nullable bool, and only an explicit true imports; cancel or
            // close does nothing.
            if (dlgOpen.ShowDialog() == true) ProfileMgr.ImportProfile(dlgOpen.FileName);
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlgSave = new SaveFileDialog() { Filter = ProfileFilter };
            if (dlgSave.ShowDialog() == true) ProfileMgr.ExportProfile(dlgSave.FileName);
        }
    }
}
