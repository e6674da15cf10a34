using System.Drawing;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
///     An event that is fired when the DCB has been resized and should be resized in other components.
/// </summary>
/// <param name="CurrentMenuBounds">The bounds of the menu that is being replaced.</param>
/// <param name="ButtonSize">The size of the buttons in the DCB.</param>
public record DcbResized(Rectangle CurrentMenuBounds, Size ButtonSize) : IScopedEvent;
