namespace Hub.Core.InstallService
{
    /// <summary>
    /// An application known by name and version: a local install, or a setup to download.
    /// </summary>
    public interface IApplication
    {
        string Name { get; }
        BrasarixVersionNumberModel Version { get; }
    }
}
