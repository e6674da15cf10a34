/*
 * Carries one flight plan as an immutable record that MessagePack can serialize, and marks it as
 * an IEntity. It holds both the filed Altitude text and its ParsedAltitude form. It also holds
 * equipment codes, route, timing, fuel, clearance and pilot details. Only AssignedBeaconCode and
 * HoldAnnotations are declared nullable.
 */
using System;
using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Integer Key attributes make MessagePack write this record as an array indexed by key number.
/// Each property's key therefore fixes its slot on the wire. Renumbering or reusing a key makes
/// data already serialized fill the wrong properties, so a new field needs the next unused key, 33.
/// </summary>
[MessagePackObject]
public record FlightPlanDto(
    [property: Key(0)]
    string AircraftId,
    [property: Key(1)]
    string Cid,
    [property: Key(2)]
    FlightPlanStatus Status,
    [property: Key(3)]
    int? AssignedBeaconCode,
    [property: Key(4)]
    SectorSpec BeaconCodeAssignedBy,
    [property: Key(5)]
    string Equipment,
    [property: Key(6)]
    string AircraftType,
    [property: Key(7)]
    string WakeTurbulenceCode,
    [property: Key(8)]
    string IcaoEquipmentCodes,
    [property: Key(9)]
    string IcaoSurveillanceCodes,
    [property: Key(10)]
    string FaaEquipmentSuffix,
    [property: Key(11)]
    bool IsRvsmCapable,
    [property: Key(12)]
    bool IsSatCommCapable,
    [property: Key(13)]
    int Speed,
    [property: Key(14)]
    string Altitude,
    [property: Key(15)]
    ParsedAltitude ParsedAltitude,
    [property: Key(16)]
    string Departure,
    [property: Key(17)]
    string Destination,
    [property: Key(18)]
    string Alternate,
    [property: Key(19)]
    string Route,
    [property: Key(20)]
    string Remarks,
    [property: Key(21)]
    int EstimatedDepartureTime,
    [property: Key(22)]
    int ActualDepartureTime,
    [property: Key(23)]
    int HoursEnroute,
    [property: Key(24)]
    int MinutesEnroute,
    [property: Key(25)]
    int FuelHours,
    [property: Key(26)]
    int FuelMinutes,
    [property: Key(27)]
    bool TdlsDumped,
    [property: Key(28)]
    ClearanceDto Clearance,
    [property: Key(29)]
    HoldAnnotationsDto? HoldAnnotations,
    [property: Key(30)]
    string PilotName,
    [property: Key(31)]
    string PilotUserId,
    [property: Key(32)]
    DateTime ReceivedTime
) : IEntity;
