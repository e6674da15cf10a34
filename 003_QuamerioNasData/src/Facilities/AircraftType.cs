/*
 * Pairs a record identifier with an aircraft type code, both plain strings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quamerio.Nas.Data.Facilities;

public class AircraftType
{
    public string Id { get; set; }

    public string TypeCode { get; set; }
}
