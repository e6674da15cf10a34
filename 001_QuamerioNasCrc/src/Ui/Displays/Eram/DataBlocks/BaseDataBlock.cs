/*
 * Holds the client-side state of display data blocks built from EramDataBlockDto messages.
 * BaseDataBlock copies the shared fields and on Update refreshes only leader direction and
 * conflict status. Cdb also mirrors leader length and the dwell lock, while its IsDwelled flag is
 * set locally and never comes from the DTO.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;

public abstract class BaseDataBlock
{
    protected BaseDataBlock(EramDataBlockDto dto)
    {
        Id = dto.Id;
        AircraftId = dto.AircraftId;
        LeaderDirection = dto.LeaderDirection;
        Format = dto.Format;
        ConflictStatus = dto.ConflictStatus;
    }

    public string Id { get; protected set; }
    public string AircraftId { get; protected set; }
    public LeaderDirection LeaderDirection { get; protected set; }
    /// <summary>
    /// Format has no setter and Update leaves it alone, so a block whose format changes has to be
    /// replaced by a new object rather than updated.
    /// </summary>
    public EramDataBlockFormat Format { get; }
    public EramConflictStatus ConflictStatus { get; private set; }

    public virtual void Update(EramDataBlockDto dto)
    {
        LeaderDirection = dto.LeaderDirection;
        ConflictStatus = dto.ConflictStatus;
    }
}

public class Cdb : BaseDataBlock
{
    public Cdb(EramDataBlockDto dto) : base(dto)
    {
        IsUserSelected = dto.IsDwellLocked;
        LeaderLength = dto.LeaderLength;
    }

    public bool IsDwelled { get; set; }
    public bool IsUserSelected { get; private set; }
    public bool DwellDisplayed => IsDwelled || IsUserSelected;
    public int LeaderLength { get; private set; }

    public override void Update(EramDataBlockDto dto)
    {
        base.Update(dto);

        IsUserSelected = dto.IsDwellLocked;
        LeaderLength = dto.LeaderLength;
    }
}
