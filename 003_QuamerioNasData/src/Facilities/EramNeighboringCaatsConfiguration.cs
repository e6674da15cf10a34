namespace Quamerio.Nas.Data.Facilities;

public class EramNeighboringCaatsConfiguration
{
    public string? Id { get; set; }

    /// <summary>
    /// The CAATS ACC ID of the neighboring facility. This is used to match against a track's trackingFacility.
    /// </summary>
    public string? AccId { get; set; }

    /// <summary>
    /// This char is not nullable, so an unset letter reads as the null character. FieldELetter, by
    /// contrast, may be absent.
    /// </summary>
    public char HandoffLetter { get; set; }

    public char? FieldELetter { get; set; }
}
