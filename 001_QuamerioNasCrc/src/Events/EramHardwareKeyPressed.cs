/*
 * Global event record carrying one EramSpecialKey; events with equal keys compare equal.
 */
using Quamerio.Nas.Crc.Ui.Hardware;

namespace Quamerio.Nas.Crc.Events;

public record EramHardwareKeyPressed(EramSpecialKey Key) : IGlobalEvent;
