/*
 * Pairs a fixed window index with the id of its selected display, which can be reassigned.
 */
namespace Quamerio.Nas.Crc.Ui.Displays;

public class DisplayWindowBookmark
{
    public DisplayWindowBookmark(int index, string selectedDisplayId)
    {
        Index = index;
        SelectedDisplayId = selectedDisplayId;
    }
    
    public int Index { get; }
    
    public string SelectedDisplayId { get; set; }
}
