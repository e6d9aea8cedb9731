/*
 * First tutorial page. Its right-arrow image swaps pictures on hover, press and release, and on
 * release it opens a new TutorialPageTwo in the frame given to the constructor.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for TutorialPageOne.xaml
    /// </summary>
    public partial class TutorialPageOne : Page
    {
        /// <summary>
        /// The shared frame is passed on to each page created, so every tutorial page navigates the
        /// same frame.
        /// </summary>
        private Frame mytutorialFrame;
        private TutorialPageTwo tutorialPageTwo;


        public TutorialPageOne(Frame tutorialFrame)
        {
            mytutorialFrame = tutorialFrame;
            InitializeComponent();
        }

        private void image1_MouseEnter(object sender, MouseEventArgs e)
        {
            image1.Source = MeltazoUtil.GetResourceImageBrush("BtnArrowRightOver");
        }

        private void image1_MouseLeave(object sender, MouseEventArgs e)
        {
            image1.Source = MeltazoUtil.GetResourceImageBrush("BtnArrowRight");
        }

        private void image1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            image1.Source = MeltazoUtil.GetResourceImageBrush("BtnArrowRightDown");
        }

        /// <summary>
        /// Navigates on any button release over the image, whether or not the press began there.
        /// Each release creates a fresh page.
        /// </summary>
        private void image1_MouseUp(object sender, MouseButtonEventArgs e)
        {
            image1.Source = MeltazoUtil.GetResourceImageBrush("BtnArrowRight");
            tutorialPageTwo = new TutorialPageTwo(mytutorialFrame);
            mytutorialFrame.Navigate(tutorialPageTwo);
        }
    }
}
