namespace Hub.Core.InstallService
{
    /// <summary>
    /// A Brasarix version installed on this machine.
    /// </summary>
    public class BrasarixLocalInstall : BrasarixApplication
    {
        public BrasarixLocalInstall(string name, BrasarixVersionNumberModel version, string exePath)
        {
            Name = name;
            Version = version;
            ExePath = exePath;
        }

        public string ExePath { get; }
    }
}
