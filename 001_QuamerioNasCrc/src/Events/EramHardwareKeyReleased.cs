/*
 * Immutable event recording which EramSpecialKey was released, typed as an IGlobalEvent.
 */
using Quamerio.Nas.Crc.Ui.Hardware;
namespace Quamerio.Nas.Crc.Events;
public record EramHardwareKeyReleased(EramSpecialKey Key) : IGlobalEvent;
