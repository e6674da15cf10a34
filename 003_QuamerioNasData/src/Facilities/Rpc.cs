/*
 * RPC entry for one airport: an index, optional master and slave runways, and tie and stagger
 * position symbols defaulting to "/" and "O".
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Facilities;
public class Rpc
{
    public string? Id { get; set; }

    public int Index { get; set; }

    public string? AirportId { get; set; }

    public string PositionSymbolTie { get; set; } = "/";

    public string PositionSymbolStagger { get; set; } = "O";

    public RpcRunway? MasterRunway { get; set; }

    public RpcRunway? SlaveRunway { get; set; }
}
