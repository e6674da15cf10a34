/*
 * Wraps an ARTCC summary for display and adds a label built from its fields.
 */
using PropertyChanged;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.ViewModels;

[AddINotifyPropertyChangedInterface]
public class ArtccSummaryViewModel(ArtccSummary artccSummary)
{
    public ArtccSummary ArtccSummary { get; } = artccSummary;

    /// <summary>
    /// The name comes first, then the id, joined by " - ".
    /// </summary>
    public string NameAndId => ArtccSummary.Name + " - " + ArtccSummary.Id;
}
