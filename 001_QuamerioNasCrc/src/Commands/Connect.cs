/*
 * Connects the session to the network for a position. The handler rejects the command unless the
 * shared network client is disconnected, then hands the connection to the current session's
 * Connect along with the real name from general settings. CommandHandlerFactory finds Handler
 * through its ICommandHandler<Command> interface.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Commands.Connect;

/// <summary>
/// Connects the session to the environment's hub and starts a server session for the position.
/// </summary>
public record Command(NasEnvironment Environment, Position Position, PositionRole Role, NetworkRating NetworkRating) : ICommand;

public class Handler : ICommandHandler<Command>
{
    private readonly INetworkClient mNetworkClient;
    private readonly ISessionManager mSessionManager;
    private readonly GeneralSettings mGeneralSettings;

    public Handler(INetworkClient networkClient, ISessionManager sessionManager, GeneralSettings generalSettings)
    {
        mNetworkClient = networkClient;
        mSessionManager = sessionManager;
        mGeneralSettings = generalSettings;
    }

    public async Task HandleAsync(Command command)
    {
        // The check runs before any session work, so a second Connect fails with a validation
        // error rather than reconnecting.
        if (!mNetworkClient.IsDisconnected)
        {
            throw new CommandProcessing.CommandValidationException("Already connected.");
        }

        await mSessionManager.CurrentSession.Connect(mNetworkClient, command.Environment, command.Position, command.Role,
            command.NetworkRating, mGeneralSettings.RealName);
    }
}
