/*
 * Routes events to handlers by reflection. Registrations are pairs of object and scope, kept under
 * one lock. Each publish copies the matching handlers and moves the sender to the front. It then
 * calls the best-fitting public HandleEvent overload, which is looked up once per handler type and
 * event type and then cached. Global events skip the scope filter, and scoped events go only to
 * registrations with the same scope number. Exceptions from handlers, and faults in the tasks they
 * return, are logged and not rethrown, so one failing handler does not stop the rest.
 */
using System.Collections.Concurrent;
using System.Reflection;
using Serilog;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Delivers events to registered objects through their public HandleEvent(T) methods. Global events
/// reach every registered object; scoped events only those registered with the same scope.
/// </summary>
public static class EventBus
{
    /// <summary>
    /// The default scope for Register. A scoped publish with 0 reaches only objects that were
    /// registered without a scope.
    /// </summary>
    public const int GLOBAL_SCOPE = 0;

    private static readonly object sLock = new();
    private static readonly List<(object Handler, int Scope)> sRegistrations = [];
    /// <summary>
    /// Caches the method lookup per handler type and event type. A null result is stored too, so a
    /// type with no matching overload is not searched again.
    /// </summary>
    private static readonly ConcurrentDictionary<(Type Handler, Type Event), MethodInfo?> sMethods = new();

    public static void Register(object handler, int scope = GLOBAL_SCOPE)
    {
        lock (sLock)
        {
            // One object may be registered under several scopes, but a repeated pair of object and
            // scope is ignored.
            if (!sRegistrations.Exists(r => ReferenceEquals(r.Handler, handler) && r.Scope == scope))
            {
                sRegistrations.Add((handler, scope));
            }
        }
    }

    public static void Unregister(object handler)
    {
        lock (sLock)
        {
            // Removes the object from every scope at once.
            sRegistrations.RemoveAll(r => ReferenceEquals(r.Handler, handler));
        }
    }

    public static void Publish(object sender, IGlobalEvent evt)
    {
        Dispatch(sender, evt, null);
    }

    public static void Publish(object sender, IScopedEvent evt, int scope)
    {
        Dispatch(sender, evt, scope);
    }

    /// <summary>
    /// Posts a line of information for the messages area.
    /// </summary>
    public static void Notify(string message)
    {
        Publish(typeof(EventBus), new NotificationPosted(message));
    }

    private static void Dispatch(object sender, object evt, int? scope)
    {
        List<object> handlers;
        lock (sLock)
        {
            // The list is copied under the lock, so handlers can register or unregister while the
            // event is delivered. Distinct stops an object registered in several scopes from being
            // called twice for a global event.
            handlers = sRegistrations
                .Where(r => scope == null || r.Scope == scope)
                .Select(r => r.Handler)
                .Distinct(ReferenceEqualityComparer.Instance)
                .ToList();
        }

        // A publisher that handles its own event updates its state before the others read it.
        if (handlers.Remove(sender))
        {
            handlers.Insert(0, sender);
        }

        foreach (var handler in handlers)
        {
            var method = sMethods.GetOrAdd((handler.GetType(), evt.GetType()), key => FindHandler(key.Handler, key.Event));
            if (method == null)
            {
                continue;
            }

            try
            {
                // Async handlers are not awaited. Their faults surface only through the
                // continuation, which logs them.
                if (method.Invoke(handler, [evt]) is Task task)
                {
                    task.ContinueWith(t => Log.Error(t.Exception, "Error handling {Event} in {Handler}", evt.GetType().Name,
                        handler.GetType().Name), TaskContinuationOptions.OnlyOnFaulted);
                }
            }
            catch (TargetInvocationException ex)
            {
                Log.Error(ex.InnerException, "Error handling {Event} from {Sender} in {Handler}", evt.GetType().Name,
                    sender.GetType().Name, handler.GetType().Name);
            }
        }
    }

    /// <summary>
    /// The HandleEvent overload whose parameter type is closest to the event's type.
    /// </summary>
    private static MethodInfo? FindHandler(Type handlerType, Type eventType)
    {
        // Only single-parameter overloads that accept the event are candidates. The closest
        // parameter type wins, and null means the handler ignores this event type.
        return handlerType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == "HandleEvent")
            .Select(m => (Method: m, Parameters: m.GetParameters()))
            .Where(m => m.Parameters.Length == 1 && m.Parameters[0].ParameterType.IsAssignableFrom(eventType))
            .OrderBy(m => Distance(eventType, m.Parameters[0].ParameterType))
            .Select(m => m.Method)
            .FirstOrDefault();
    }

    private static int Distance(Type eventType, Type parameterType)
    {
        var distance = 0;
        for (var type = eventType; type != null && type != parameterType; type = type.BaseType)
        {
            distance++;
        }

        // Interface parameters rank last. A class parameter ranks by the number of base-type steps
        // from the event type: 0 for the event's own type, 1 for its direct base type.
        return parameterType.IsInterface ? int.MaxValue : distance;
    }
}
