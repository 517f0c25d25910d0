namespace Hub.Core.InstallService
{
    /// <summary>
    /// A Brasarix setup on the update server, and where it goes when downloaded.
    /// </summary>
    public class BrasarixOnlineSetup : BrasarixApplication
    {
        public BrasarixOnlineSetup(string name, BrasarixVersionNumberModel version, string downloadUrl, string localPath)
        {
            Name = name;
            Version = version;
            DownloadUrl = downloadUrl;
            LocalPath = localPath;
        }

        public string DownloadUrl { get; }
        public string LocalPath { get; }
    }
}
