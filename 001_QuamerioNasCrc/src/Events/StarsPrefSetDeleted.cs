namespace Quamerio.Nas.Crc.Events;

/// <summary>
///     An <see cref="IGlobalEvent" /> that is raised when a preference set has been deleted in STARS.
/// </summary>
/// <param name="FacilityId">The ID of the facility</param>
/// <param name="Id">The ID of the preference set.</param>
public record StarsPrefSetDeleted(string FacilityId, string Id) : IGlobalEvent;
