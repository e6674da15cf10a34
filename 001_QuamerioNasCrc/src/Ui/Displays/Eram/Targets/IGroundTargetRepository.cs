using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Quamerio.Nas.Crc.Ui.Displays.Common.GroundTargets;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;

/// <summary>
/// Provides read and write access to a collection of ground targets.
/// </summary>
public interface IGroundTargetRepository
{
    /// <summary>
    /// Returns a read-only snapshot of every ground target. Callers cannot add or remove through
    /// it.
    /// </summary>
    IReadOnlyCollection<GroundTarget> GetAll();

    /// <summary>
    /// Gets the ground target with the matching aircraftId. If not found, returns null.
    /// </summary>
    GroundTarget Get(string aircraftId);
}
