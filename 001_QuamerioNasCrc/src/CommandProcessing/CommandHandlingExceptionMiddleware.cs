/*
 * Runs the rest of the command pipeline and logs, through Serilog, any exception it throws. The
 * exception is then swallowed, so it never reaches the caller.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Serilog;
using Quamerio.Nas.Crc.Commands;

namespace Quamerio.Nas.Crc.CommandProcessing;

public class CommandHandlingExceptionMiddleware : ICommandBusMiddleware
{
    public async Task ExecuteAsync(ICommand command, Func<ICommand, Task> nextMiddleware)
    {
        try
        {
            await nextMiddleware(command);
        }
        catch (HubException hubException)
        {
            Log.Error(ExtractError(hubException.Message));
        }
        catch (CommandValidationException commandValidationException)
        {
            Log.Error(commandValidationException.Message);
        }
        catch (Exception unhandledException)
        {
            Log.Error(unhandledException, "Command handling exception");
        }
    }

    /// <summary>
    /// Returns the text between the first and any second "HubException: " marker. For example, "x
    /// HubException: Denied" gives "Denied". A message without the marker is returned whole.
    /// </summary>
    private static string ExtractError(string hubExceptionMessage)
    {
        var split = hubExceptionMessage.Split("HubException: ");
        return split.Length < 2 ? hubExceptionMessage : split[1];
    }
}
