/*
 * Holds the latest state of one surface target. The constructor and each feed update both go
 * through Update, which overwrites every field from the DTO.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;

/// <summary>
/// A surface target from the server's ASDE-X target feed.
/// </summary>
public class AsdexTarget : ISelectableIcon
{
    public AsdexTarget(AsdexTargetDto dto)
    {
        Update(dto);
    }

    public string AircraftId { get; private set; } = "";
    public GeoPoint Location { get; private set; } = GeoPoint.Zero;
    public List<GeoPoint> HistoryLocations { get; private set; } = [];
    public double TrueHeading { get; private set; }
    public double? TrueGroundTrack { get; private set; }
    public int GroundSpeed { get; private set; }
    /// <summary>
    /// Though settable locally, this value is replaced by the feed's value at the next Update.
    /// </summary>
    public bool AlertsInhibited { get; set; }

    public void Update(AsdexTargetDto dto)
    {
        AircraftId = dto.AircraftId;
        Location = dto.Location;
        // The DTO's list is taken by reference, so later changes to that list show here too.
        HistoryLocations = dto.HistoryLocations;
        TrueHeading = dto.TrueHeading;
        TrueGroundTrack = dto.TrueGroundTrack;
        GroundSpeed = dto.GroundSpeed;
        AlertsInhibited = dto.AlertsInhibited;
    }
}
