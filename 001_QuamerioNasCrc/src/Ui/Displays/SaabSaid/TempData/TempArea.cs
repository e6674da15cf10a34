/*
 * A temporary map region held by SaabSaidTempDataRepository, created locally with a new ULID or
 * rebuilt from a server DTO, and converted back to a DTO.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;

public class TempArea : ITempDataObject
{
    public string Id { get; }

    public GeoRegion Area { get; set; } = new();

    public bool IsHidden { get; set; } = false;

    public bool IsHighlighted { get; set; } = false;

    public int? PresetId { get; set; }

    public SaabSaidTempDataType Type { get; }

    public TempArea(SaabSaidTempDataType type)
    {
        Id = Ulid.NewUlid().ToString();
        Type = type;
    }

    public TempArea(SaabSaidTempDataDto dto)
    {
        Id = dto.Id;
        PresetId = dto.PresetId;
        Area = dto.Area;
        Type = dto.Type;
    }

    /// <summary>
    /// Gets the <see cref="SaabSaidTempDataDto"/> for this object.
    /// </summary>
    /// <returns>The <see cref="SaabSaidTempDataDto"/> object.</returns>
    public SaabSaidTempDataDto ToDto()
    {
        // The text-only fields are null here, and the stored Type is kept because the repository
        // maps every non-Text type to TempArea.
        return new(Id, PresetId, Type, null, null, null, Area);
    }
}
