/*
 * Positional record repeating a subset of Scenario's fields, with record value equality.
 */
using MessagePack;
using ProtoBuf;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Training;

public record ScenarioSummary(string Id, string Name,
    string PrimaryAirportId, string ArtccId, NetworkRating? MinimumRating);
