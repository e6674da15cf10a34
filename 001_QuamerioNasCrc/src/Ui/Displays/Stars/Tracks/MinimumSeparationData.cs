/*
 * Holds a pair of tracks along with settable points, a distance and a converging flag for that
 * pair; Involves checks whether a given track belongs to the pair.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;

public class MinimumSeparationData
{
    public MinimumSeparationData(Track trackA, Track trackB)
    {
        TrackA = trackA;
        TrackB = trackB;
    }

    public Track TrackA { get; set; }
    public Track TrackB { get; set; }
    public bool Converging { get; set; }
    public GeoPoint PointA { get; set; }
    public GeoPoint PointB { get; set; }
    public double Distance { get; set; }

    /// <summary>
    /// Compares by reference here, while the string overload compares track ids.
    /// </summary>
    public bool Involves(Track track) => TrackA == track || TrackB == track;
    public bool Involves(string trackId) => TrackA.Id == trackId || TrackB.Id == trackId;
}
