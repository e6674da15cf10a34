/*
 * Lists the STARS command kinds. Members carry no explicit values, so each number is its
 * declaration position, and inserting one renumbers all later members.
 */
namespace Quamerio.Nas.Messaging.Commands;

public enum StarsCommandType
{
    /// <summary>
    /// Being zero, Implied is this type's default value.
    /// </summary>
    Implied,
    CompletePendingRbl,
    MultiFunc,
    Range,
    RangeRingSpacing,
    Maps,
    LeaderLength,
    PrefSet,
    SavePrefSetAs,
    MinimumSeparation,
    Handoff,
    InitiateControl,
    TerminateControl,
    FlightData,
    VfrPlan,
    ConflictAlert,
    TrackReposition,
    Weather,
    Coordination,
    IntensityControl,
    TargetControl,
    CharacterBrightness,
    Altimeter,
    FreeText,
    ReleaseRequestB,
    DisplayAtpa,
    VisualPath,
    ReverseDirection
}
