/*
 * Holds one temp data area that is either made on this display with a new ULID as its id or
 * rebuilt from a server DTO, and converts it back into a DTO.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;

/// <summary>
/// A closed or restricted area drawn as ASDE-X temp data.
/// </summary>
public class TempArea : ITempDataObject
{
    public TempArea(TempDataType type)
    {
        Id = Ulid.NewUlid().ToString();
        Type = type;
    }

    public TempArea(AsdexTempDataDto dto)
    {
        Id = dto.Id;
        PresetId = dto.PresetId;
        Type = dto.Type;
        Area = dto.Area;
    }

    public string Id { get; }
    public TempDataType Type { get; }
    /// <summary>
    /// Defaults to an empty region for areas made locally.
    /// </summary>
    public GeoRegion Area { get; } = new();
    public bool IsHidden { get; set; }
    public bool IsHighlighted { get; set; }
    public int? PresetId { get; set; }

    /// <summary>
    /// The DTO's location is the area's first point, or GeoPoint.Zero when the area has no points,
    /// and both text lines are empty.
    /// </summary>
    public AsdexTempDataDto ToDto() => new(Id, PresetId, Type, Area.Points.FirstOrDefault() ?? GeoPoint.Zero, "", "", Area);
}
