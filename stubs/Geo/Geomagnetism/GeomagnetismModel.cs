// Stands in for the Geo library's geomagnetic model: one World Magnetic Model coefficient set read
// from a WMM.COF file (epoch, then lines "n m g h gdot hdot").
using System.Globalization;

namespace Geo.Geomagnetism;

public class GeomagnetismModel
{
    private const int VALID_YEARS = 5;

    private GeomagnetismModel(double epoch, int maxDegree, double[,] g, double[,] h, double[,] gDot, double[,] hDot)
    {
        Epoch = epoch;
        MaxDegree = maxDegree;
        G = g;
        H = h;
        GDot = gDot;
        HDot = hDot;
        ValidFrom = new DateTime((int)epoch, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        ValidTo = ValidFrom.AddYears(VALID_YEARS);
    }

    public DateTime ValidFrom { get; }
    public DateTime ValidTo { get; }
    internal double Epoch { get; }
    internal int MaxDegree { get; }
    internal double[,] G { get; }
    internal double[,] H { get; }
    internal double[,] GDot { get; }
    internal double[,] HDot { get; }

    public static GeomagnetismModel Parse(TextReader reader)
    {
        var lines = new List<string[]>();
        string? line;
        while ((line = reader.ReadLine()) != null)
        {
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("9999"))
            {
                break;
            }
            lines.Add(parts);
        }

        var epoch = double.Parse(lines[0][0], CultureInfo.InvariantCulture);
        var terms = lines.Skip(1).ToList();
        var maxDegree = terms.Max(t => int.Parse(t[0]));
        var g = new double[maxDegree + 1, maxDegree + 1];
        var h = new double[maxDegree + 1, maxDegree + 1];
        var gDot = new double[maxDegree + 1, maxDegree + 1];
        var hDot = new double[maxDegree + 1, maxDegree + 1];

        foreach (var t in terms)
        {
            var n = int.Parse(t[0]);
            var m = int.Parse(t[1]);
            g[n, m] = double.Parse(t[2], CultureInfo.InvariantCulture);
            h[n, m] = double.Parse(t[3], CultureInfo.InvariantCulture);
            gDot[n, m] = double.Parse(t[4], CultureInfo.InvariantCulture);
            hDot[n, m] = double.Parse(t[5], CultureInfo.InvariantCulture);
        }

        return new GeomagnetismModel(epoch, maxDegree, g, h, gDot, hDot);
    }
}
