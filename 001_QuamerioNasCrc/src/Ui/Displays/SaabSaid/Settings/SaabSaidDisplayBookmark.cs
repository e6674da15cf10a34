using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;

/// <summary>
/// A location on a Saab display that can be restored later
/// </summary>
public class SaabSaidDisplayBookmark(int index, GeoPoint center, double range, double rotation)
{
    /// <summary>
    /// Index is fixed at creation, while the saved view values can be replaced in place.
    /// </summary>
    public int Index { get; } = index;

    public GeoPoint Center { get; set; } = center;
    public double Range { get; set; } = range;
    public double Rotation { get; set; } = rotation;
}
