/*
 * Scoped event record carrying the ButtonType pressed; records compare by value.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

namespace Quamerio.Nas.Crc.Events;

public record EramCommandButtonPressed(ButtonType ButtonType) : IScopedEvent;
