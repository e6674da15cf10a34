/*
 * Declares one asynchronous entry point that accepts any ICommand for handling.
 */
using System.Threading.Tasks;
using Quamerio.Nas.Crc.Commands;

namespace Quamerio.Nas.Crc.CommandProcessing;

public interface ICommandBus
{
    public Task Handle(ICommand command);
}
