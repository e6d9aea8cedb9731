using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace Meltazo
{
    /// <summary>
    /// Lets the user pick the avatar picture of a profile from the user's avatar folder, or add one to it
    /// </summary>
    public partial class AvatarDialog : Window
    {
        // File name, in the avatar folder, of the picture chosen
        public string AvatarFileName { get; private set; }

        public static string UserAvatarFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    @"Creative\" + App.AppID, @"avatar\");
            }
        }

        public static void CheckAndCreateAvatarFolder()
        {
            if (!Directory.Exists(UserAvatarFolder))
                Directory.CreateDirectory(UserAvatarFolder);
        }

        public AvatarDialog()
        {
            InitializeComponent();

            CheckAndCreateAvatarFolder();
            foreach (string sFile in Directory.GetFiles(UserAvatarFolder))
                AddAvatar(sFile);
        }

        private Image AddAvatar(string AFileName)
        {
            Image img = new Image() { Width = 64, Height = 64, Margin = new Thickness(4), Tag = Path.GetFileName(AFileName) };
            img.Source = new BitmapImage(new Uri(AFileName));
            lbAvatars.Items.Add(img);
            return img;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog() { Filter = "*.png;*.jpg;*.jpeg;*.bmp;*.gif|*.png;*.jpg;*.jpeg;*.bmp;*.gif" };
            if (dialog.ShowDialog(this) == true)
            {
                string sAvatar = UserAvatarFolder + Path.GetFileName(dialog.FileName);
                File.Copy(dialog.FileName, sAvatar, true);
                lbAvatars.SelectedItem = AddAvatar(sAvatar);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (lbAvatars.SelectedItem is Image)
            {
                AvatarFileName = (string)(lbAvatars.SelectedItem as Image).Tag;
                DialogResult = true;
            }
        }
    }
}
