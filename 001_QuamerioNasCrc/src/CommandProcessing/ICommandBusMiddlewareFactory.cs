/*
 * Declares factory methods that return the concrete CommandHandlingExceptionMiddleware and
 * CommandHandlerMiddleware types.
 */
namespace Quamerio.Nas.Crc.CommandProcessing;

public interface ICommandBusMiddlewareFactory
{
    CommandHandlingExceptionMiddleware CreateCommandExceptionMiddleware();
    CommandHandlerMiddleware CreateCommandHandlerMiddleware();
}
