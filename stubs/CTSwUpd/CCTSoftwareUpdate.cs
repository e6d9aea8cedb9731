// Stands in for Creative's software update client: no update server is reachable, so nothing can be checked or downloaded.
namespace CTSwUpd
{
    public class CCTSoftwareUpdate
    {
        private const int Success = 0;
        private const int Failed = 1;

        public enum DownloadStatus
        {
            InProgress,
            Finished,
            Aborted,
            NetworkError
        }

        public delegate void DownloadProgressCallback(DownloadStatus AStatus, int AProgressPercent);

        public int Check(string ASoftwareID, string ACurrentVersion, int AOptions, out string ANewVersion, out string ANewVersionEx, out long ANewFileSize)
        {
            ANewVersion = "";
            ANewVersionEx = "";
            ANewFileSize = 0;
            return Failed;
        }

        public int Download(string AUrl, string ADownloadFolder, string AFilename, DownloadProgressCallback ACallback, out string ADownloadedFilename)
        {
            ADownloadedFilename = "";
            if (ACallback != null)
                ACallback(DownloadStatus.NetworkError, 0);
            return Failed;
        }

        public int Cancel()
        {
            return Success;
        }
    }
}
