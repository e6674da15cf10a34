/*
 * Declares command-line and focus events as IGlobalEvent types. Events with data are positional
 * records, and payload-free ones are sealed classes whose private constructor leaves Instance as
 * the only object.
 */
namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Because this is a record, two requests with the same AircraftId compare equal.
/// </summary>
public record WallopRequested(string AircraftId) : IGlobalEvent;
public record SetMessagesAreaCommandLineRequested(string Text) : IGlobalEvent;

public sealed class MessagesAreaFocusRequested : IGlobalEvent
{
    // force singleton
    private MessagesAreaFocusRequested()
    { }

    public static MessagesAreaFocusRequested Instance { get; } = new();
}
public sealed class FlightPlanLookupRequested : IGlobalEvent
{
    // force singleton
    private FlightPlanLookupRequested()
    { }

    public static FlightPlanLookupRequested Instance { get; } = new();
}
public sealed class SelectedDisplayWindowFocusRequested : IGlobalEvent
{
    // force singleton
    private SelectedDisplayWindowFocusRequested()
    { }

    public static SelectedDisplayWindowFocusRequested Instance { get; } = new();
}

public record DisplayFocusRequested(string DisplayId) : IGlobalEvent;
