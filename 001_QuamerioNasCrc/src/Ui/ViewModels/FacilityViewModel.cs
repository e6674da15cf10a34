/*
 * Wraps a facility for display and adds a label built from its fields.
 */
using PropertyChanged;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.ViewModels;

[AddINotifyPropertyChangedInterface]
public class FacilityViewModel(Facility facility)
{
    public Facility Facility { get; } = facility;

    /// <summary>
    /// Unlike the ARTCC label, the id comes before the name.
    /// </summary>
    public string IdAndName => Facility.Id + " - " + Facility.Name;
}
