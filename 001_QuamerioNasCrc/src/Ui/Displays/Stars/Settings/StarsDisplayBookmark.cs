using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;

/// <summary>
/// A view of a STARS display that can be restored later.
/// </summary>
public class StarsDisplayBookmark(int index, GeoPoint center, double range, bool topDownModeEnabled)
{
    public int Index { get; } = index;

    public GeoPoint Center { get; set; } = center;
    public double Range { get; set; } = range;
    public bool TopDownModeEnabled { get; set; } = topDownModeEnabled;
}
