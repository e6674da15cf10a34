using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Commands;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;

/// <summary>
/// A Saab SAID track.
/// </summary>
public class SaabSaidTrack : HasDataBlock, ISelectableIcon
{
    /// <summary>
    /// The track ID is set once from the DTO and is separate from AircraftId. It is sent as the
    /// track key in ConstructDbFieldsDto.
    /// </summary>
    private readonly string mId;

    /// <summary>
    /// IsHeavy compares Category against this list with exact, case-sensitive string matching.
    /// </summary>
    private static readonly string[] HEAVY_CATEGORIES = ["J", "L", "W", "B", "A", "C", "D", "E"];

    /// <summary>
    /// Only the IDs and the flight plan flag are set here. String fields start empty rather than
    /// null, and position, status and the other values stay at their defaults until Update is
    /// called.
    /// </summary>
    public SaabSaidTrack(SaabSaidTrackDto dto)
    {
        mId = dto.Id;
        AircraftId = dto.AircraftId;
        HasFlightPlanData = dto.HasFlightPlanData;
        Callsign = string.Empty;
        Category = string.Empty;
        AircraftType = string.Empty;
        Fix = string.Empty;
        Scratchpad1 = string.Empty;
        Scratchpad2 = string.Empty;
    }

    public string Id => mId;

    public string AircraftId { get; set; }

    public bool HasFlightPlanData { get; set; }

    public VoiceType VoiceType { get; private set; }

    public SaabSaidTrackStatus Status { get; private set; }

    public double TrueHeading { get; private set; }

    public double? AltitudeTrue { get; private set; }

    public int GroundSpeed { get; private set; }

    public int? BeaconCode { get; private set; }

    public bool IsDuplicateBeaconCode { get; private set; }
    public string Callsign { get; private set; }

    public string Category { get; private set; }

    /// <summary>
    /// Determines if this track is unidentified
    /// </summary>
    /// <remarks>
    /// Note: This is "unidentified" from the SAAB point of view, not "identified". This is the true radar aspect.
    /// </remarks>
    public bool IsUnidentified => BeaconCode is null;

    /// <summary>
    /// Determines if this track is heavy or superheavy
    /// </summary>
    public bool IsHeavy => HEAVY_CATEGORIES.Contains(Category);

    public string AircraftType { get; private set; }

    public string Fix { get; private set; }

    public string Scratchpad1 { get; private set; }

    public string Scratchpad2 { get; private set; }

    public string? CoastListId { get; private set; }

    /// <summary>
    /// Gets the coast timeout for this track, if any.
    /// </summary>
    public DateTime? CoastTimeout { get; private set; }

    /// <summary>
    /// When this aircraft's beacon code is displayed for a limited time, this value contains the
    /// time to stop displaying it.
    /// </summary>
    public DateTime? ShowBeaconCodeUntil { get; set; }

    /// <summary>
    /// Determines if this track can have certain db fields edited.
    /// This track must not be in nil track state as well.
    /// </summary>
    public bool CanEditDbFields => !Status.IsCoasting() && Status != SaabSaidTrackStatus.Nil;

    public void Update(SaabSaidTrackDto dto)
    {
        // Update never changes Id or AircraftId.
        HasFlightPlanData = dto.HasFlightPlanData;
        VoiceType = dto.VoiceType;
        // Status decides CanEditDbFields: coasting and Nil tracks cannot have their data block
        // fields edited.
        Status = dto.Status;
        // A missing location becomes GeoPoint.Zero, never null.
        Location = dto.Location ?? GeoPoint.Zero;
        TrueHeading = dto.TrueHeading;
        AltitudeTrue = dto.AltitudeTrue;
        GroundSpeed = dto.GroundSpeed;
        // A null beacon code makes IsUnidentified true.
        BeaconCode = dto.BeaconCode;
        IsDuplicateBeaconCode = dto.IsDuplicateBeaconCode;
        Callsign = dto.Callsign;
        CoastListId = dto.CoastListId;
        CoastTimeout = dto.CoastTimeout;
        Category = dto.Category ?? string.Empty;
        AircraftType = dto.AircraftType ?? string.Empty;
        Fix = dto.Fix ?? string.Empty;
        Scratchpad1 = dto.Scratchpad1 ?? string.Empty;
        Scratchpad2 = dto.Scratchpad2 ?? string.Empty;
    }

    /// <summary>
    /// Constructs a DTO to send to the server.
    /// </summary>
    /// <param name="facilityId">The ID of the facility controlling this track.</param>
    /// <param name="scratchpad1"><see cref="Scratchpad1"/>.</param>
    /// <param name="scratchpad2"><see cref="Scratchpad2"/></param>
    public EditSaabSaidDbFieldsDto ConstructDbFieldsDto(string facilityId, string? scratchpad1 = null, string? scratchpad2 = null)
    {
        // A null scratchpad argument keeps the current value, while an empty string replaces it. A
        // null beacon code is sent as "", and 1200 is sent as "1200".
        return new(
            facilityId,
            Id,
            Callsign,
            BeaconCode.ToString() ?? "",
            Category,
            AircraftType,
            Fix,
            scratchpad1 ?? Scratchpad1,
            scratchpad2 ?? Scratchpad2);
    }
}
