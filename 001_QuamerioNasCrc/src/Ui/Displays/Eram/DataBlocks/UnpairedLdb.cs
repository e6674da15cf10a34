/*
 * Passes its EramDataBlockDto to BaseDataBlock, adding no state or behavior.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;

public class UnpairedLdb : BaseDataBlock
{
    public UnpairedLdb(EramDataBlockDto dto) : base(
        dto)
    {
    }
}
