/*
 * Scoped event record whose only data is one FdbRenderObject, Fdb.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks;

namespace Quamerio.Nas.Crc.Events;

public record PointoutsViewRequested(FdbRenderObject Fdb) : IScopedEvent;
