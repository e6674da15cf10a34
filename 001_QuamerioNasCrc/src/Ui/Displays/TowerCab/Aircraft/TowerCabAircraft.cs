/*
 * Holds one aircraft's state for the tower cab view. The constructor sets the identity, the icon
 * and the starting data block offset, then calls Update. Update copies only the fields that come
 * from the DTO. Screen location, bounding box, Z, icon and ShowDataBlock are left for other code
 * to change.
 */
using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Common;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Aircraft;

public class TowerCabAircraft
{
    public string AircraftId { get; }
    public string AirlineCode { get; }
    public string TypeCode { get; set; }
    public VoiceType VoiceType { get; set; }
    public bool IsHeavy { get; set; }
    public GeoPoint Location { get; set; }
    public double TrueHeading { get; set; }
    public double? TrueGroundTrack { get; set; }
    public bool ShowDataBlock { get; set; } = true;
    public double AltitudeTrue { get; set; }
    public double AltitudeAgl { get; set; }
    public Point ScreenLocation { get; set; }
    public Point DataBlockOffset { get; set; }
    public Rectangle DataBlockBoundingBox { get; set; }
    public double Z { get; set; }
    public AircraftIcon Icon { get; set; }

    public TowerCabAircraft(TowerCabAircraftDto dto, string airlineCode, AircraftIcon icon, LeaderDirection leaderDirection, int leaderLength)
    {
        AircraftId = dto.AircraftId;
        AirlineCode = airlineCode;
        Icon = icon;
        // Passes in the property's default value, an empty Point, together with the leader
        // direction and length, and stores what the helper returns.
        DataBlockOffset = DraggableDataBlockHelper.GetDataBlockOffset(DataBlockOffset, leaderDirection, leaderLength);
        // Runs last, so the object is fully filled before the constructor returns.
        Update(dto);
    }

    /// <summary>
    /// AircraftId and AirlineCode are read-only and are never refreshed here, even if later DTOs
    /// carry different values.
    /// </summary>
    public void Update(TowerCabAircraftDto dto)
    {
        TypeCode = dto.TypeCode;
        VoiceType = dto.VoiceType;
        IsHeavy = dto.IsHeavy;
        Location = dto.Location;
        TrueHeading = dto.TrueHeading;
        TrueGroundTrack = dto.TrueGroundTrack;
        AltitudeTrue = dto.AltitudeTrue;
        AltitudeAgl = dto.AltitudeAgl;
    }
}
