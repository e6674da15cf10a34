/*
 * Scoped event record with a MenuType and a view root Node; Parameters is null when omitted.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

namespace Quamerio.Nas.Crc.Events;

public record MenuRequested(MenuType MenuType, Node ViewRoot, IMenuParameters? Parameters = null) : IScopedEvent;
