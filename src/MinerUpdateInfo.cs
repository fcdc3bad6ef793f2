/*
 * Holds an update check's version, download link, notes and availability flag.
 */
namespace BrimeVio
{
    public sealed class MinerUpdateInfo
    {
        public string Version;
        public string DownloadUrl;
        public string Notes;
        public bool UpdateAvailable;
    }
}
