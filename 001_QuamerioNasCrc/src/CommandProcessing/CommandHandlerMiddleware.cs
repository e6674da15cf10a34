/*
 * Checks that the current client session allows a command, then runs the command's handler and
 * passes the command on down the pipeline. Each marker interface the command implements adds one
 * session check, and the first failed check throws a CommandValidationException. The command
 * reaches the handler factory only once every check passes.
 */
using System;
using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Commands;
using Quamerio.Nas.Crc.Sessions;

namespace Quamerio.Nas.Crc.CommandProcessing;

public class CommandHandlerMiddleware : ICommandBusMiddleware
{
    private readonly ICommandHandlerFactory mCommandHandlerFactory;
    private readonly ISessionManager mSessionManager;

    public CommandHandlerMiddleware(ICommandHandlerFactory commandHandlerFactory, ISessionManager sessionManager)
    {
        mCommandHandlerFactory = commandHandlerFactory;
        mSessionManager = sessionManager;
    }

    private ClientSession Session => mSessionManager.CurrentSession;

    public async Task ExecuteAsync(ICommand command, Func<ICommand, Task> nextMiddleware)
    {
        // The checks run in this order, so a command with several markers reports the earliest
        // unmet one. For example, a disconnected session gets "Not connected." even if it also
        // lacks supervisor privileges.
        if (command is IRequireConnected && !Session.IsConnected)
            throw new CommandValidationException("Not connected.");
        if (command is IRequireServerSessionStarted && !Session.IsServerSessionStarted)
            throw new CommandValidationException("Session has not been started.");
        if (command is IRequireActiveServerSession && !Session.IsServerSessionActive)
            throw new CommandValidationException("Session is not active.");
        if (command is IRequireNonObserverServerSession && Session.IsObserver)
            throw new CommandValidationException("Cannot perform this function from an observer session.");
        if (command is IRequireSupervisorPrivileges && !Session.HasSupervisorPrivileges)
            throw new CommandValidationException("Insufficient privileges.");

        dynamic handler = mCommandHandlerFactory.CreateHandler(command) ?? throw new NoRegisteredHandlerException(command.GetType());

        // The dynamic casts pick the HandleAsync overload that matches the command's runtime type.
        // If the handler throws, the next middleware is not invoked.
        await handler.HandleAsync((dynamic) command);
        await nextMiddleware.Invoke(command);
    }
}
