namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Id, FacilityId, StarsId and FieldEFormat must be set at construction. Every member is init-only,
/// so an instance cannot change after it is built. The single-character ID, the two-character ID
/// and FieldELetter are optional.
/// </summary>
public class EramNeighboringStarsConfiguration
{
    /// <summary>
    /// The facility this config is in reference to.
    /// </summary>
    public required string Id { get; init; }

    /// <summary>
    /// The STARS facility ID of the neighboring facility. This is used to match against a track's trackingFacility and flight plan owner.
    /// </summary>
    public required string FacilityId { get; init; }

    /// <summary>
    /// The STARS facility ID of the neighboring facility. This is what will be sent when the handoff is accepted.
    /// </summary>
    public required string StarsId { get; init; }

    /// <summary>
    /// The single character ID of the STARS facility. This is what will be sent when the handoff is accepted.
    /// </summary>
    public char? SingleCharacterStarsId { get; init; }

    /// <summary>
    /// The two character ID of the STARS facility. This is what will be sent when the handoff is accepted.
    /// </summary>    
    public string? TwoCharacterStarsId { get; init; }

    /// <summary>
    /// The sector's Field E code. Used when you are offering a track to this neighbor.
    /// </summary>
    public char? FieldELetter { get; init; }

    /// <summary>
    /// The sector ID formatting used for this sector.
    /// </summary>
    public required FieldEFormat FieldEFormat { get; init; }
}
