namespace Quamerio.Nas.Crc.Updates;

public interface IClientUpdater
{
    /// <summary>
    /// Run is asynchronous and reports its outcome as a bool.
    /// </summary>
    Task<bool> Run();
}
