using Avalonia.Threading;
using Serilog.Core;
using Serilog.Events;
using Quamerio.Nas.Crc.Events;

namespace Quamerio.Nas.Crc.Logging;

/// <summary>
/// Turns each logged error into an ErrorOccurred event on the UI thread, so the messages area can
/// show it.
/// </summary>
public class ErrorToEventSink : ILogEventSink
{
    public void Emit(LogEvent logEvent)
    {
        if (logEvent.Level < LogEventLevel.Error)
        {
            return;
        }

        var message = logEvent.RenderMessage();
        Dispatcher.UIThread.Post(() => EventBus.Publish(this, new ErrorOccurred(message)));
    }
}
