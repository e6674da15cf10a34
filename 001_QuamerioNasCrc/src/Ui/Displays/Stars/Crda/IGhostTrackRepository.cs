/*
 * Stores GhostTrack objects, looked up and deleted by parent track id, with bulk removal by Rpc,
 * by RpcRunway, or all at once.
 */
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Crda;

public interface IGhostTrackRepository
{
    IReadOnlyCollection<GhostTrack> GetAll();

    GhostTrack Get(string parentTrackId);

    void Add(GhostTrack track);

    void Update(GhostTrack track);

    void Delete(string parentTrackId);

    void DeleteByRpc(Rpc rpc);

    void DeleteByRpcRunway(RpcRunway rpcRunway);

    void Clear();
}
