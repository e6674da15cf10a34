/*
 * Lets logger configuration attach a given ErrorToEventSink instance through a WriteTo call.
 */
using Serilog;
using Serilog.Configuration;

namespace Quamerio.Nas.Crc.Logging;

public static class ErrorToEventSinkExtensions
{
    public static LoggerConfiguration ErrorToEventSink(this LoggerSinkConfiguration sinkConfiguration, ErrorToEventSink sink)
    {
        return sinkConfiguration.Sink(sink);
    }
}
