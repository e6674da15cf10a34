namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;

/// <summary>
/// Represents an object that can store temporary data.
/// </summary>
public interface ITempDataObject
{
    /// <inheritdoc cref="TemporaryData.Id"/>
    string Id { get; }

    /// <inheritdoc cref="TemporaryData.IsHidden"/>
    bool IsHidden { get; set; }

    /// <inheritdoc cref="TemporaryData.IsHighlighted"/>
    bool IsHighlighted { get; set; }

    /// <inheritdoc cref="TemporaryData.PresetId"/>
    int? PresetId { get; set; }
}
