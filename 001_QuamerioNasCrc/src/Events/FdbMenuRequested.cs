/*
 * Scoped event record pairing an FdbRenderObject with an FdbMenuType; record equality compares
 * both members.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks.FdbMenus;

namespace Quamerio.Nas.Crc.Events;

public record FdbMenuRequested(FdbRenderObject Fdb, FdbMenuType FdbMenuType) : IScopedEvent;
