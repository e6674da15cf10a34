/*
 * ERAM sector whose identity fields are required and init-only; IsFromEramData stays settable
 * after construction.
 */
namespace Quamerio.Nas.Data.Facilities;

public class EramSector
{
    public required string Id { get; init; }

    public required int SectorId { get; init; }
    public string? Name { get; init; }
    public string? ShortName { get; init; }
    public required bool IsFromEramData { get; set; }
}
