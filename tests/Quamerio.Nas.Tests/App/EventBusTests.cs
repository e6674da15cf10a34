/*
 * Registers listener objects on the process-wide EventBus and records what their HandleEvent
 * overloads receive. This shows that unregistering stops delivery, and that an event published
 * with a scope reaches only listeners registered under that scope. An unscoped event reaches
 * listeners in every scope.
 */
using Quamerio.Nas.Crc.Events;

namespace Quamerio.Nas.Tests.App;

[Collection("App")]
public class EventBusTests
{
    private record ScopedPing(string Text) : IScopedEvent;

    private class Listener
    {
        public List<string> Received { get; } = [];
        public void HandleEvent(StartupStatusChanged evt) => Received.Add(evt.Status);
        public void HandleEvent(ScopedPing evt) => Received.Add(evt.Text);
    }

    [Fact]
    public void Publish_ReachesRegisteredHandlers_UntilUnregistered()
    {
        var listener = new Listener();
        EventBus.Register(listener);

        EventBus.Publish(this, new StartupStatusChanged("one"));
        EventBus.Unregister(listener);
        EventBus.Publish(this, new StartupStatusChanged("two"));

        Assert.Equal(["one"], listener.Received);
    }

    [Fact]
    public void ScopedEvent_ReachesOnlyItsScope()
    {
        var inScope = new Listener();
        var otherScope = new Listener();
        // Scopes 7 and 8 differ, so only inScope should get the ping published under 7.
        EventBus.Register(inScope, 7);
        EventBus.Register(otherScope, 8);

        EventBus.Publish(this, new ScopedPing("ping"), 7);
        // Published without a scope, so both listeners receive it.
        EventBus.Publish(this, new StartupStatusChanged("all"));
        EventBus.Unregister(inScope);
        EventBus.Unregister(otherScope);

        Assert.Equal(["ping", "all"], inScope.Received);
        Assert.Equal(["all"], otherScope.Received);
    }
}
