namespace Quamerio.Nas.Crc.Events;

/// <summary>
///     An <see cref="IGlobalEvent" /> that is raised when a new preference set has been created in STARS.
/// </summary>
/// <param name="FacilityId">The ID of the facility.</param>
public record StarsPrefSetCreated(string FacilityId) : IGlobalEvent;
