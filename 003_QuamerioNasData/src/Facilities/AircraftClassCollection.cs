/*
 * Holds the aircraft classes tied to one ARTCC's string identifier.
 */
namespace Quamerio.Nas.Data.Facilities;

public class AircraftClassCollection
{
    public string ArtccId { get; set; }

    public List<AircraftClass> Classes { get; set; } = [];
}
