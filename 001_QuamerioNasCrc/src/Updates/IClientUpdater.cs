namespace Quamerio.Nas.Crc.Updates;

public interface IClientUpdater
{
    /// <summary>
    /// Run is asynchronous and reports its outcome as a bool.
    /// </summary>
    Task<bool> Run();

    /// <summary>
    /// Points the update feed at another server, keeping the feed's path.
    /// </summary>
    void OverrideServerUrl(string url);
}
