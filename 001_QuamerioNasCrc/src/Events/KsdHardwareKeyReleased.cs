/*
 * Immutable event recording which KsdSpecialKey was released; the counterpart to
 * KsdHardwareKeyPressed.
 */
using Quamerio.Nas.Crc.Ui.Hardware;
namespace Quamerio.Nas.Crc.Events;
public record KsdHardwareKeyReleased(KsdSpecialKey Key) : IGlobalEvent;
