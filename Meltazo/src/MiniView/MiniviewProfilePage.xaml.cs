/*
 * Fills a list with the profile display names and selects the current profile, shifting by one
 * between profile numbers and list rows. Picking a row sets that profile, except while the list is
 * being rebuilt.
 */
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Mini view page listing the profiles; choosing one loads it
    /// </summary>
    public partial class MiniviewProfilePage : Page
    {
        private MeltazoProfile ProfileMgr;
        /// <summary>
        /// True while the loaded handler rebuilds the list, so the selection changes that Clear and
        /// SelectedIndex raise do not set a profile.
        /// </summary>
        private bool bUpdateUI = false;

        public MiniviewProfilePage(MeltazoProfile AProfileMgr)
        {
            InitializeComponent();
            ProfileMgr = AProfileMgr;
        }

        private void MiniProfilePg_Loaded(object sender, RoutedEventArgs e)
        {
            bUpdateUI = true;
            lstProfiles.Items.Clear();
            foreach (MeltazoProfileInfo AInfo in ProfileMgr.GetProfileList())
                lstProfiles.Items.Add(AInfo.DisplayName);
            // Profile 3 selects row 2; no profile (0) gives -1, which leaves no row selected.
            lstProfiles.SelectedIndex = ProfileMgr.GetProfileIndex() - 1; //profilemanager starts from 1, 0 is no profile
            bUpdateUI = false;
        }

        private void lstProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index check skips deselection (-1), so profile 0 is never set here. Row 0 sets
            // profile 1.
            if (!bUpdateUI && lstProfiles.SelectedIndex >= 0)
                ProfileMgr.SetProfileIndex(lstProfiles.SelectedIndex + 1);
        }
    }
}
