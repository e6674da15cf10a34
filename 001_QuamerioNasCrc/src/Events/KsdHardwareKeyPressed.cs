/*
 * Immutable event recording which KsdSpecialKey was pressed, typed as an IGlobalEvent.
 */
using Quamerio.Nas.Crc.Ui.Hardware;
namespace Quamerio.Nas.Crc.Events;
public record KsdHardwareKeyPressed(KsdSpecialKey Key) : IGlobalEvent;
