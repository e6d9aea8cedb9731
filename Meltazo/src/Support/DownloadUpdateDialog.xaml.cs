/*
 * Shows an offer to update, switches to a progress view when the user accepts, and reports each
 * choice and the end of the download through DownloadUpdateStatusChanged. The dialog only raises
 * statuses; its subscriber decides whether to download, install or close it. SetDownloadProgress
 * and Close may be called from another thread.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Meltazo
{
    public enum UpdateCheckStatus
    {
        NoUpdateIsAvailable = 0,
        UpdateIsAvailable,
        FailToCheck
    }

    /// <summary>
    /// ProceedDownload is raised when Update is pressed, then ProceedInstall when the download
    /// ends; CancelUpdate comes before a download and CancelDownload during one.
    /// </summary>
    public enum DownloadUpdateStatus
    {
        ProceedDownload = 0,
        CancelDownload,
        ProceedInstall,
        CancelUpdate
    }

    public delegate void DownloadUpdateStatusChangedEventHandler(DownloadUpdateStatus AStatus);

    /// <summary>
    /// Offers an available update, shows its download and reports what the user chose
    /// </summary>
    public partial class DownloadUpdateDialog : Window
    {
        /// <summary>
        /// Set once Update is pressed; from then on, Cancel reports CancelDownload instead of
        /// CancelUpdate.
        /// </summary>
        private bool IsDownloading = false;
        private string DownloadingText = "";

        public event DownloadUpdateStatusChangedEventHandler DownloadUpdateStatusChanged;

        public DownloadUpdateDialog()
        {
            InitializeComponent();
        }

        public void ShowDialogWith(string AMessage, string ACaption, string ADownloadingText)
        {
            Title = ACaption;
            tbCaption.Text = ACaption;
            tbMessage.Text = AMessage;
            DownloadingText = ADownloadingText;
            // The dialog is modal, so this returns only after the dialog is closed.
            ShowDialog();
        }

        // Called from the download; a finished download goes on to the installation.
        public void SetDownloadProgress(int APercent, bool AFinished = false)
        {
            // Invoke runs the update on the dialog's thread and waits for it, so a download thread
            // can report progress.
            Dispatcher.Invoke(() =>
            {
                pbDownload.Value = APercent;
                if (AFinished) CallDownloadUpdateStatusChanged(DownloadUpdateStatus.ProceedInstall);
            });
        }

        /// <summary>
        /// Hides Window.Close so it can be called from any thread; a call made through a plain
        /// Window reference skips it.
        /// </summary>
        public new void Close()
        {
            Dispatcher.Invoke(() => base.Close());
        }

        private void CallDownloadUpdateStatusChanged(DownloadUpdateStatus AStatus)
        {
            if (DownloadUpdateStatusChanged != null)
                DownloadUpdateStatusChanged(AStatus);
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            IsDownloading = true;
            tbMessage.Text = DownloadingText;
            btnUpdate.Visibility = Visibility.Collapsed;
            pbDownload.Visibility = Visibility.Visible;
            CallDownloadUpdateStatusChanged(DownloadUpdateStatus.ProceedDownload);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CallDownloadUpdateStatusChanged(IsDownloading ? DownloadUpdateStatus.CancelDownload : DownloadUpdateStatus.CancelUpdate);
        }

        private void tbCaption_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
