/*
 * Stores CRR groups in a list where the label is the key. Add replaces a group with the same label
 * in its existing position, Delete removes every match, and Find returns the first match or null.
 */
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.CrrGroups;

public class CrrGroupRepository : ICrrGroupRepository
{
  private readonly List<EramCrrGroupDto> mGroups = [];

  public IEnumerable<EramCrrGroupDto> GetAll() => mGroups;

  public void Add(EramCrrGroupDto group)
  {
    var index = mGroups.FindIndex(g => g.Label == group.Label);

    if (index == -1)
    {
      mGroups.Add(group);
      return;
    }

    mGroups[index] = group;
  }

  public void Delete(string groupLabel)
  {
    mGroups.RemoveAll(g => g.Label == groupLabel);
  }

  public void Clear() => mGroups.Clear();

  public EramCrrGroupDto? Find(string groupLabel) => mGroups.Find(g => g.Label == groupLabel);
}
