/*
 * Describes one altitude constraint as a value, its constraint type, LUFL settings, and a
 * transition level that defaults to 180 when not set.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quamerio.Nas.Data.Facilities;

public class AltitudeConstraint
{
    public int Value { get; set; }

    public AltitudeConstraintType ConstraintType { get; set; }

    public int TransitionLevel { get; set; } = 180;

    public bool IsLufl { get; set; }

    public string LuflStationId { get; set; }
}
