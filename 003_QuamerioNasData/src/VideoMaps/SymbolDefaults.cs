/*
 * Symbol element defaults; Style starts as Vor and Size starts at 1.
 */
namespace Quamerio.Nas.Data.VideoMaps;

public class SymbolDefaults : ElementDefaults
{
    public SymbolStyle Style { get; set; } = SymbolStyle.Vor;
    public int Size { get; set; } = 1;
}
