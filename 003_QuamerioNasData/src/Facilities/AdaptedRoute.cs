/*
 * Holds one adapted route as a plain data object. It refers to ARTCCs, airports, aircraft classes
 * and route groups by string identifier rather than by object reference. Every list property
 * starts as an empty list, so a new instance has no null lists until one is assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Represents an adapted (preferred) route for a facility.
/// </summary>
public class AdaptedRoute
{
    public string Id { get; set; }

    public string Name { get; set; }

    public AdaptedRouteType Type { get; set; }

    public string OwningArtccId { get; set; }

    public string ArrivalArtccId { get; set; }

    public List<string> ApplicableArtccIds { get; set; } = [];

    public List<string> DepartureAirportIds { get; set; } = [];

    public List<string> DestinationAirportIds { get; set; } = [];

    public string Route { get; set; }

    public string Sid { get; set; }

    public string Star { get; set; }

    public int MinimumAltitude { get; set; }

    public int MaximumAltitude { get; set; }

    public List<string> RouteGroups { get; set; } = [];

    public bool RnavRequired { get; set; }

    public int Order { get; set; }

    public List<string> AircraftClasses { get; set; } = [];

    /// <summary>
    /// Unlike the other lists, this one holds TransitionFix objects rather than string identifiers.
    /// </summary>
    public List<TransitionFix> TransitionFixes { get; set; } = [];
}
