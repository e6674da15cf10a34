/*
 * Starts and ends client sessions and exposes the current one, which is nullable. Run has
 * overloads taking no profile, a profile id, or a profile id through IPC.
 */
namespace Quamerio.Nas.Crc.Sessions;

using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Profiles;

public interface ISessionManager
{
    public ClientSession? CurrentSession { get; }
    public bool IsSessionStarted { get; }

    public void Run();
    public Task Run(string profileId);
    public Task RunViaIpc(string profileId);
    public Task StartSession(Profile profile);
    public Task EndSession(bool switchProfile);
    public Task RequestEndSession();

    public SectorSpec GetEramSector();
}
