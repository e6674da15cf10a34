using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Commands;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;

/// <summary>
/// A track from the server's ASDE-X track feed, with the local per-window data block state.
/// </summary>
public class AsdexTrack : HasDataBlock, ISelectableIcon
{
    public AsdexTrack(AsdexTrackDto dto)
    {
        Id = dto.Id;
        Update(dto);
    }

    public string Id { get; }
    public string AircraftId { get; private set; } = "";
    public AsdexTrackStatus Status { get; private set; }
    public double TrueHeading { get; private set; }
    public double? AltitudeTrue { get; private set; }
    public int GroundSpeed { get; private set; }
    public int? BeaconCode { get; private set; }
    public bool IsDuplicateBeaconCode { get; private set; }
    public string Callsign { get; private set; } = "";
    public string Category { get; private set; } = "";
    public string AircraftType { get; private set; } = "";
    public string Fix { get; private set; } = "";
    public string Scratchpad1 { get; private set; } = "";
    public string Scratchpad2 { get; private set; } = "";
    public string? CoastListId { get; private set; }
    public DateTime? CoastTimeout { get; private set; }

    /// <summary>
    /// Set by the beacon code readout command; the data block shows the code until then.
    /// </summary>
    public DateTime? ShowBeaconCodeUntil { get; set; }

    /// <summary>
    /// Only tracks tied to an aircraft's flight data can have their data block fields edited.
    /// </summary>
    public bool CanEditDbFields => Status is AsdexTrackStatus.Associated or AsdexTrackStatus.ManuallyTagged;

    public void Update(AsdexTrackDto dto)
    {
        AircraftId = dto.AircraftId;
        Status = dto.Status;
        Location = dto.Location;
        TrueHeading = dto.TrueHeading;
        AltitudeTrue = dto.AltitudeTrue;
        GroundSpeed = dto.GroundSpeed;
        BeaconCode = dto.BeaconCode;
        IsDuplicateBeaconCode = dto.IsDuplicateBeaconCode;
        Callsign = dto.Callsign;
        Category = dto.Category ?? "";
        AircraftType = dto.AircraftType ?? "";
        Fix = dto.Fix ?? "";
        Scratchpad1 = dto.Scratchpad1 ?? "";
        Scratchpad2 = dto.Scratchpad2 ?? "";
        CoastListId = dto.CoastListId;
        CoastTimeout = dto.CoastTimeout;
    }

    /// <summary>
    /// The current fields with either scratchpad replaced when given.
    /// </summary>
    public EditAsdexDbFieldsDto ConstructDbFieldsDto(string facilityId, string? scratchpad1, string? scratchpad2) =>
        new(facilityId, Id, Callsign, BeaconCode.HasValue ? $"{BeaconCode:0000}" : "", Category, AircraftType, Fix,
            scratchpad1 ?? Scratchpad1, scratchpad2 ?? Scratchpad2);
}
