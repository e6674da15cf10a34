using System.Drawing;
using System.Text.Json.Serialization;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

/// <summary>
/// Defines a user-modified system list configuration
/// </summary>
public class SystemListConfiguration
{
    /// <summary>
    /// Used through PrefSet.ListConfigurations by the coordination lists.
    /// </summary>
    public bool Visible { get; set; }

    /// <summary>
    /// Display location of the top corner of the list
    /// </summary>
    public Point Location { get; set; }

    /// <summary>
    /// The number of entries to display.
    /// When modified via STARS commands, it's in multiples of 5.
    /// </summary>
    public int NumberOfLines { get; set; }
    
    /// <summary>
    /// Override the show title setting and show the title until the specified time, currently used for CRDA
    /// </summary>
    [JsonIgnore]
    public DateTime? ShowTitleUntil { get; set; }
}
