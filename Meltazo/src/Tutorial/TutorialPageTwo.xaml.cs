/*
 * Middle tutorial page with two arrow images. Each shows hover, pressed and normal pictures.
 * Releasing the forward arrow opens a new TutorialPageThree, and releasing the back arrow opens a
 * new TutorialPageOne, both in the frame passed to the constructor.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for TutorialPageTwo.xaml
    /// </summary>
    public partial class TutorialPageTwo : Page
    {
        /// <summary>
        /// The frame given by the previous page. It is handed to whichever page this one creates,
        /// so the whole tutorial stays in one frame.
        /// </summary>
        private Frame mytutorialFrame;
        /// <summary>
        /// These fields keep only the most recently created neighbour page. Each click replaces it
        /// with a new instance rather than reusing the old one.
        /// </summary>
        TutorialPageOne tutorialPageOne;
        TutorialPageThree tutorialPageThree;

        public TutorialPageTwo(Frame tutorialFrame)
        {
            mytutorialFrame = tutorialFrame;
            InitializeComponent();
        }

        private void ImgForward_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ImgForward.Source = MeltazoUtil.GetResourceImageBrush("BtnArrowRightDown");
        }

        private void ImgForward_MouseEnter(object sender, MouseEventArgs e)
        {
            ImgForward.Source = MeltazoUtil.GetResourceImageBrush("BtnArrowRightOver");
        }

        private void ImgForward_MouseLeave(object sender, MouseEventArgs e)
        {
            ImgForward.Source = MeltazoUtil.GetResourceImageBrush("BtnArrowRight");
        }

        /// <summary>
        /// Restores the normal picture first, then navigates. Releasing over the image is enough,
        /// even without a press that began on it.
        /// </summary>
        private void ImgForward_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ImgForward.Source = MeltazoUtil.GetResourceImageBrush("BtnArrowRight");
            tutorialPageThree = new TutorialPageThree(mytutorialFrame);
            mytutorialFrame.Navigate(tutorialPageThree);
        }


        private void ImgBack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ImgBack.Source = MeltazoUtil.GetResourceImageBrush("BtnArrowLeftDown");
        }

        private void ImgBack_MouseEnter(object sender, MouseEventArgs e)
        {
            ImgBack.Source = MeltazoUtil.GetResourceImageBrush("BtnArrowLeftOver");
        }

        private void ImgBack_MouseLeave(object sender, MouseEventArgs e)
        {
            ImgBack.Source = MeltazoUtil.GetResourceImageBrush("BtnArrowLeft");
        }

        /// <summary>
        /// Going back builds a new TutorialPageOne instead of using the frame's journal, so the
        /// first page starts over from its initial state.
        /// </summary>
        private void ImgBack_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ImgBack.Source = MeltazoUtil.GetResourceImageBrush("BtnArrowLeft");
            tutorialPageOne = new TutorialPageOne(mytutorialFrame);
            mytutorialFrame.Navigate(tutorialPageOne);
        }
    }
}
