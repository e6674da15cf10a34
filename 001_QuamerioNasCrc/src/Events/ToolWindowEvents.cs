/*
 * Declares tool-window events. Three records name a ToolWindowType to toggle, show or hide. Four
 * payload-free events (secondary pop, tool-window pop and push, and messages-area settings change)
 * each expose one shared Instance, because their constructors are private.
 */
using Quamerio.Nas.Crc.Ui.ToolWindows;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Record equality compares Type, so repeated toggle requests for one window type are equal values.
/// </summary>
public record ToolWindowToggleRequested(ToolWindowType Type) : IGlobalEvent;
public record ToolWindowShowRequested(ToolWindowType Type) : IGlobalEvent;
public record ToolWindowHideRequested(ToolWindowType Type) : IGlobalEvent;

public sealed class SecondaryPopRequested : IGlobalEvent
{
    // force singleton
    private SecondaryPopRequested()
    { }

    public static SecondaryPopRequested Instance { get; } = new();
}

public sealed class ToolWindowPopRequested : IGlobalEvent
{
    // force singleton
    private ToolWindowPopRequested()
    { }

    public static ToolWindowPopRequested Instance { get; } = new();
}

public sealed class ToolWindowPushRequested : IGlobalEvent
{
    // force singleton
    private ToolWindowPushRequested()
    { }

    public static ToolWindowPushRequested Instance { get; } = new();
}

public sealed class MessagesAreaSettingsChanged : IGlobalEvent
{
    // force singleton
    private MessagesAreaSettingsChanged()
    { }

    public static MessagesAreaSettingsChanged Instance { get; } = new();
}
