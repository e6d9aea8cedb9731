using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Last page of the tutorial: back to page two, or close the tutorial and stop showing it at start
    /// </summary>
    public partial class TutorialPageThree : Page
    {
        private const string RegKeyStopDisplayTutorial = "StopDisplayTutorial"; // read by MainWindow at start
        private Frame mytutorialFrame;

        public TutorialPageThree(Frame tutorialFrame)
        {
            mytutorialFrame = tutorialFrame;
            InitializeComponent();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // A fresh page two each time, given the same frame so navigation stays inside it.
            mytutorialFrame.Navigate(new TutorialPageTwo(mytutorialFrame));
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            // Stored before hiding, so later starts skip the tutorial; the frame is only
            // collapsed.
            MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyStopDisplayTutorial, "1");
            mytutorialFrame.Visibility = Visibility.Collapsed;
        }
    }
}
