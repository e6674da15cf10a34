/*
 * Heading restriction: a restriction type enum plus a list of integer headings.
 */
using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

public class HeadingRestriction
{
    public HeadingRestrictionType Type { get; set; }

    public List<int> Headings { get; set; } = [];
}
