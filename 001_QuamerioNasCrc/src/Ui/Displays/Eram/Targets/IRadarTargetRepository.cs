using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;

/// <summary>
/// Provides read and write access to a collection of targets.
/// </summary>
public interface IRadarTargetRepository
{
    /// <summary>
    /// Returns every current radar target.
    /// </summary>
    IEnumerable<EramTarget> GetAll();

    /// <summary>
    /// Looks up a target by aircraft ID.
    /// </summary>
    EramTarget Get(string aircraftId);
}
