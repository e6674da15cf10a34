namespace Quamerio.Nas.Crc.Ui.Displays.Stars.ShortTermConflicts;

/// <summary>
/// The conflict alerts shown on one STARS display, keyed by conflict id.
/// </summary>
public class ShortTermConflictRepository : IShortTermConflictRepository
{
    private readonly Dictionary<string, ShortTermConflict> mConflicts = [];

    public ShortTermConflict Get(string id) => mConflicts[id];

    public IReadOnlyCollection<ShortTermConflict> GetAll() => mConflicts.Values.ToList();

    public void Add(ShortTermConflict conflict) => mConflicts[conflict.Id] = conflict;

    public void Delete(string id) => mConflicts.Remove(id);

    public void Clear() => mConflicts.Clear();
}
