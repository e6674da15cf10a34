/*
 * Gives read-only lookup of GroundTarget objects: an existence check by aircraft id, a single
 * target by id, or all targets.
 */
using Quamerio.Nas.Crc.Ui.Displays.Common.GroundTargets;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.GroundTargets;

public interface IGroundTargetRepository
{
    bool Exists(
        string aircraftId);
    
    IReadOnlyCollection<GroundTarget> GetAll();

    GroundTarget Get(
        string aircraftId);
}
