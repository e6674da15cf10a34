/*
 * Speed constraint value with a Mach flag and a constraint type.
 */
using System.Text.Json.Serialization;

namespace Quamerio.Nas.Data.Facilities;

public class SpeedConstraint
{
    public int Value { get; set; }

    public bool IsMach { get; set; }

    public SpeedConstraintType ConstraintType { get; set; }
}
