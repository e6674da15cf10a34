/*
 * Event record asking for a popup of a given type over a view root.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Popups;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// With params, callers may omit Parameters, which then holds an empty array.
/// </summary>
public record PopupRequested(PopupType PopupType, Node ViewRoot, params string[] Parameters) : IScopedEvent;
