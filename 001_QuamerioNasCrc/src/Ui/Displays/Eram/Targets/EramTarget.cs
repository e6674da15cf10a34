using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;

/// <summary>
/// Represents an ERAM target.
/// </summary>
public class EramTarget
{
    /// <summary>
    /// The aircraft ID.
    /// </summary>
    public string AircraftId { get; }

    /// <summary>
    /// The ADS-B flight ID. This is typcally the ADS-B flight ID that is transmitted by the aircraft transponder.
    /// This can be missing or sometimes nonsense if the aircraft flight ID is not set on the transponder.
    /// </summary>
    public string? AdsbFlightId { get; private set; }

    /// <summary>
    /// The beacon code.
    /// </summary>
    public int? BeaconCode { get; private set; }

    /// <summary>
    /// The adjusted altitude in hundreds of feet.
    /// </summary>
    public int? AdjustedAltitude { get; private set; }

    /// <summary>
    /// The selected vertical speed.
    /// </summary>
    public int? VerticalSpeed { get; private set; }

    /// <summary>
    /// The current location.
    /// </summary>
    public GeoPoint Location { get; private set; }

    /// <summary>
    /// The ground speed.
    /// </summary>
    public int? GroundSpeed { get; private set; }

    /// <summary>
    /// The track as derived from the ADS-B position updates.
    /// </summary>
    public double? GroundTrack { get; private set; }

    /// <summary>
    /// The symbol type that this target should display.
    /// </summary>
    public EramTargetSymbolType SymbolType { get; private set; }

    /// <summary>
    /// Whether the Mode C altitude indicator has been previously received.
    /// </summary>
    public bool WasModeCPreviouslyReceived { get; private set; }

    /// <summary>
    /// Whether the data block should blink due to SPC submission.
    /// </summary>
    public bool BlinkSpc { get; private set; }

    /// <summary>
    /// Cached screen locations, keyed by backend ID, where 0 is the primary display.
    /// </summary>
    public Dictionary<int, Point> ScreenLocations { get; } = [];

    /// <summary>
    /// Creates a new instance of <see cref="EramTarget"/>.
    /// </summary>
    /// <param name="dto"></param>
    public EramTarget(EramTargetDto dto)
    {
        // AircraftId is set only here and never changes, since the repositories key their
        // dictionaries by it and a later DTO only refreshes the other fields.
        AircraftId = dto.AircraftId;
        // Construction reuses Update so a new target and an updated one always hold the same
        // fields from a DTO.
        Update(dto);
    }

    /// <summary>
    /// Updates this target from a DTO
    /// </summary>
    /// <param name="dto"></param>
    public void Update(EramTargetDto dto)
    {
        // Every field is overwritten, including with null, so a value missing from the latest DTO
        // clears the old one rather than keeping it. ScreenLocations is left untouched and keeps
        // its cached points.
        AdsbFlightId = dto.AdsbFlightId;
        BeaconCode = dto.BeaconCode;
        AdjustedAltitude = dto.AdjustedAltitude;
        VerticalSpeed = dto.VerticalSpeed;
        Location = dto.Location;
        GroundSpeed = dto.GroundSpeed;
        GroundTrack = dto.GroundTrack;
        SymbolType = dto.SymbolType;
        WasModeCPreviouslyReceived = dto.WasModeCPreviouslyReceived;
        BlinkSpc = dto.BlinkSpc;
    }
}
