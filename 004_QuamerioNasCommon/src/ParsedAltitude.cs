using MessagePack;

namespace Quamerio.Nas.Common;

/// <summary>
/// Represents a pile of information that can be derived from a raw altitude entry.
/// </summary>
/// <param name="IsVfr">A value indicating whether the raw altitude is a VFR value.</param>
/// <param name="IsVfrOnTop">A value indicating whether the raw altitude is a VFR-On-Top value.</param>
/// <param name="IsAbove">A value indicating whether the raw altitude is an 'At And Above' value.</param>
[MessagePackObject(false)]
public record ParsedAltitude([property: Key(0)] string RawValue, [property: Key(1)] int? Altitude, [property: Key(2)] int? BlockLowAltitude,
    [property: Key(3)] bool IsVfr, [property: Key(4)] bool IsVfrOnTop, [property: Key(5)] bool IsAbove)
{
    /// <summary>
    /// Builds a new instance on every access, but record value equality makes any two Empty results
    /// compare equal. RawValue is null here despite its non-nullable type. With no altitudes and
    /// all flags false, IsSingle and IsBlock are false while IsIfr is true.
    /// </summary>
    [IgnoreMember]
    public static ParsedAltitude Empty => new(default, default, default, default, default, default);

    /// <summary>
    /// A value indicating whether this is an IFR altitude.
    /// </summary>
    [IgnoreMember]
    public bool IsIfr => !IsVfr;

    /// <summary>
    /// A value indicating whether this is a single target altitude (not block, VFR, VFR-On-Top or at-and-above).
    /// </summary>
    [IgnoreMember]
    public bool IsSingle => Altitude != null && BlockLowAltitude == null && !IsVfr && !IsVfrOnTop && !IsAbove;

    /// <summary>
    /// A value indicating whether this is a block range.
    /// </summary>
    [IgnoreMember]
    public bool IsBlock => Altitude != null && BlockLowAltitude != null && !IsVfr && !IsVfrOnTop && !IsAbove;
}
