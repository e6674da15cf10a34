/*
 * Returns the handler for a command untyped, as object, so callers need a cast.
 */
namespace Quamerio.Nas.Crc.Commands;

public interface ICommandHandlerFactory
{
    object CreateHandler(ICommand command);
}
