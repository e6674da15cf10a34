using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Frequency is stored in hertz as an int. For example, 127.385 MHz is 127385000, and int holds up
/// to about 2147 MHz.
/// </summary>
public class Position
{
    public string? Id { get; set; }

    public string? Name { get; set; }

    public string? RadioName { get; set; }

    public string? Callsign { get; set; }

    /// <summary>
    /// DV frequency in hz * 1000, i.e. 127.385 MHz is 127385000
    /// </summary>
    public int Frequency { get; set; }

    /// <summary>
    /// Whether the position is starred or not. This is used to determine STARS monitoring/handoff permissions
    /// </summary>
    public bool Starred { get; set; }

    public List<string> TransceiverIds { get; set; } = [];

    public EramPositionConfiguration? EramConfiguration { get; set; }

    public StarsPositionConfiguration? StarsConfiguration { get; set; }
}
