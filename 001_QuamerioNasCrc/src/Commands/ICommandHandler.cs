/*
 * Async handler contract; because TCommand is contravariant, an ICommandHandler<Base> can stand in
 * for an ICommandHandler<Derived>.
 */
using System.Threading.Tasks;

namespace Quamerio.Nas.Crc.Commands;

public interface ICommandHandler<in TCommand> where TCommand : ICommand
{
    Task HandleAsync(TCommand command);
}
