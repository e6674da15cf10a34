using MessagePack;
using System.Text.Json.Serialization;

namespace Quamerio.Nas.Common;

/// <summary>
/// The lowest and highest assignable altitude at a fix.
/// </summary>
/// <param name="Low">The lowest altitude that can be assigned at the fix.</param>
/// <param name="High">The highest altitude that can be assigned at the fix.</param>
[MessagePackObject]
public record AltitudeBlock(int Low, int High)
{
    [Key(0)] public int Low { get; init; } = Low;
    [Key(1)] public int High { get; init; } = High;

    /// <summary>
    /// Derived, so both serializers skip it. Equal bounds count as invalid.
    /// </summary>
    [IgnoreMember]
    [JsonIgnore]
    public bool IsValid => Low < High;

    /// <summary>
    /// Both bounds are inclusive.
    /// </summary>
    public bool Contains(int alt) => alt >= Low && alt <= High;

    /// <summary>
    /// Pads each bound to three digits, so Low 50 and High 120 give "050B120".
    /// </summary>
    public override string ToString() => $"{Low:000}B{High:000}";
}
