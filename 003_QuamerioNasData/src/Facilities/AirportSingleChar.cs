/*
 * Maps an airport identifier to a single character, stored as a char rather than a string.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quamerio.Nas.Data.Facilities;

public class AirportSingleChar
{
    public string Id { get; set; }

    public string AirportId { get; set; }

    public char AirportChar { get; set; }
}
