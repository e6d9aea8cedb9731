/*
 * Page that upper-cases its title text at construction and shows or hides two feature grids
 * according to the screen mode passed to SetUpdateRemind.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for SBUpgradeDemoPage.xaml
    /// </summary>
    public partial class SBUpgradeDemoPage : Meltazo.MeltazoPage
    {
        public SBUpgradeDemoPage()
        {
            InitializeComponent();

            tboxSBUpgTitle.Text = tboxSBUpgTitle.Text.ToUpper();

        }

        public void SetUpdateRemind(Boolean IsFullScreen)
        {
            // Collapsed hides the two grids and also frees their layout space in full-screen mode;
            // otherwise both grids are shown.
            if (IsFullScreen)
            {
                gridSBUpgCrystalVoice.Visibility = System.Windows.Visibility.Collapsed;
                gridSBUpgGame.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                gridSBUpgCrystalVoice.Visibility = System.Windows.Visibility.Visible;
                gridSBUpgGame.Visibility = System.Windows.Visibility.Visible;
            }
        }
    }
}
