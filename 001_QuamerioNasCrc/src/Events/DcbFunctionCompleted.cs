using Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when a Stars DCB function is completed.
/// </summary>
public record DcbFunctionCompleted(DcbFunction Function) : IScopedEvent;
