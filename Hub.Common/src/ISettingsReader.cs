namespace Hub.Common
{
    /// <summary>
    /// Loads and saves one settings type as its own section of a settings file.
    /// </summary>
    public interface ISettingsReader
    {
        T Load<T>() where T : class, new();
        void Save<T>(T obj) where T : class, new();
    }
}
