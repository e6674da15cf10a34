/*
 * Stores ghost tracks keyed by their parent track's Id, so each parent has at most one ghost.
 * Ghosts can be looked up, added, replaced or removed singly, removed for one runway or for both
 * runways of a pair, or cleared together.
 */
using System.Collections.Generic;
using System.Linq;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Crda;

public class GhostTrackRepository : IGhostTrackRepository
{
    private readonly Dictionary<string, GhostTrack> mTracks = new();

    public IReadOnlyCollection<GhostTrack> GetAll()
    {
        // Returns a copy, so later adds or removals don't change a collection a caller already
        // holds.
        return [.. mTracks.Values.ToArray()];
    }

    public GhostTrack? Get(string parentTrackId)
    {
        return mTracks.GetValueOrDefault(parentTrackId);
    }

    public void Add(GhostTrack track)
    {
        // Dictionary.Add throws if this parent already has a ghost; use Update to replace one.
        mTracks.Add(track.ParentTrack.Id, track);
    }

    public void Update(GhostTrack track)
    {
        mTracks[track.ParentTrack.Id] = track;
    }

    public void Delete(string parentTrackId)
    {
        // Removing an Id with no ghost does nothing and doesn't throw.
        mTracks.Remove(parentTrackId);
    }

    public void DeleteByRpc(Rpc rpc)
    {
        // Get rid of any ghost tracks that use master or slave runway.
        mTracks.RemoveAll((_, t) => t.RpcRunway == rpc.MasterRunway || t.RpcRunway == rpc.SlaveRunway);
    }

    public void DeleteByRpcRunway(RpcRunway rpcRunway)
    {
        mTracks.RemoveAll((_, t) => t.RpcRunway == rpcRunway);
    }

    public void Clear()
    {
        mTracks.Clear();
    }
}
