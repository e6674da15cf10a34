using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sends all input of the display to Sink until EndInputCapture.
/// </summary>
public record BeginEramInputCapture(IEramInputSink Sink) : IScopedEvent;
