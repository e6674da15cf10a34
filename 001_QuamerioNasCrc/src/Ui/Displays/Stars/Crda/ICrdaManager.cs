/*
 * Reads and changes CRDA state. It keeps a CrdaMode per Rpc and one inhibit flag that is toggled
 * without arguments. Runway status and qualification region are read per RpcRunway. Ghosting,
 * course lines, qualification region display and leader direction are set per airport and runway
 * id pair. EnableDisableGhosting takes a nullable toggle and returns a bool.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.Facilities;
using LeaderDirection = Quamerio.Nas.Common.LeaderDirection;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Crda;

public interface ICrdaManager
{
    CrdaMode GetRpcMode(Rpc rpc);

    bool IsCrdaInhibited { get; }

    RpcRunwayStatus GetRpcRunwayStatus(RpcRunway rpcRunway);

    GeoRegion GetQualificationRegion(RpcRunway rpcRunway);

    void ToggleCrdaInhibited();

    void ToggleForceCrdaGhostTracks();

    void SetRpcMode(Rpc rpc, CrdaMode mode);

    bool EnableDisableGhosting(
        string airportId,
        string runwayId,
        bool? toggle);

    void ToggleCrdaCourseLines(
        string airportId,
        string runwayId);

    void ToggleCrdaQualRegion(
        string airportId,
        string runwayId);

    void SetCrdaLeaderDirection(
        string airportId,
        string runwayId,
        LeaderDirection leaderDir);
}
