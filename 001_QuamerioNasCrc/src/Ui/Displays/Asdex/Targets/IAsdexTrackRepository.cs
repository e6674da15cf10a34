/*
 * Reads Asdex tracks, all of them, by id or by correlated aircraft id; single lookups are
 * nullable.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;

using System.Collections.Generic;

public interface IAsdexTrackRepository
{
    public IEnumerable<AsdexTrack> GetAll();
    public AsdexTrack? GetById(string id);
    public AsdexTrack? GetByCorrelatedAircraftId(string aircraftId);
}
