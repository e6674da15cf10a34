/*
 * A scoped event carrying an ERAM data block that has changed.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;

namespace Quamerio.Nas.Crc.Events;

public record EramFdbUpdated(Fdb DataBlock) : IScopedEvent;
