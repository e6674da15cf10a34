using Avalonia.Headless.XUnit;
using Microsoft.AspNetCore.SignalR.Client;
using Ninject;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Ui.ToolWindows.FlightPlanEditor;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Tests.Messages;
using static Quamerio.Nas.Tests.Messages.ConnectedClient;

namespace Quamerio.Nas.Tests.FlightPlans;

/// <summary>
/// The other controller files a plan through the stand-in hub; the program looks it up with the
/// .fp command, which opens the editor, and amends it there.
/// </summary>
[Collection("Connected")]
public class FlightPlanEditorTests
{
    private static FlightPlanDto Plan(string aircraftId) => new(aircraftId, "", FlightPlanStatus.Proposed, null, null!, "B738/L",
        "B738", "M", "", "", "L", true, false, 450, "350", ParsedAltitude.Empty, "QMR", "KJFK", "", "QMR J80 KJFK", "/V/", 1200, 0,
        2, 10, 4, 0, false, null!, null, "Pilot", "1000001", DateTime.UtcNow);

    private static async Task<FlightPlanEditorViewModel> FileAndLookUp(ConnectedClient app, string aircraftId)
    {
        await app.Peer.InvokeAsync("AmendFlightPlan", Plan(aircraftId));
        await WaitUntil(() => app.Kernel.Get<IFlightPlanRepository>().Exists(aircraftId));
        await app.Type(app.MainTab, ".fp " + aircraftId);
        return app.Kernel.Get<FlightPlanEditorViewModel>();
    }

    [AvaloniaFact]
    public async Task LookUp_PlanFiledByOtherController_ShowsItsFields()
    {
        await using var app = await Get();
        var editor = await FileAndLookUp(app, "QMA201");

        Assert.Equal("QMA201", editor.AircraftSearchQuery);
        Assert.Equal(("B738", "L", "QMR", "KJFK", "450", "350", "QMR J80 KJFK"),
            (editor.TypeCode, editor.EquipmentSuffix, editor.Departure, editor.Destination, editor.Speed, editor.Altitude, editor.Route));
        Assert.True(app.Session.Profile.FlightPlanEditorSettings.WindowSettings.IsVisible);
    }

    [AvaloniaFact]
    public async Task Amend_ReachesOtherController()
    {
        await using var app = await Get();
        var editor = await FileAndLookUp(app, "QMA202");
        editor.Altitude = "370";
        editor.Route = "QMR J80 J64 KJFK";
        await editor.SaveCommand.ExecuteAsync(null!);

        await app.PeerReceives("ReceiveEntities", a => ((List<IEntity>)a[1]!).OfType<FlightPlanDto>()
            .Any(f => f is { AircraftId: "QMA202", Altitude: "370", Route: "QMR J80 J64 KJFK", Speed: 450 }));
    }

    [AvaloniaFact]
    public async Task NewBeaconCode_FillsTheCode()
    {
        await using var app = await Get();
        var editor = await FileAndLookUp(app, "QMA203");
        Assert.Null(editor.AssignedBeaconCode);

        await editor.AssignBeaconCodeCommand.ExecuteAsync(null!);
        await WaitUntil(() => editor.AssignedBeaconCode != null);
        Assert.Equal(editor.AssignedBeaconCode, app.Kernel.Get<IFlightPlanRepository>().Get("QMA203").AssignedBeaconCode);
    }

    [AvaloniaFact]
    public async Task UnknownAircraft_ShowsItsMessageAndEmptyFields()
    {
        await using var app = await Get();
        await FileAndLookUp(app, "QMA204");
        await app.Type(app.MainTab, ".fp ZZZ999");

        var editor = app.Kernel.Get<FlightPlanEditorViewModel>();
        Assert.Contains("No flight plan found for ZZZ999.", Lines(app.MainTab));
        Assert.Equal(("", ""), (editor.TypeCode, editor.Route));
    }

    [AvaloniaFact]
    public async Task InvalidFields_ShowTheirMessageAndSendNothing()
    {
        await using var app = await Get();
        var editor = await FileAndLookUp(app, "QMA205");
        editor.Speed = "";
        await editor.SaveCommand.ExecuteAsync(null!);
        editor.Speed = "450";
        editor.Destination = "KJ";
        await editor.SaveCommand.ExecuteAsync(null!);

        Assert.Contains("Invalid speed.", Lines(app.MainTab));
        Assert.Contains("Invalid departure or destination airport.", Lines(app.MainTab));
        Assert.Equal("KJFK", app.Kernel.Get<IFlightPlanRepository>().Get("QMA205").Destination);
    }
}
