// Stands in for the Geo library's World Magnetic Model calculator: the spherical harmonic synthesis
// of the WMM technical report at the ellipsoid surface, with the WMM2025 coefficients shipped in
// WMM.COF (public-domain NOAA data).
namespace Geo.Geomagnetism;

public class WmmGeomagnetismCalculator
{
    private const double WGS84_A = 6378.137;
    private const double WGS84_F = 1 / 298.257223563;
    private const double REFERENCE_RADIUS = 6371.2;

    private static readonly Lazy<GeomagnetismModel[]> sModels = new(LoadModels);

    public IReadOnlyList<GeomagnetismModel> Models => sModels.Value;

    /// <summary>
    /// Returns null when no model covers the date.
    /// </summary>
    public GeomagnetismResult? TryCalculate(Coordinate coordinate, DateTime date)
    {
        var model = Models.FirstOrDefault(m => m.ValidFrom <= date && m.ValidTo >= date);
        if (model is null)
        {
            return null;
        }

        var yearStart = new DateTime(date.Year, 1, 1, 0, 0, 0, date.Kind);
        var daysInYear = DateTime.IsLeapYear(date.Year) ? 366.0 : 365.0;
        var dt = date.Year + (date - yearStart).TotalDays / daysInYear - model.Epoch;

        // Geodetic latitude at height 0 to geocentric spherical coordinates.
        var lat = coordinate.Latitude * Math.PI / 180;
        var lon = coordinate.Longitude * Math.PI / 180;
        var e2 = WGS84_F * (2 - WGS84_F);
        var rc = WGS84_A / Math.Sqrt(1 - e2 * Math.Sin(lat) * Math.Sin(lat));
        var p = rc * Math.Cos(lat);
        var z = rc * (1 - e2) * Math.Sin(lat);
        var r = Math.Sqrt(p * p + z * z);
        var latC = Math.Asin(z / r);

        var n = model.MaxDegree;
        var mu = Math.Sin(latC);
        var s = Math.Cos(latC);
        var pnm = SchmidtLegendre(n, mu, s);

        double x = 0, y = 0, zc = 0;
        for (var deg = 1; deg <= n; deg++)
        {
            var ratio = Math.Pow(REFERENCE_RADIUS / r, deg + 2);
            for (var m = 0; m <= deg; m++)
            {
                var g = model.G[deg, m] + dt * model.GDot[deg, m];
                var h = model.H[deg, m] + dt * model.HDot[deg, m];
                var cos = Math.Cos(m * lon);
                var sin = Math.Sin(m * lon);
                var previous = deg > m ? pnm[deg - 1, m] : 0;
                var dPdLat = -(deg * mu * pnm[deg, m] - Math.Sqrt(deg * deg - m * m) * previous) / s;

                x -= ratio * (g * cos + h * sin) * dPdLat;
                y += ratio * m * (g * sin - h * cos) * pnm[deg, m] / s;
                zc -= (deg + 1) * ratio * (g * cos + h * sin) * pnm[deg, m];
            }
        }

        // Rotate from the geocentric to the geodetic frame; the east component is unchanged.
        var north = x * Math.Cos(latC - lat) - zc * Math.Sin(latC - lat);
        return new GeomagnetismResult(Math.Atan2(y, north) * 180 / Math.PI);
    }

    /// <summary>
    /// Schmidt semi-normalized associated Legendre functions of mu = sin(geocentric latitude),
    /// s = cos(geocentric latitude).
    /// </summary>
    private static double[,] SchmidtLegendre(int maxDegree, double mu, double s)
    {
        var pnm = new double[maxDegree + 1, maxDegree + 1];
        pnm[0, 0] = 1;
        for (var m = 1; m <= maxDegree; m++)
        {
            pnm[m, m] = m == 1 ? s : s * Math.Sqrt((2.0 * m - 1) / (2.0 * m)) * pnm[m - 1, m - 1];
        }

        for (var m = 0; m <= maxDegree; m++)
        {
            for (var n = m + 1; n <= maxDegree; n++)
            {
                var twoBack = n - 2 >= m ? pnm[n - 2, m] : 0;
                pnm[n, m] = ((2.0 * n - 1) * mu * pnm[n - 1, m] - Math.Sqrt((n - 1.0) * (n - 1) - m * m) * twoBack)
                            / Math.Sqrt(n * n - m * m);
            }
        }

        return pnm;
    }

    private static GeomagnetismModel[] LoadModels()
    {
        using var stream = typeof(WmmGeomagnetismCalculator).Assembly.GetManifestResourceStream("Geo.Geomagnetism.WMM.COF")!;
        using var reader = new StreamReader(stream);
        return [GeomagnetismModel.Parse(reader)];
    }
}
