/*
 * Holds an altimeter station's identifier and its name as two plain strings.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quamerio.Nas.Data.Facilities;

public class AltimeterStation
{
    public string StationId { get; set; }

    public string StationName { get; set; }
}
