using System.Threading;
using Newtonsoft.Json;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
/// The saved settings of one display in a display window; each display type derives its own, and
/// the stored DisplayType tells which one to read back.
/// </summary>
[JsonConverter(typeof(DisplaySettingsConverter))]
public abstract class DisplaySettings
{
    private static int sLastEventScope;

    public string Id { get; set; } = Guid.NewGuid().ToString();

    public abstract DisplayType DisplayType { get; }

    /// <summary>
    /// Secondary displays can be closed; the first display of a profile is its primary.
    /// </summary>
    public bool IsSecondary { get; set; }

    [JsonIgnore]
    public bool IsPrimary => !IsSecondary;

    /// <summary>
    /// A transient display is dropped when the profile is saved.
    /// </summary>
    public bool IsTransient { get; set; }

    /// <summary>
    /// The event bus scope of this display's own events, unique while the program runs.
    /// </summary>
    [JsonIgnore]
    public int EventScope { get; } = Interlocked.Increment(ref sLastEventScope);
}
