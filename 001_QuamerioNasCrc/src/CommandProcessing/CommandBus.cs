/*
 * Dispatches each command through a fixed middleware chain built once at construction, so the
 * exception middleware runs first and calls the handler middleware.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Quamerio.Nas.Crc.Commands;

namespace Quamerio.Nas.Crc.CommandProcessing;

public class CommandBus : ICommandBus
{
    private readonly Func<ICommand, Task> mAsyncMiddlewareChain;

    public CommandBus(ICommandBusMiddlewareFactory middlewareFactory)
    {
        List<ICommandBusMiddleware> commandHandlingMiddlewares =
        [
            middlewareFactory.CreateCommandHandlerMiddleware(),
            middlewareFactory.CreateCommandExceptionMiddleware()
        ];

        mAsyncMiddlewareChain = BuildAsyncMiddlewareChain(commandHandlingMiddlewares);
    }

    /// <summary>
    /// Wraps middlewares in list order around a no-op, so the last in the list ends up outermost
    /// and runs first.
    /// </summary>
    private static Func<ICommand, Task> BuildAsyncMiddlewareChain(List<ICommandBusMiddleware> middlewares)
    {
        Func<ICommand, Task> firstInChain = c => Task.CompletedTask;

        foreach (var middleware in middlewares)
        {
            // Copying into a local is needed because capturing firstInChain itself would make the
            // lambda call itself endlessly.
            var nextMiddleware = firstInChain;
            firstInChain = c => middleware.ExecuteAsync(c, nextMiddleware);
        }

        return firstInChain;
    }

    public async Task Handle(ICommand command)
    {
        await mAsyncMiddlewareChain(command);
    }
}
