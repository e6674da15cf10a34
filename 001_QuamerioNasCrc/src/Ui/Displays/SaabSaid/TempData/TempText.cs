/*
 * A two-line text label at a map point, built by SaabSaidTempDataRepository from Text DTOs. It
 * inherits HasDataBlock for the per-window show and leader overrides.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;

public class TempText : HasDataBlock, ITempDataObject
{
    public string Id { get; }


    public bool IsHidden { get; set; } = false;

    public bool IsHighlighted { get; set; } = false;

    public int? PresetId { get; set; }

    public string Line1 { get; }

    public string Line2 { get; }

    /// <summary>
    /// A new ULID becomes the Id and PresetId stays null, so GetAllVisible shows it unless it is
    /// hidden.
    /// </summary>
    public TempText(GeoPoint location, string line1, string line2)
    {
        Id = Ulid.NewUlid().ToString();
        Location = location;
        Line1 = line1;
        Line2 = line2;
    }

    public TempText(SaabSaidTempDataDto dto)
    {
        Id = dto.Id;
        PresetId = dto.PresetId;
        Location = dto.Location;
        Line1 = dto.Line1;
        Line2 = dto.Line2;
    }

    /// <summary>
    /// Gets the <see cref="SaabSaidTempDataDto"/> for this object.
    /// </summary>
    /// <returns>The <see cref="SaabSaidTempDataDto"/> object.</returns>
    public SaabSaidTempDataDto ToDto()
    {
        // The type is fixed to Text and the area is null, matching how the repository chooses
        // TempText.
        return new(Id, PresetId, SaabSaidTempDataType.Text, Location, Line1, Line2, null);
    }
}
