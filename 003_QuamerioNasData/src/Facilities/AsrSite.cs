using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
///  A radar site. These are used for secondary radar coverage calculations for VFR aircraft by ERAM.
/// </summary>
public class AsrSite
{
    public string? AsrId { get; set; }

    /// <summary>
    /// The defaults of 60 for range and 23000 for ceiling apply when a site supplies neither.
    /// </summary>
    public int Range { get; set; } = 60;

    public int Ceiling { get; set; } = 23000;

    public GeoPoint? Location { get; set; }

    public string? Id { get; set; }
}
