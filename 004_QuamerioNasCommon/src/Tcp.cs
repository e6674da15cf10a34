using MessagePack;

namespace Quamerio.Nas.Common;

/// <summary>
/// A STARS terminal control position: a subset number and a sector id, written together as "1R".
/// </summary>
[MessagePackObject]
public record Tcp([property: Key(0)] int Subset, [property: Key(1)] string SectorId, [property: Key(2)] string Id,
    [property: Key(3)] string? ParentTcpId) : IComparable<Tcp>
{
    public int CompareTo(Tcp? other)
    {
        if (other is null)
            return 1;

        var bySubset = Subset.CompareTo(other.Subset);
        return bySubset != 0 ? bySubset : string.CompareOrdinal(SectorId, other.SectorId);
    }

    public override string ToString() => $"{Subset}{SectorId}";
}
