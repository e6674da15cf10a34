namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A field to sort a STARS list on
/// </summary>
public enum StarsListSortbyField
{
	/// <summary>
	/// Sort while adding the list items
	/// </summary>
	AddAtEndOfList,
	/// <summary>
	/// Values follow declaration order, so add new sort fields at the end to keep stored numbers
	/// unchanged.
	/// </summary>
	AircraftCategory,
	AircraftType,
	AircraftId,
	AssignedBeaconCode,
	AssignedAltitude,
	CoordinationSequence,
	CoordinationTime,
	DropZoneEntryTime,
	EntryFix,
	ExitFix,
	FlightRules,
	Mode3Code,
	ModeCAltitude,
	NasCode,
	NumberOfAircraft,
	OwnerTcp,
	PilotReportedLevel,
	LandingRunway,
	Scratchpad,
	Tcid,
	SpecialConditionCode,
	Speed,
	TimeOfAlert,
	TypeOfFlight,
	CreationTime,
	RangeFromAirport
}
