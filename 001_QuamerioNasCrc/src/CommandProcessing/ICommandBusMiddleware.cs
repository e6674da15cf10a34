/*
 * A middleware step that receives a command plus a delegate that invokes the next step.
 */
using System;
using System.Threading.Tasks;
using Quamerio.Nas.Crc.Commands;

namespace Quamerio.Nas.Crc.CommandProcessing;

public interface ICommandBusMiddleware
{
    Task ExecuteAsync(ICommand command, Func<ICommand, Task> nextMiddleware);
}
