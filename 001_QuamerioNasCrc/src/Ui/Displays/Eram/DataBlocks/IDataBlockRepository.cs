using System.Collections.Generic;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;

/// <summary>
/// Read access to data blocks. One aircraft can have more than one block, so lookups return a
/// collection.
/// </summary>
public interface IDataBlockRepository
{
    /// <summary>
    /// Returns a copy of the data block collection.
    /// </summary>
    IReadOnlyCollection<BaseDataBlock> GetAll();

    /// <summary>
    /// Finds the data block for the specified aircraft.
    /// </summary>
    /// <param name="aircraftId">Primary key of the aircraft (callsign)</param>
    IReadOnlyCollection<BaseDataBlock> GetByAircraftId(string aircraftId);
}
