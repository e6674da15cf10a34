/*
 * Registers the program's services in the Ninject kernel. Interfaces map to implementations,
 * mostly as single instances, and factory interfaces get generated implementations through
 * ToFactory. Load calls the partial LoadSessionBindings and LoadToolWindowBindings, whose bodies
 * are in the other Bindings files, so the whole module loads as one. The command processors, the
 * alias parser and the Connect handler all depend on these single instances to reach the same
 * session manager and network client.
 */
using Ninject.Extensions.Factory;
using Ninject.Modules;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Commands;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Logging;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.OpenPositions;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Hardware;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Crc.Ui.Profiles;
using Quamerio.Nas.Crc.Ui.Windows;
using Quamerio.Nas.Crc.Updates;
using Quamerio.Nas.Crc.Voice;
using Quamerio.Nas.Crc.Weather;

namespace Quamerio.Nas.Crc.Container;

/// <summary>
/// Binds each service the program resolves. Services are single instances; windows and view
/// models are created new each time (concrete types bind to themselves).
/// </summary>
public partial class Bindings : NinjectModule
{
    public override void Load()
    {
        // Bound to itself in singleton scope, so every resolution of ErrorToEventSink returns the
        // same object.
        Bind<ErrorToEventSink>().ToSelf().InSingletonScope();

        // Io
        Bind<IDownloader>().To<Downloader>().InSingletonScope();
        Bind<IIpcManager>().To<IpcManager>().InSingletonScope();

        // Updates
        Bind<IClientUpdater>().To<ClientUpdater>().InSingletonScope();

        // NAS data
        Bind<INasConfigurationProvider>().To<NasConfigurationProvider>().InSingletonScope();
        Bind<IArtccRepository>().To<ArtccRepository>().InSingletonScope();
        Bind<IArtccUpdater>().To<ArtccUpdater>().InSingletonScope();
        Bind<IArtccInstaller>().To<ArtccInstaller>().InSingletonScope();
        Bind<IVideoMapUpdater>().To<VideoMapUpdater>().InSingletonScope();
        Bind<IAircraftSpecsUpdater>().To<AircraftSpecsUpdater>().InSingletonScope();
        Bind<IAircraftCwtUpdater>().To<AircraftCwtUpdater>().InSingletonScope();
        Bind<INavDataUpdater>().To<NavDataUpdater>().InSingletonScope();
        Bind<INavDataRepository>().To<NavDataRepository>().InSingletonScope();
        Bind<IAircraftSpecRepository>().To<AircraftSpecRepository>().InSingletonScope();
        Bind<IAircraftCwtRepository>().To<AircraftCwtRepository>().InSingletonScope();
        Bind<IGlobalTcpRepository>().To<GlobalTcpRepository>().InSingletonScope();

        // Sessions and profiles
        Bind<ISessionManager>().To<SessionManager>().InSingletonScope();
        // Each call to the generated IClientSessionFactory builds a new object through the kernel.
        Bind<IClientSessionFactory>().ToFactory();
        Bind<IProfileListDialogFactory>().ToFactory();
        Bind<DiscordRpc>().ToSelf().InSingletonScope();
        Bind<ILayoutManager>().To<Ui.Windows.LayoutManager.LayoutManager>().InSingletonScope();
        LoadSessionBindings();

        // Voice
        Bind<IPttManager>().To<PttManager>().InSingletonScope();
        Bind<IVoiceManager>().To<VoiceManager>().InSingletonScope();
        Bind<ISoundManager>().To<SoundManager>().InSingletonScope();

        // Network
        Bind<INetworkClient>().To<NetworkClient>().InSingletonScope();
        Bind<IEntitySubscriptionManager>().To<EntitySubscriptionManager>().InSingletonScope();
        Bind<IClientSpokeFactory>().ToFactory();
        Bind<IUdpMessengerFactory>().ToFactory();
        Bind<IOpenPositionRepository>().To<OpenPositionRepository>().InSingletonScope();
        Bind<IFlightPlanRepository>().To<FlightPlanRepository>().InSingletonScope();
        Bind<IMetarRepository>().To<MetarRepository>().InSingletonScope();
        Bind<INexradRepository>().To<NexradRepository>().InSingletonScope();

        // Commands
        Bind<ICommandBus>().To<CommandBus>().InSingletonScope();
        Bind<ICommandBusMiddlewareFactory>().ToFactory();
        // Handlers themselves are not bound here. CommandHandlerFactory resolves each handler
        // class by its concrete type, so the kernel's self-binding of concrete types builds a new
        // handler for every command.
        Bind<ICommandHandlerFactory>().To<CommandHandlerFactory>().InSingletonScope();
        Bind<IDotCommandProcessor>().To<DotCommandProcessor>().InSingletonScope();
        // AliasParser must stay a single instance. It registers itself on the EventBus in its
        // constructor and keeps the loaded aliases in its own dictionary, so any extra instance
        // would register again and hold separate aliases.
        Bind<IAliasParser>().To<AliasParser>().InSingletonScope();

        // Tool windows and hardware
        LoadToolWindowBindings();
        Bind<IVcsKeyboardReader>().To<VcsKeyboardReader>().InSingletonScope();
        Bind<IVcsStarsKeyboardReader>().To<VcsStarsKeyboardReader>().InSingletonScope();

        // Tower cab
        Bind<Ui.Displays.TowerCab.Elements.IBackgroundImageDownloader>().To<Ui.Displays.TowerCab.Elements.BackgroundImageDownloader>().InSingletonScope();
    }

    /// <summary>
    /// The session's services that need the display types; Bindings.Displays.cs binds them.
    /// </summary>
    partial void LoadSessionBindings();

    /// <summary>
    /// The tool window factories; Bindings.ToolWindows.cs binds them.
    /// </summary>
    partial void LoadToolWindowBindings();
}
