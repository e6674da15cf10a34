/*
 * Signals that no handler is registered for a command type, and exposes that type through
 * CommandType.
 */
namespace Quamerio.Nas.Crc.CommandProcessing;

public class NoRegisteredHandlerException(Type commandType) : Exception($"Command type {commandType.Name} cannot be handled because it is not registered")
{
    public Type CommandType { get; } = commandType;
}
