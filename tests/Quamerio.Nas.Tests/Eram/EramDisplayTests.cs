/*
 * Runs an ERAM display for facility ZQM and position zqm-10, opened through the session manager in
 * the headless app, against a NasServerFixture fed from an entity file. Open saves a one-display
 * profile and starts a session; OpenConnected also connects to the server so that tracks arrive.
 * Commands are typed through the display's input manager, and the tests check MCA feedback,
 * display settings and repository contents. Every test ends its session, in a finally block where
 * one is used, because the kernel and session manager are static and shared.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Ninject;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Container;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.Eram;
using Quamerio.Nas.Crc.Ui.Displays.Eram.GeoMaps;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.ShortTermConflicts;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Tests.Network;
using DisplayPrecedence = Quamerio.Nas.Crc.Ui.Displays.Eram.DisplayPrecedenceManager.DisplayPrecedence;

using Quamerio.Nas.Tests.App;

namespace Quamerio.Nas.Tests.Eram;

/// <summary>
/// An ERAM profile for sector QMA_10_CTR of the stand-in ARTCC ZQM, opened as the program opens it,
/// with the stand-in server replaying stubs/NasServer/data/entities/eram.jsonl.
/// </summary>
[Collection("App")]
public class EramDisplayTests
{
    private static readonly string sFolder = AppKernel.Folder;
    private static readonly string sData = AppKernel.ServerData;
    private static readonly StandardKernel sKernel = AppKernel.Kernel;
    /// <summary>
    /// One server serves every test in the class and is disposed by the static constructor's
    /// ProcessExit handler.
    /// </summary>
    private static readonly NasServerFixture sServer = new("--entityFile=entities/eram.jsonl");

    static EramDisplayTests()
    {
        AppDomain.CurrentDomain.ProcessExit += (_, _) => sServer.Dispose();
    }

    public EramDisplayTests()
    {
        // Runs before every test, so any path lookup made during the session starts from
        // AppKernel.Folder.
        PathProvider.SetInstallPath(sFolder);
    }

    private static ISessionManager Sessions => sKernel.Get<ISessionManager>();

    private static async Task<EramDisplayViewModel> Open()
    {
        // The profile holds one window with one ERAM display. It is saved before the session
        // starts, and LoadAll later finds it among the saved profiles.
        var window = new DisplayWindowSettings();
        window.DisplaySettings.Add(new EramDisplaySettings { FacilityId = "ZQM" });
        var profile = new Profile { Name = "E", ArtccId = "ZQM", LastUsedPositionId = "zqm-10" };
        profile.DisplayWindowSettings.Add(window);
        sKernel.Get<IProfileRepository>().Save(profile);
        await Sessions.StartSession(profile);
        // RunJobs lets the UI work queued by starting the session run. UpdateLayout then lays out
        // the first window before its first display is returned.
        Dispatcher.UIThread.RunJobs();
        Sessions.CurrentSession.DisplayWindows[0].UpdateLayout();
        return (EramDisplayViewModel)Sessions.CurrentSession.DisplayWindows[0].ViewModel.Displays[0];
    }

    private static async Task<EramDisplayViewModel> OpenConnected()
    {
        var display = await Open();
        var position = Sessions.CurrentSession.PrimaryPosition!;
        // The display's control makes its data block view (and repository) when shown; the headless
        // window never lays the tab out.
        Scoped<IDataBlockRepository>(display);
        // The fixture's URL serves both the client hub path and the API path.
        await sKernel.Get<ICommandBus>().Handle(new Crc.Commands.Connect.Command(
            new NasEnvironment("Test", sServer.Url + "/hubs/client", sServer.Url + "/api", false, true),
            position, PositionRole.Controller, NetworkRating.Controller1));
        return display;
    }

    private static async Task<T> WaitFor<T>(Func<T?> read) where T : class
    {
        // Polls up to 400 times at 50 ms intervals, about 20 seconds, running UI jobs each round.
        // A null from read means keep waiting, so boolean waits return "" or null to fit the class
        // constraint.
        for (var i = 0; i < 400; i++)
        {
            Dispatcher.UIThread.RunJobs();
            if (read() is { } value)
            {
                return value;
            }

            await Task.Delay(50);
        }

        throw new TimeoutException();
    }

    private static async Task Type(EramDisplayViewModel display, string message)
    {
        // RunJobs lets feedback and settings changes queued by the command apply before the caller
        // asserts.
        await display.InputManager.ExecuteCommand(message);
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public async Task Open_SectorDisplayCentresOnArtccAndSeedsViewOrder()
    {
        var display = await Open();
        try
        {
            var settings = display.DisplayContext.Settings;
            // The centre and the sector id come from the ARTCC data loaded for ZQM and position
            // zqm-10.
            Assert.Equal(new GeoPoint(40.5, -101.0), settings.Center);
            Assert.Equal("zqm-sector-10", Sessions.CurrentSession.PrimaryPosition!.EramConfiguration!.SectorId);
            Assert.Contains(settings.OpaqueGroupDisplayPrecedences, p => p.Precedence == DisplayPrecedence.OpaqueCrrView);
        }
        finally
        {
            await Sessions.EndSession(false);
        }
    }

    [AvaloniaFact]
    public async Task MapRequest_SwitchesGeoMapAndClearsFilters_UnknownMapRejected()
    {
        var display = await Open();
        try
        {
            var settings = display.DisplayContext.Settings;
            // Map1 is set first so the test can see MR clear the filters.
            settings.MapFilters = MapFilters.Map1;

            await Type(display, "MR QMALO");
            Assert.Equal("QMALO", settings.ActiveGeoMap);
            Assert.Equal(MapFilters.None, settings.MapFilters);
            Assert.Equal(["ACCEPT", "MAP REQUEST", "QMALO"], display.McaManager.FeedbackArea);

            await Type(display, "MR QMAXX");
            Assert.True(display.McaManager.FeedbackIsError);
            // An unknown map gives a single error line and leaves the active map unchanged.
            Assert.Equal("MAP UNAVAILABLE", Assert.Single(display.McaManager.FeedbackArea));
            Assert.Equal("QMALO", settings.ActiveGeoMap);
        }
        finally
        {
            await Sessions.EndSession(false);
        }
    }

    [AvaloniaFact]
    public async Task AltitudeLimits_QdSetsTargetAndLdbLimits_ReversedLimitsRejected()
    {
        var display = await Open();
        try
        {
            var settings = display.DisplayContext.Settings;
            // One QD message sets both the target and the LDB altitude limits. The reversed
            // 300B100 is rejected and the earlier limits stay, in line with AltitudeBlock treating
            // a lower bound above the upper as invalid.
            await Type(display, "QD 050B180");
            Assert.Equal(new AltitudeBlock(50, 180), settings.AltitudeLimitsTargets);
            Assert.Equal(new AltitudeBlock(50, 180), settings.AltitudeLimitsLdbs);
            Assert.False(display.McaManager.FeedbackIsError);

            await Type(display, "QD 300B100");
            Assert.True(display.McaManager.FeedbackIsError);
            Assert.Equal(new AltitudeBlock(50, 180), settings.AltitudeLimitsTargets);
        }
        finally
        {
            await Sessions.EndSession(false);
        }
    }

    [AvaloniaFact]
    public async Task Settings_ChangedDisplaySettingsAreSavedInTheProfile()
    {
        var display = await Open();
        display.DisplayContext.Settings.MapFilters = MapFilters.Map1 | MapFilters.Map5;
        await Type(display, "QD 100B400");
        await Sessions.EndSession(false);

        // Each Open saves another profile named "E", so this filter picks the one that was used
        // and saved with filters set, which is the one this test changed.
        var saved = (await sKernel.Get<IProfileRepository>().LoadAll()).Single(p => p.Name == "E" && p.LastUsedAt != null
            && ((EramDisplaySettings)p.DisplayWindowSettings[0].DisplaySettings[0]).MapFilters != MapFilters.None);
        var settings = (EramDisplaySettings)saved.DisplayWindowSettings[0].DisplaySettings[0];
        Assert.Equal(MapFilters.Map1 | MapFilters.Map5, settings.MapFilters);
        Assert.Equal(new AltitudeBlock(100, 400), settings.AltitudeLimitsTargets);
    }

    [Fact]
    public async Task GeoMapLoader_ReadsSectorGeoMapWithFeatureDefaults()
    {
        var artcc = await sKernel.Get<IArtccRepository>().Load("ZQM");
        var geoMap = artcc.Facility.EramConfiguration!.GeoMaps.Single(g => g.Name == "QMAHI");
        // The loader reads QMAHI from the ZQM data. The first line's filter and thickness, TALLO's
        // BCG and x offset, and the airport symbol's filter must come out as the asserted values.
        var elements = await new GeoMapLoader().Load(artcc, geoMap);

        var boundary = elements.OfType<LineElement>().First();
        Assert.Equal([1], boundary.Filters);
        Assert.Equal(2, boundary.Thickness);
        var fixName = elements.OfType<TextElement>().First(t => t.Lines.SequenceEqual(["TALLO"]));
        Assert.Equal(3, fixName.Bcg);
        Assert.Equal(8, fixName.XOffset);
        Assert.Contains(elements.OfType<SymbolElement>(), s => s.Style == Quamerio.Nas.Data.VideoMaps.SymbolStyle.Airport && s.Filters.SequenceEqual([4]));
    }

    [Fact]
    public void DisplayOnTop_RaisesViewAboveItsGroupButNotAboveOtherLayers()
    {
        var settings = new EramDisplaySettings();
        // Raising views in turn leaves the last one raised above the others in its group.
        // FdbCdbData still stays above MapData.
        settings.DisplayOnTop(DisplayPrecedence.OpaqueTimeView);
        settings.DisplayOnTop(DisplayPrecedence.OpaqueCrrView);

        Assert.True(DisplayPrecedence.OpaqueCrrView.GetZIndex(settings) > DisplayPrecedence.OpaqueTimeView.GetZIndex(settings));
        settings.DisplayOnTop(DisplayPrecedence.OpaqueTimeView);
        Assert.True(DisplayPrecedence.OpaqueTimeView.GetZIndex(settings) > DisplayPrecedence.OpaqueCrrView.GetZIndex(settings));
        Assert.True(DisplayPrecedence.FdbCdbData.GetZIndex(settings) > DisplayPrecedence.MapData.GetZIndex(settings));
    }

    [Fact]
    public void DisplayOnTop_LeavesMcaAndResponseAreaInTheirOwnLayers()
    {
        var settings = new EramDisplaySettings();
        // MCA and response area views are raised within their own layers, so the semi-transparent
        // group stays empty.
        settings.DisplayOnTop(DisplayPrecedence.McaView);
        settings.DisplayOnTop(DisplayPrecedence.ResponseAreaView);

        Assert.Empty(settings.SemiTransparentGroupDisplayPrecedences);
        Assert.True(DisplayPrecedence.McaView.GetZIndex(settings) > DisplayPrecedence.ResponseAreaView.GetZIndex(settings));
    }

    [AvaloniaFact]
    public async Task EntityFeed_TracksAndDataBlocksMove_HubAnswersCommands_ConflictAndVectorsFollow()
    {
        var display = await OpenConnected();
        try
        {
            var tracks = Scoped<ITrackRepository>(display);
            var blocks = Scoped<IDataBlockRepository>(display);
            // Entity data decides the block kinds: AAL123 gets a full data block, SWA789 a paired
            // LDB and N123AB an unpaired LDB.
            var track = await WaitFor(() => tracks.Get("AAL123"));
            Assert.IsType<Fdb>(await WaitFor(() => blocks.GetByAircraftId("AAL123").FirstOrDefault()));
            Assert.IsType<PairedLdb>(await WaitFor(() => blocks.GetByAircraftId("SWA789").FirstOrDefault()));
            Assert.IsType<UnpairedLdb>(await WaitFor(() => blocks.GetByAircraftId("N123AB").FirstOrDefault()));
            var firstLatitude = track.Location.Lat;
            // Waits for a new latitude for AAL123, which shows the feed keeps updating it.
            await WaitFor(() => tracks.Get("AAL123")!.Location.Lat != firstLatitude ? "" : null);

            await Type(display, "QQ 240 AAL123");
            Assert.Equal(["ACCEPT", "INTERIM ALT", "AAL123"], display.McaManager.FeedbackArea);
            // The hub's answer lands in the track as interim altitude 240. Line2 joins fields B
            // and C, which must read "240T350".
            await WaitFor(() => tracks.Get("AAL123")!.InterimAltitude == 240 ? "" : null);
            var flightPlan = sKernel.Get<Crc.FlightPlans.IFlightPlanRepository>().Get("AAL123");
            var probe = new FieldProbe(blocks.GetByAircraftId("AAL123").First(), display, Scoped<Crc.Ui.Displays.Eram.Targets.IRadarTargetRepository>(display));
            Assert.Equal("240T350", probe.Line2(tracks.Get("AAL123")!, flightPlan));

            // QZ with 99 fails the altitude format, and QX is not a known message type. Both give
            // REJECT feedback.
            await Type(display, "QZ 99 AAL123");
            Assert.True(display.McaManager.FeedbackIsError);
            Assert.Equal(["REJECT", "ALT FORMAT"], display.McaManager.FeedbackArea);
            await Type(display, "QX AAL123");
            Assert.Equal(["REJECT", "INVALID MESSAGE TYPE"], display.McaManager.FeedbackArea);

            // After "101" is typed, AAL123 must end up with a paired LDB.
            await Type(display, "101");
            Assert.IsType<PairedLdb>(await WaitFor(() => blocks.GetByAircraftId("AAL123").OfType<PairedLdb>().FirstOrDefault()));

            var conflicts = Scoped<IShortTermConflictRepository>(display);
            // UAL456 must list AAL123 as a conflict peer. Setting the vector length to 2 must then
            // give UAL456 a vector end point.
            Assert.Equal("AAL123", await WaitFor(() => conflicts.GetConflictPeers("UAL456").FirstOrDefault()));
            await Scoped<ISectorConfigurationManager>(display).SetVelocityVectorLength(2);
            await WaitFor(() => tracks.Get("UAL456")!.VelocityVectorEndPoint);
        }
        finally
        {
            await Sessions.EndSession(false);
        }
    }

    /// <summary>
    /// The display's own object of a display-scoped service, asked for as the display's factories ask.
    /// </summary>
    private static T Scoped<T>(EramDisplayViewModel display)
    {
        // Reflection finds the non-public nested DisplaySettingsArgument in Bindings and builds it
        // from the display's settings. Passing that argument to Get selects the object bound to
        // this display.
        var argumentType = typeof(Bindings).GetNestedType("DisplaySettingsArgument", System.Reflection.BindingFlags.NonPublic)!;
        var argument = (Ninject.Parameters.IParameter)Activator.CreateInstance(argumentType, display.DisplayContext.Settings)!;
        return sKernel.Get<T>(argument);
    }

    private sealed class FieldProbe(BaseDataBlock block, EramDisplayViewModel display, Crc.Ui.Displays.Eram.Targets.IRadarTargetRepository targets)
        : Crc.Ui.Displays.Eram.Views.DataBlocks.BaseDataBlockRenderObject(block, display.DisplayContext, targets,
            Scoped<ITrackRepository>(display), sKernel.Get<Crc.FlightPlans.IFlightPlanRepository>(), display.StyleManager)
    {
        /// <summary>
        /// The probe only uses the protected field methods, so drawing does nothing.
        /// </summary>
        public override void Render(bool blinkOn, bool timeSharePhase)
        {
        }

        /// <summary>
        /// Looks up the track's radar target and concatenates field B and field C; the out value of
        /// field B is discarded.
        /// </summary>
        public string Line2(Track track, FlightPlanDto flightPlan) =>
            GetFieldB(mTargetRepository.Get(track.AircraftId), track, flightPlan, out _) + GetFieldC(mTargetRepository.Get(track.AircraftId), track, flightPlan);
    }
}
