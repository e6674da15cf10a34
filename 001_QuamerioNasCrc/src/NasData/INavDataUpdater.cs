namespace Quamerio.Nas.Crc.NasData;

using System.Threading.Tasks;

/// <summary>Provides a way to update NAV Data.</summary>
public interface INavDataUpdater
{
    /// <summary>
    /// Runs a whole NAV Data update pass; callers await it before relying on refreshed data.
    /// </summary>
    public Task Run();
}
