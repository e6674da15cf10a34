/*
 * Temp data item with an id, hidden and highlighted flags, and an optional preset id.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;

public interface ITempDataObject
{
    string Id { get; }
    bool IsHidden { get; set; }
    bool IsHighlighted { get; set; }
    int? PresetId { get; set; }
}
