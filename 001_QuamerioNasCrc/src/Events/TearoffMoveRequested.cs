/*
 * Scoped event record pairing a root Node with the TearoffBase to move.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;

namespace Quamerio.Nas.Crc.Events;

public record TearoffMoveRequested(Node Root, TearoffBase Tearoff) : IScopedEvent;
