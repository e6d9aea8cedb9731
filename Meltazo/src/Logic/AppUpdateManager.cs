/*
 * Checks an update service for a newer release of the application, offers it in a dialog,
 * downloads it to the temp folder, then starts the installer and shuts the application down. All
 * state is static: the update control, the current dialog, the download folder and file name, and
 * the UpdatingInProgress flag are shared by the check and by the dialog and download callbacks.
 * CheckApplicationUpdate shows the dialog, whose status events drive
 * OnDownloadUpdateStatusChanged; the download it starts reports progress through
 * OnDownloadProgressCallback until the user installs or cancels. Automatic checks depend on the
 * time since the last check, kept as a current-user registry value.
 */
using System;
using System.Windows;
using System.IO;
using System.Xml.Serialization;
using System.Timers;

namespace Meltazo
{
    class AppUpdateManager
    {
        const String RegKeyLastCheckAppUpdate = "LastCheckApplicationUpdate";
        const String RegKeyLatestSWVersion = "LatestSWVersion";

        /// <summary>
        /// Created on the first check and reused for the later download and cancel calls.
        /// </summary>
        static CTSwUpd.CCTSoftwareUpdate SWUpdateCtrl = null;
        static DownloadUpdateDialog UpdateDialog = null;

        /// <summary>
        /// The download target folder; the installer is later run from here, joined with the file
        /// name the download reports.
        /// </summary>
        static String DownloadedFilePath = Path.GetTempPath();
        static String DownloadedFilename;

        /// <summary>
        /// Set when an available update is offered, and cleared on cancel or when the dialog is
        /// closed and released.
        /// </summary>
        public static bool UpdatingInProgress = false;

        public static void AutoCheckApplicationUpdate()
        {
            if (IsAutoCheckApplicationUpdateNow())
            {
                CheckApplicationUpdate();
            }
        }

        static bool CheckAndCreateSoftwareUpdateCtrl()
        {
            if (SWUpdateCtrl == null) SWUpdateCtrl = new CTSwUpd.CCTSoftwareUpdate();
            return (SWUpdateCtrl != null);
        }

        public static UpdateCheckStatus CheckApplicationUpdate()
        {
            string newSWVer, newSWVerEx;
            long newSWFileSize;
            UpdateCheckStatus res = IsApplicationUpdateAvailable(out newSWVer, out newSWVerEx, out newSWFileSize);
            if (res == UpdateCheckStatus.UpdateIsAvailable)
            {
                // A fresh dialog is built for each check that finds an update, with the status
                // handler attached before it is shown.
                if (UpdateDialog != null) { UpdateDialog = null; }
                if (UpdateDialog == null)
                {
                    UpdateDialog = new DownloadUpdateDialog();
                    UpdateDialog.Owner = App.Current.MainWindow;
                    UpdateDialog.DownloadUpdateStatusChanged += OnDownloadUpdateStatusChanged;
                }

                UpdatingInProgress = true;
                // The plain version is stored before the user decides, so GetLatestSWVersion
                // reports it even when the update is declined.
                SetLatestSWVersion(newSWVer);
                // The display version falls back to the plain version when the service gives none;
                // it and the formatted file size are the format arguments of the message.
                if (string.IsNullOrEmpty(newSWVerEx)) newSWVerEx = newSWVer;
                // Cleared so that ProceedInstall starts an installer only after a download has set
                // a file name.
                DownloadedFilename = "";
                try
                {
                    UpdateDialog.ShowDialogWith(
                        String.Format(MeltazoUtil.GetResourceString("resStrMsgNewAppIsAvailable"), newSWVerEx, Util.ConvertToFileSizeString(newSWFileSize)),
                        App.AppTitle,
                        MeltazoUtil.GetResourceString("resStrDownloadingApplication")
                    );
                }
                catch (Exception e) { Util.PrintDebug(e.ToString()); }
            }
            // The check result is returned whether or not the dialog was shown, so callers can
            // report a missing update or a failed check.
            return res;
        }


        /// <summary>
        /// Acts only while a dialog exists: Finished shows 100 percent, NetworkError shows a
        /// message and then closes the dialog, and Aborted or any other status closes it.
        /// </summary>
        static void OnDownloadProgressCallback(CTSwUpd.CCTSoftwareUpdate.DownloadStatus AStatus, int AProgressPercent)
        {
            Util.PrintDebug("CTSwUpd Callback: " + AStatus.ToString() + " " + AProgressPercent.ToString());
            if (UpdateDialog != null)
            {
                switch (AStatus)
                {
                    case CTSwUpd.CCTSoftwareUpdate.DownloadStatus.InProgress:
                        UpdateDialog.SetDownloadProgress(AProgressPercent);
                        break;
                    case CTSwUpd.CCTSoftwareUpdate.DownloadStatus.Finished:
                        UpdateDialog.SetDownloadProgress(100, true);
                        break;
                    case CTSwUpd.CCTSoftwareUpdate.DownloadStatus.Aborted:
                        CloseAndReleaseUpdateDialog();
                        break;
                    case CTSwUpd.CCTSoftwareUpdate.DownloadStatus.NetworkError:
                        MeltazoUtil.ShowMessageBox(MeltazoUtil.GetResourceString("resStrMsgFailToDownloadUpdate"), App.AppTitle, MessageBoxButton.OK);
                        CloseAndReleaseUpdateDialog();
                        break;
                    default:
                        CloseAndReleaseUpdateDialog();
                        break;
                }
            }
        }

        static void OnDownloadUpdateStatusChanged(DownloadUpdateStatus AStatus)
        {
            switch (AStatus)
            {
                case DownloadUpdateStatus.ProceedDownload:
                    if (SWUpdateCtrl != null)
                    {
                        try
                        {
                            // The out parameter receives the file name that ProceedInstall joins
                            // to the temp folder; an exception here is only logged and leaves the
                            // dialog open.
                            SWUpdateCtrl.Download(null, DownloadedFilePath, null, OnDownloadProgressCallback, out DownloadedFilename);
                        }
                        catch(Exception e)
                        {
                            Util.PrintDebug(e.Message);
                        }
                    }
                    break;
                case DownloadUpdateStatus.ProceedInstall:
                    CloseAndReleaseUpdateDialog();
                    if (DownloadedFilename != "")
                    {
                        String instFileName = Path.Combine(DownloadedFilePath, DownloadedFilename);
                        // Starts the downloaded installer with fixed command-line arguments, then
                        // shuts the application down.
                        MeltazoUtil.ProcessStart(instFileName, "/1: /NotRunOR");
                        App.Current.Shutdown();
                    }
                    break;
                case DownloadUpdateStatus.CancelDownload:
                    // The flag is cleared before the control is asked to cancel; a nonzero return
                    // from Cancel is only logged.
                    UpdatingInProgress = false;
                    if (SWUpdateCtrl != null)
                    {
                        if (SWUpdateCtrl.Cancel() != 0)
                            Util.PrintDebug("SWUpdateCtrl: Cancel failed");
                    }
                    break;
                case DownloadUpdateStatus.CancelUpdate:
                    UpdatingInProgress = false;
                    CloseAndReleaseUpdateDialog();
                    break;
            }
        }

        /// <summary>
        /// Dropping the reference lets the next check build a new dialog; the flag is cleared only
        /// when a dialog existed.
        /// </summary>
        static void CloseAndReleaseUpdateDialog()
        {
            if (UpdateDialog != null)
            {
                UpdateDialog.Close();
                UpdateDialog = null;
                UpdatingInProgress = false;
            }
        }

        public static DateTime GetLastCheckApplicationUpdateDate()
        {
            // A missing value reads as 0, which FromBinary turns into DateTime.MinValue, so the
            // first run counts as long overdue; a value FromBinary rejects counts as a check made
            // just now.
            long lastCheckDateBinary = MeltazoUtil.GetCurrentUserRegistryKey("", RegKeyLastCheckAppUpdate, 0L);
            try
            {
                return DateTime.FromBinary(lastCheckDateBinary);
            }
            catch
            {
                return DateTime.Now;
            }
        }

        static void RenewAutoCheckApplicationUpdateDate()
        {
            MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyLastCheckAppUpdate, DateTime.Now.ToBinary());
        }

        static bool IsAutoCheckApplicationUpdateNow()
        {
            DateTime lastChecktime = GetLastCheckApplicationUpdateDate();
            // Example: a last check 15 days ago gives 15 > 14 and triggers a check; a stored date
            // in the future, as after the clock is set back, also triggers one.
            return (((DateTime.Now - lastChecktime).TotalDays > 14) || (lastChecktime > DateTime.Now));
        }

        public static UpdateCheckStatus IsApplicationUpdateAvailable(out String ANewSwVer, out String ANewSwVerEx, out long ANewSwFileSize)
        {
            // The date is renewed before the service is contacted, so a failed or manual check
            // also restarts the fourteen-day wait.
            RenewAutoCheckApplicationUpdateDate();

            // The outputs are reset first, so every result other than UpdateIsAvailable comes with
            // empty strings and a size of 0.
            ANewSwVer = "";
            ANewSwVerEx = "";
            ANewSwFileSize = 0;

            UpdateCheckStatus retVal = UpdateCheckStatus.NoUpdateIsAvailable;

            long SWUpdateOptions = 0;

            if (CheckAndCreateSoftwareUpdateCtrl())
            {
                string strSoftwareID = ProductInfo.GetSoftwareID();
                string curSW = Util.GetSoftwareInstalledVersion(App.AppID);
                try
                {
                    string sNewSWVer, sNewSWVerEx;
                    long lNewSWFileSize;
                    int res = SWUpdateCtrl.Check(strSoftwareID, curSW, (int)SWUpdateOptions, out sNewSWVer, out sNewSWVerEx, out lNewSWFileSize);
                    // Only a zero return with a non-empty version counts as an update; zero with
                    // no version means up to date, and any other return, or an exception, is a
                    // failed check.
                    if ((res == 0) && !String.IsNullOrEmpty(sNewSWVer))
                    {
                        ANewSwVer = sNewSWVer;
                        ANewSwVerEx = sNewSWVerEx;
                        ANewSwFileSize = lNewSWFileSize;
                        retVal = UpdateCheckStatus.UpdateIsAvailable;
                    }
                    else if ((res == 0) && String.IsNullOrEmpty(sNewSWVer))
                    {
                        retVal = UpdateCheckStatus.NoUpdateIsAvailable;
                    }
                    else if (res == 1)
                    {
                        retVal = UpdateCheckStatus.FailToCheck;
                    }
                    else
                    {
                        retVal = UpdateCheckStatus.FailToCheck;
                    }
                }catch(Exception e)
                {
                    Util.PrintDebug(e.Message);
                    retVal = UpdateCheckStatus.FailToCheck;
                }
            }

            return retVal;
        }

        public static string GetLatestSWVersion()
        {
            string restr = MeltazoUtil.GetCurrentUserRegistryKey("", RegKeyLatestSWVersion, "0.0.0");
            // An empty stored value is treated like a missing one and reported as 0.0.0.
            if (string.IsNullOrEmpty(restr)) restr = "0.0.0";
            return restr;
        }

        public static void SetLatestSWVersion(string strSWVer)
        {
            MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyLatestSWVersion, strSWVer);
        }


    }
}
