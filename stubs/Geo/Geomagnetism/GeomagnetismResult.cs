// Stands in for the Geo library's geomagnetism result: the field's declination in degrees
// (east positive).
namespace Geo.Geomagnetism;

public class GeomagnetismResult
{
    public GeomagnetismResult(double declination)
    {
        Declination = declination;
    }

    public double Declination { get; }
}
