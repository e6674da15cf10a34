/*
 * Fdb is a data block that, beyond the base fields, mirrors leader length, dwell lock, fourth-line
 * suppression, halo type and CrrGroup from each DTO. Its IsDwelled and IsVciDwelled flags are set
 * locally and survive Update, because Update overwrites only the DTO-backed fields.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;

public class Fdb : BaseDataBlock
{
    public Fdb(EramDataBlockDto dto) : base(dto)
    {
        IsUserSelected = dto.IsDwellLocked;
        LeaderLength = dto.LeaderLength;
        SuppressFourthLine = dto.SuppressFourthLine;
        HaloType = dto.HaloType;
        CrrGroup = dto.CrrGroup;
    }

    public bool IsDwelled { get; set; }
    public bool IsUserSelected { get; private set; }
    public bool DwellDisplayed => IsDwelled || IsUserSelected;
    public bool IsVciDwelled { get; set; }
    public int LeaderLength { get; private set; }
    public bool SuppressFourthLine { get; set; }
    public HaloType HaloType { get; private set; }
    public string? CrrGroup { get; set; }

    public override void Update(EramDataBlockDto dto)
    {
        base.Update(dto);

        IsUserSelected = dto.IsDwellLocked;
        LeaderLength = dto.LeaderLength;
        SuppressFourthLine = dto.SuppressFourthLine;
        HaloType = dto.HaloType;
        CrrGroup = dto.CrrGroup;
    }
}
