/*
 * ATPA scratchpad entry text, tagged by scratchpad number and type enums.
 */
namespace Quamerio.Nas.Data.Facilities;

public class AtpaScratchPadEntry
{
    public string? Id { get; set; }

    public string? Entry { get; set; }

    public AtpaScratchPadNumber ScratchPadNumber { get; set; }

    public AtpaScratchPadType Type { get; set; }
}
