/*
 * ASDEX fix rule linking a search pattern to a fix ID.
 */
namespace Quamerio.Nas.Data.Facilities;

public class AsdexFixRule
{
    public string? Id { get; set; }

    public string? SearchPattern { get; set; }

    public string? FixId { get; set; }
}
