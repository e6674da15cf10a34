/*
 * Links a TCP ID to an ATPA cone type, which defaults to AlertAndMonitor.
 */
namespace Quamerio.Nas.Data.Facilities;

public class AtpaTcpDisplay
{
    public string? Id { get; set; }

    public string? TcpId { get; set; }

    public AtpaConeType ConeType { get; set; } = AtpaConeType.AlertAndMonitor;
}
