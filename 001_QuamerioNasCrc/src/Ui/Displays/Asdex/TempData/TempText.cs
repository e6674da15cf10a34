/*
 * Holds one two-line temp text that is either made on this display with a new ULID as its id or
 * rebuilt from a server DTO, and converts it back into a DTO. The Location it sets belongs to the
 * HasDataBlock base.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;

/// <summary>
/// Two lines of ASDE-X temp text anchored at a location, drawn like a data block.
/// </summary>
public class TempText : HasDataBlock, ITempDataObject
{
    public TempText(GeoPoint location, string line1, string line2)
    {
        Id = Ulid.NewUlid().ToString();
        Location = location;
        Line1 = line1;
        Line2 = line2;
    }

    /// <summary>
    /// The DTO's type is not read here.
    /// </summary>
    public TempText(AsdexTempDataDto dto)
    {
        Id = dto.Id;
        PresetId = dto.PresetId;
        Location = dto.Location;
        Line1 = dto.Line1;
        Line2 = dto.Line2;
    }

    public string Id { get; }
    public string Line1 { get; }
    public string Line2 { get; }
    public bool IsHidden { get; set; }
    public bool IsHighlighted { get; set; }
    public int? PresetId { get; set; }

    /// <summary>
    /// The type written is always Text with an empty region, so feeding the DTO back through
    /// AddTempData builds a TempText again.
    /// </summary>
    public AsdexTempDataDto ToDto() => new(Id, PresetId, TempDataType.Text, Location, Line1, Line2, new GeoRegion());
}
