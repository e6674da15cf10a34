/*
 * Classified restriction note holding an ID and a message text.
 */
namespace Quamerio.Nas.Data.Facilities;

public class RestrictionNote
{
    public string? Id { get; set; }

    public RestrictionNoteClassification Classification { get; set; }

    public string? Message { get; set; }
}
