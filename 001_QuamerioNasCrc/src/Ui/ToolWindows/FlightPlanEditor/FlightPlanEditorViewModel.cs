/*
 * Keeps the loaded plan in one field and mirrors it into string properties bound to the form: Load
 * fetches from the repository, ShowFields copies the values out, and Amended builds a new record
 * from the current text. Edits are found by comparing that amended record with the stored plan.
 * Lookups start from a FlightPlanRequested event, the aircraft select key or the search box losing
 * focus. Every failure is reported as an ErrorOccurred event rather than thrown.
 */
using Avalonia.Input;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Windows;
using RequestNewBeaconCode = Quamerio.Nas.Crc.Commands.RequestNewBeaconCode;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.FlightPlanEditor;

/// <summary>
/// Looks up the flight plan of the aircraft typed in the search field, shows its fields and sends
/// the amended plan to the hub. A plan received again for the shown aircraft refreshes its
/// assigned codes, and the other fields too while nothing has been edited.
/// </summary>
public class FlightPlanEditorViewModel : ToolWindowViewModel, IDisposable
{
    private readonly IFlightPlanRepository mFlightPlanRepository;
    /// <summary>
    /// The plan the form was last filled from. It is null when none is loaded or the last lookup
    /// failed.
    /// </summary>
    private FlightPlan? mFlightPlan;

    public FlightPlanEditorViewModel(ISessionManager sessionManager, GeneralSettings generalSettings,
        IGlobalDialogService globalDialogService, IClientSessionDialogService clientSessionDialogService, ICommandBus commandBus,
        INetworkClient networkClient, IProfileRepository profileRepository, ILayoutManager layoutManager,
        IFlightPlanRepository flightPlanRepository)
        : base(sessionManager, generalSettings, globalDialogService, clientSessionDialogService, commandBus, networkClient,
            profileRepository, layoutManager)
    {
        mFlightPlanRepository = flightPlanRepository;
        SaveCommand = new AsyncCommand(Save);
        AssignBeaconCodeCommand = new AsyncCommand(AssignBeaconCode);
    }

    public override string Title => "Flight Plan Editor";
    public override bool IsMaximizable => false;
    public PhysicalKey AircraftSelectKey => mGeneralSettings.AircraftSelectKey;

    public string AircraftSearchQuery { get; set; } = "";
    public bool IsPlanAssumed => false;
    public bool IsAircraftSearchVisible => !IsPlanAssumed;
    public string NextAircraftIdText => "";
    public string SaveButtonText => "Amend";
    /// <summary>
    /// Set only from a plan, never from the form, so they play no part in edit detection.
    /// </summary>
    public string? AssignedCid { get; private set; }
    public int? AssignedBeaconCode { get; private set; }
    public string TypeCode { get; set; } = "";
    public string EquipmentSuffix { get; set; } = "";
    public string Departure { get; set; } = "";
    public string Destination { get; set; } = "";
    public string Speed { get; set; } = "";
    public string Altitude { get; set; } = "";
    public string Route { get; set; } = "";
    public string Remarks { get; set; } = "";

    public IAsyncCommand SaveCommand { get; }
    public IAsyncCommand AssignBeaconCodeCommand { get; }

    public void HandleEvent(FlightPlanRequested evt)
    {
        EventBus.Publish(this, new ToolWindowShowRequested(ToolWindowType.FlightPlanEditor));
        AircraftSearchQuery = evt.AircraftId;
        Load(evt.AircraftId);
    }

    public void HandleEvent(FlightPlanReceived evt)
    {
        if (mFlightPlan == null || evt.FlightPlan.AircraftId != mFlightPlan.AircraftId)
        {
            return;
        }

        // Edit state must be taken against the old plan. Compared with the new one, untouched
        // fields that changed on the server would look like edits.
        var isEdited = IsEdited();
        mFlightPlan = evt.FlightPlan;
        AssignedCid = mFlightPlan.Cid;
        // The codes update even over edits, since the form cannot change them.
        AssignedBeaconCode = mFlightPlan.AssignedBeaconCode;
        if (!isEdited)
        {
            ShowFields();
        }
    }

    public Task<bool> HandleAircraftSelectKey()
    {
        // An empty query leaves the key reported as not handled.
        if (string.IsNullOrWhiteSpace(AircraftSearchQuery))
        {
            return Task.FromResult(false);
        }

        Load(AircraftSearchQuery.Trim());
        return Task.FromResult(true);
    }

    public Task HandleSearchLostFocus()
    {
        var aircraftId = AircraftSearchQuery.Trim();
        // Reloads only when the trimmed id differs from the loaded plan's; with ABC12 loaded, '
        // ABC12 ' does nothing.
        if (aircraftId != "" && aircraftId != mFlightPlan?.AircraftId)
        {
            Load(aircraftId);
        }

        return Task.CompletedTask;
    }

    private void Load(string aircraftId)
    {
        // A failed lookup clears the plan, so the fields and codes are emptied instead of still
        // showing the previous aircraft.
        mFlightPlan = mFlightPlanRepository.Get(aircraftId);
        if (mFlightPlan == null)
        {
            EventBus.Publish(this, new ErrorOccurred($"No flight plan found for {aircraftId}."));
        }

        AssignedCid = mFlightPlan?.Cid;
        AssignedBeaconCode = mFlightPlan?.AssignedBeaconCode;
        ShowFields();
    }

    private void ShowFields()
    {
        TypeCode = mFlightPlan?.AircraftType ?? "";
        EquipmentSuffix = mFlightPlan?.FaaEquipmentSuffix ?? "";
        Departure = mFlightPlan?.Departure ?? "";
        Destination = mFlightPlan?.Destination ?? "";
        Speed = mFlightPlan == null ? "" : mFlightPlan.Speed.ToString();
        Altitude = mFlightPlan?.Altitude ?? "";
        Route = mFlightPlan?.Route ?? "";
        Remarks = mFlightPlan?.Remarks ?? "";
    }

    /// <summary>
    /// Relies on the record's value equality. The plan's own speed is passed in, so a changed speed
    /// text alone is not an edit.
    /// </summary>
    private bool IsEdited() => mFlightPlan != null && !Equals(Amended(mFlightPlan, mFlightPlan.Speed), mFlightPlan);

    /// <summary>
    /// Cid and beacon code are carried over unchanged from the given plan.
    /// </summary>
    private FlightPlan Amended(FlightPlan flightPlan, int speed) => flightPlan with
    {
        AircraftType = TypeCode,
        FaaEquipmentSuffix = EquipmentSuffix,
        Departure = Departure,
        Destination = Destination,
        Speed = speed,
        Altitude = Altitude,
        Route = Route,
        Remarks = Remarks
    };

    private async Task Save()
    {
        if (mFlightPlan == null)
        {
            EventBus.Publish(this, new ErrorOccurred("No flight plan is loaded."));
            return;
        }

        // Example: '250' gives 250, while '250KT' or an empty box stops here.
        if (!int.TryParse(Speed, out var speed))
        {
            EventBus.Publish(this, new ErrorOccurred("Invalid speed."));
            return;
        }

        // Ids must be 3 or 4 characters as typed: 'ABC' and 'KABC' pass, and 'AB' fails.
        if (Departure.Length is < 3 or > 4 || Destination.Length is < 3 or > 4)
        {
            EventBus.Publish(this, new ErrorOccurred("Invalid departure or destination airport."));
            return;
        }

        if (!Session.IsServerSessionStarted)
        {
            EventBus.Publish(this, new ErrorOccurred("Not connected."));
            return;
        }

        // The stored plan is not replaced here, so the form still counts as edited until a
        // FlightPlanReceived for this aircraft replaces it.
        await mNetworkClient.Hub.AmendFlightPlan(Amended(mFlightPlan, speed));
    }

    private async Task AssignBeaconCode()
    {
        if (mFlightPlan != null)
        {
            // The shown code changes only when a loaded or received plan carries a new one.
            await mCommandBus.Handle(new RequestNewBeaconCode.Command(mFlightPlan.AircraftId));
        }
    }

    public void Dispose()
    {
        EventBus.Unregister(this);
        GC.SuppressFinalize(this);
    }
}
