/*
 * Declares the scoped events that pass between the elements of one display. The events that carry
 * no data are singletons with private constructors, so each is published as its one shared
 * Instance. The records carry the clicked location and button, the sink that takes captured input,
 * or the point to highlight.
 */
using Avalonia.Input;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays;

namespace Quamerio.Nas.Crc.Events;

public sealed class SelectedPrefSetChanged : IScopedEvent
{
    private SelectedPrefSetChanged() { }

    public static SelectedPrefSetChanged Instance { get; } = new();
}

/// <summary>
/// Published once a display has initialised all its elements.
/// </summary>
public sealed class DisplayLoaded : IScopedEvent
{
    private DisplayLoaded() { }

    public static DisplayLoaded Instance { get; } = new();
}

public sealed class DisplayDeactivated : IScopedEvent
{
    private DisplayDeactivated() { }

    public static DisplayDeactivated Instance { get; } = new();
}

public sealed class DisplaySettingsChanged : IScopedEvent
{
    private DisplaySettingsChanged() { }

    public static DisplaySettingsChanged Instance { get; } = new();
}

/// <summary>
/// Carries no sink, so it ends whichever capture a BeginInputCapture started in the same scope.
/// </summary>
public sealed class EndInputCapture : IScopedEvent
{
    private EndInputCapture() { }

    public static EndInputCapture Instance { get; } = new();
}

public sealed class ScopeMarkersUpdated : IScopedEvent
{
    private ScopeMarkersUpdated() { }

    public static ScopeMarkersUpdated Instance { get; } = new();
}

/// <summary>
/// Record equality compares location and button, so two clicks at the same place with the same
/// button are equal values.
/// </summary>
public record DisplayClicked(DisplayLocation Location, MouseButton Button) : IScopedEvent;

/// <summary>
/// Sink takes all input first until EndInputCapture.
/// </summary>
public record BeginInputCapture(IInputSink Sink) : IScopedEvent;

public record LocationHighlighted(GeoPoint Location) : IScopedEvent;
