/*
 * Read access to tracks: all of them, one by track id, or one by correlated aircraft id.
 */
using System.Collections.Generic;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;

public interface ISaabSaidTrackRepository
{
    IEnumerable<SaabSaidTrack> GetAll();
    SaabSaidTrack GetById(string id);
    SaabSaidTrack GetByCorrelatedAircraftId(string aircraftId);
}
