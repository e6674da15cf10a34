/*
 * A paired data block whose IsEnhanced and IsDwelled flags are set locally; Update takes only the
 * dwell lock from the DTO on top of the base fields.
 */
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;

public class PairedLdb : BaseDataBlock
{
    public PairedLdb(EramDataBlockDto dto) : base(dto)
    {
    }

    public bool IsEnhanced { get; set; }
    public bool IsDwelled { get; set; }
    public bool IsUserSelected { get; private set; }
    public bool DwellDisplayed => IsDwelled || IsUserSelected;

    public override void Update(EramDataBlockDto dto)
    {
        base.Update(dto);

        IsUserSelected = dto.IsDwellLocked;
    }
}
