using Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when a Stars DCB function is initiated by the user.
/// </summary>
public record DcbFunctionInitiated(DcbFunction Function) : IScopedEvent;
