using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Arrival strips and barcodes start enabled, and the other flags start off.
/// </summary>
public class FlightStripsConfiguration
{
    /// <summary>
    /// Determines whether destination airport IDs are shown or not
    /// </summary>
    public bool DisplayDestinationAirportIds { get; set; }

    /// <summary>
    /// Determines whether to enable arrival strips or not
    /// </summary>
    public bool EnableArrivalStrips { get; set; } = true;

    /// <summary>
    /// Determines whether we use a separate printer/queue for the departures inside the enabled bay
    /// Only use if enableArrivalStrips is true
    /// </summary>
    public bool EnableSeparateArrDepPrinters { get; set; }

    /// <summary>
    /// Determines whether to lock the separator lines relative to the viewable area when scrolling through the bays, or to lock the separators relative to the separator positions
    /// </summary>
    public bool LockSeparators { get; set; }

    /// <summary>
    /// Determines whether to show barcodes on the flight strips or not
    /// </summary>
    public bool DisplayBarcodes { get; set; } = true;

    public List<StripBay> StripBays { get; set; } = [];

    /// <summary>
    /// Holds StripBaySpec entries, not full StripBay objects like StripBays.
    /// </summary>
    public List<StripBaySpec> ExternalBays { get; set; } = [];
}
