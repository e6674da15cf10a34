/*
 * Speed restriction: type and units enums plus a list of double speeds.
 */
using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

public class SpeedRestriction
{
    public SpeedRestrictionType Type { get; set; }

    public SpeedRestrictionUnits Units { get; set; }

    public List<double> Speeds { get; set; } = [];
}
