/*
 * Wraps a position for display and labels it with its name and formatted frequency.
 */
using PropertyChanged;
using Quamerio.Nas.Crc.Ui.Formatting;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.ViewModels;

[AddINotifyPropertyChangedInterface]
public class PositionViewModel(Position position)
{
    public Position Position { get; } = position;

    /// <summary>
    /// The frequency text comes from FrequencyFormatter, so that class decides its display format.
    /// </summary>
    public string NameFrequency => Position.Name + " - " + FrequencyFormatter.Format(Position.Frequency);
}
