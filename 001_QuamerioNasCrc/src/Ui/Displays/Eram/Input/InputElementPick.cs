/*
 * Records what a pick landed on: a track's full or compact data block, a target symbol, or a bare
 * map location. The Create overloads choose which single identifier slot gets the aircraft id and
 * copy the location. ToString then turns the pick back into text.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

public class InputElementPick : InputElement
{
    /// <summary>
    /// Private, so instances come only from the Create overloads, and each of them fills at most
    /// one identifier slot.
    /// </summary>
    private InputElementPick(string? fdbTrack = null, string? cdbTrack = null, string? pairedBeaconTarget = null, string? unpairedBeaconTarget = null, string? primaryTargetSymbol = null, GeoPoint? location = null) : base(EramChar.PickPoint.ToChar())
    {
        FdbTrack = fdbTrack;
        CdbTrack = cdbTrack;
        PairedBeaconTarget = pairedBeaconTarget;
        UnpairedBeaconTarget = unpairedBeaconTarget;
        PrimaryTargetSymbol = primaryTargetSymbol;
        Location = location;
    }

    public string? FdbTrack { get; }
    public string? CdbTrack { get; }
    public string? PairedBeaconTarget { get; }
    public string? UnpairedBeaconTarget { get; }
    public string? PrimaryTargetSymbol { get; }
    public GeoPoint? Location { get; }

    public static InputElementPick Create(EramTarget target)
    {
        // Primary is tested before paired, so a symbol type that passes both checks is recorded as
        // primary. One that passes neither becomes an unpaired beacon.
        if (target.SymbolType.IsPrimary())
        {
            return new InputElementPick(primaryTargetSymbol: target.AircraftId, location: target.Location);
        }
        if (target.SymbolType.IsPaired())
        {
            return new InputElementPick(pairedBeaconTarget: target.AircraftId, location: target.Location);
        }

        return new InputElementPick(unpairedBeaconTarget: target.AircraftId, location: target.Location);
    }

    public static InputElementPick Create(Track track, bool isFdb)
    {
        // isFdb alone decides whether the track's id goes to the full or the compact data-block
        // slot.
        if (isFdb)
        {
            return new InputElementPick(fdbTrack: track.AircraftId, location: track.Location);
        }

        return new InputElementPick(cdbTrack: track.AircraftId, location: track.Location);
    }

    public static InputElementPick Create(GeoPoint location)
    {
        // Only Location is set, so ToString falls through to the coordinate text.
        return new InputElementPick(location: location);
    }

    public override string ToString()
    {
        // The first non-null identifier wins, in the order FDB, CDB, paired, unpaired, primary.
        // Only then is the location printed to five decimals, so Lat 40.123456 gives "40.12346".
        if (FdbTrack != null)
        {
            return FdbTrack;
        }
        if (CdbTrack != null)
        {
            return CdbTrack;
        }
        if (PairedBeaconTarget != null)
        {
            return PairedBeaconTarget;
        }
        if (UnpairedBeaconTarget != null)
        {
            return UnpairedBeaconTarget;
        }
        if (PrimaryTargetSymbol != null)
        {
            return PrimaryTargetSymbol;
        }
        if (Location is not null)
        {
            return $"{Location.Lat:0.00000},{Location.Lon:0.00000}";
        }
        // Returned when neither an identifier nor a location was set.
        return "";
    }
}
