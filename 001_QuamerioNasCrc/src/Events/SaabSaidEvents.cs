using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when the SAAB SAID command line switches from one command to another.
/// </summary>
public record SaabSaidCommandChanged(SaabSaidCommand OldCommand, SaabSaidCommand NewCommand) : IScopedEvent;

/// <summary>
/// Sent when an element asks the SAAB SAID windows to show another cursor.
/// </summary>
public record SaabSaidCursorChangeRequested(CursorType CursorType) : IScopedEvent;

/// <summary>
/// Sent when SAAB SAID data block trait areas are deleted.
/// </summary>
public record SaabSaidDbAreasDeleted(params GeoRegion[] Areas) : IScopedEvent;

/// <summary>
/// Sent when a SAAB SAID data block trait area is created or edited on a window.
/// </summary>
public record SaabSaidDbTraitAreaEdited(DataBlockTraitArea DataBlockArea, string WindowId, bool NewArea = false) : IScopedEvent;

/// <summary>
/// Sent when the SAAB SAID DCB has been resized.
/// </summary>
public record SaabSaidDcbResized(Rectangle CurrentMenuBounds, Size ButtonSize) : IScopedEvent;

/// <summary>
/// Sent when the SAAB SAID operating initials change.
/// </summary>
public sealed class SaabSaidOperatingInitialsUpdated : IScopedEvent
{
    private SaabSaidOperatingInitialsUpdated()
    {
    }

    public static SaabSaidOperatingInitialsUpdated Instance { get; } = new();
}

/// <summary>
/// Sent when the SAAB SAID preference sets change.
/// </summary>
public sealed class SaabSaidPrefSetsUpdated : IScopedEvent
{
    private SaabSaidPrefSetsUpdated()
    {
    }

    public static SaabSaidPrefSetsUpdated Instance { get; } = new();
}

/// <summary>
/// Sent when the SAAB SAID temporary data must be rebuilt.
/// </summary>
public sealed class RefreshSaabSaidTempDataRequested : IScopedEvent
{
    private RefreshSaabSaidTempDataRequested()
    {
    }

    public static RefreshSaabSaidTempDataRequested Instance { get; } = new();
}
