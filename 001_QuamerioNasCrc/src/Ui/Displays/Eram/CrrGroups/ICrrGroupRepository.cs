using System.Collections.Generic;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.CrrGroups;

/// <summary>
/// Stores CRR groups keyed by label. Labels are unique because Add replaces an existing group with
/// the same label.
/// </summary>
public interface ICrrGroupRepository
{
    /// <summary>
    /// Gets all groups.
    /// </summary>
    IEnumerable<EramCrrGroupDto> GetAll();

    /// <summary>
    /// Finds the group that has the specified label.
    /// </summary>
    EramCrrGroupDto? Find(string groupLabel);

    /// <summary>
    /// Adds the group to the repository.
    /// </summary>
    /// <remarks>
    /// If a group with the same label already exists, the existing group is replaced.
    /// </remarks>
    void Add(EramCrrGroupDto group);

    /// <summary>
    /// Deletes the group with the specified label.
    /// </summary>
    void Delete(string groupLabel);

    /// <summary>
    /// Removes all groups.
    /// </summary>
    void Clear();
}
