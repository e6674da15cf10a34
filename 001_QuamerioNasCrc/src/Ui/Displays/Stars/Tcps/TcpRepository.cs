/*
 * Holds the current facility's TCPs in two dictionaries, one keyed by Id and one by the TCP's
 * string form. BuildTcps clears and refills both and also populates the global TCP repository.
 * Lookups return null on a miss instead of throwing.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.NasData;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Tcps;

/// <summary>
/// Maintains list of defined TCPs
/// </summary>
public class TcpRepository : ITcpRepository
{
    private Dictionary<string, Tcp> mTcpsByUniqueId;
    private Dictionary<string, Tcp> mTcpsByTcpString;
    private IGlobalTcpRepository mGlobalTcpRepository;

    /// <summary>
    /// Creates a new repository
    /// </summary>
    public TcpRepository(IGlobalTcpRepository globalTcpRepository)
    {
        mTcpsByUniqueId = [];
        mTcpsByTcpString = [];
        mGlobalTcpRepository = globalTcpRepository;
    }

    /// <inheritdoc />
    public Tcp? GetByTcpString(string tcpString)
    {
        if (mTcpsByTcpString.TryGetValue(tcpString, out var result))
        {
            return result;
        }
        
        return null;
    }

    /// <inheritdoc />
    public Tcp? GetByUniqueId(string? tcpId)
    {
        if (tcpId is null)
        {
            return null;
        }
        
        if (mTcpsByUniqueId.TryGetValue(tcpId, out var result))
        {
            return result;
        }
        
        return null;
    }

    /// <inheritdoc />
    public Tcp? GetBySectorSpec(SectorSpec sectorSpec)
    {
        // Subset and SectorId are joined with no separator, so a match needs a TCP whose ToString
        // gives exactly that text.
        var tcpString = $"{sectorSpec.Subset}{sectorSpec.SectorId}";
        return GetByTcpString(tcpString);
    }

    /// <inheritdoc />
    public IReadOnlyCollection<Tcp> GetAllTcps()
    {
        // This returns the dictionary's live value collection, so it reflects later rebuilds
        // rather than being a snapshot.
        return mTcpsByTcpString.Values;
    }

    /// <summary>
    /// Builds the list of applicable TCPs from the given facility configuration
    /// </summary>
    public void BuildTcps(Data.Facilities.Facility facility)
    {
        // Clearing first keeps TCPs from a previously loaded facility out of the lookups.
        mTcpsByTcpString.Clear();
        mTcpsByUniqueId.Clear();
        
        mGlobalTcpRepository.Populate(facility);

        var starsConfiguration = facility.StarsConfiguration;
        // With no STARS configuration, both dictionaries stay empty.
        if (starsConfiguration is not null)
        {
            foreach (var tcp in starsConfiguration.Tcps)
            {
                // Indexer assignment means a duplicate Id or string form silently replaces the
                // earlier TCP.
                mTcpsByUniqueId[tcp.Id] = tcp;
                mTcpsByTcpString[tcp.ToString()!] = tcp;
            }
        }
    }
}
