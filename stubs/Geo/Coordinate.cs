// Stands in for the Geo library's Coordinate: a latitude/longitude pair in degrees.
namespace Geo;

public class Coordinate
{
    public Coordinate(double latitude, double longitude)
    {
        Latitude = latitude;
        Longitude = longitude;
    }

    public double Latitude { get; }
    public double Longitude { get; }
}
