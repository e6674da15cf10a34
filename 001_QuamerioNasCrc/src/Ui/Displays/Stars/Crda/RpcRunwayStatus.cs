/*
 * Holds the changeable ghosting and display switches for one runway. A new instance starts with
 * ghosting, course lines and the qualification region off, and the default leader direction.
 */
using System.Diagnostics.CodeAnalysis;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Data.Facilities;
using LeaderDirection = Quamerio.Nas.Common.LeaderDirection;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Crda;

public class RpcRunwayStatus
{
    public bool GhostingEnabled { get; set; }
    public bool DisplayCourseLines { get; set; }
    public bool DisplayQualRegion { get; set; }
    public LeaderDirection LeaderDirection { get; set; } = LeaderDirection.Default;
}
