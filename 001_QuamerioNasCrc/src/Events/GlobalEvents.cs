/*
 * Declares the notification types that implement IGlobalEvent, one per connection, session, flight
 * plan, selection or message happening. Events with nothing to report are sealed classes with a
 * private constructor and a single static Instance, so every use shares one object and no other
 * can be made. Events that carry data are positional records, whose equality compares their
 * fields.
 */
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// The private constructor leaves Instance as the only Connected object that exists.
/// </summary>
public sealed class Connected : IGlobalEvent
{
    private Connected() { }

    public static Connected Instance { get; } = new();
}

public sealed class Disconnected : IGlobalEvent
{
    private Disconnected() { }

    public static Disconnected Instance { get; } = new();
}

public sealed class CallsignChanged : IGlobalEvent
{
    private CallsignChanged() { }

    public static CallsignChanged Instance { get; } = new();
}

/// <summary>
/// Holds the position in effect before the connection started.
/// </summary>
public record ConnectionInitiated(Position PreviousPosition) : IGlobalEvent;

public sealed class ServerSessionStarted : IGlobalEvent
{
    private ServerSessionStarted() { }

    public static ServerSessionStarted Instance { get; } = new();
}

public sealed class ServerSessionActivated : IGlobalEvent
{
    private ServerSessionActivated() { }

    public static ServerSessionActivated Instance { get; } = new();
}

public sealed class ServerSessionDeactivated : IGlobalEvent
{
    private ServerSessionDeactivated() { }

    public static ServerSessionDeactivated Instance { get; } = new();
}

public sealed class ServerSessionEnded : IGlobalEvent
{
    private ServerSessionEnded() { }

    public static ServerSessionEnded Instance { get; } = new();
}

public record FlightPlanReceived(FlightPlan FlightPlan) : IGlobalEvent;

public record FlightPlanDeleted(string AircraftId) : IGlobalEvent;

public record FlightPlanRequested(string AircraftId) : IGlobalEvent;

/// <summary>
/// Carries no id, only the fact that the selection changed.
/// </summary>
public sealed class SelectedAircraftIdChanged : IGlobalEvent
{
    private SelectedAircraftIdChanged() { }

    public static SelectedAircraftIdChanged Instance { get; } = new();
}

public record ServerMessageReceived(string Text) : IGlobalEvent;

public record RadioMessageSent(string Text) : IGlobalEvent;

/// <summary>
/// Record equality compares the Frequencies list by reference, so two messages with equal frequency
/// contents are unequal unless they share the list.
/// </summary>
public record RadioMessageReceived(
	string From,
	List<int> Frequencies,
	string Text) : IGlobalEvent;

public record AtcMessageSent(string Text) : IGlobalEvent;

public record AtcMessageReceived(
	string From,
	string Text) : IGlobalEvent;

public record WallopMessageSent(string Text) : IGlobalEvent;

public record WallopMessageReceived(
	string From,
	string Text) : IGlobalEvent;
