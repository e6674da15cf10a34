/*
 * One filter menu entry with an ID and two label lines.
 */
namespace Quamerio.Nas.Data.Facilities;

public class FilterMenuItem
{
    public string? Id { get; set; }

    public string? LabelLine1 { get; set; }

    public string? LabelLine2 { get; set; }
}
