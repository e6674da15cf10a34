using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks;

/// <summary>
/// Maps an airport ID to a one-letter code shown in data blocks.
/// </summary>
public interface IAirportSingleCharProvider
{
    /// <summary>
    /// Gets the single character representation of a rescue or law enforcement airport for a flight,
    /// used exclusively for the third line of an Full Data Block (FDB).
    /// </summary>
    char? GetAirportSingleChar(string airportId);
}
