using Ninject.Extensions.Factory;
using Ninject.Modules;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Logging;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Profiles;
using Quamerio.Nas.Crc.Ui.Windows;
using Quamerio.Nas.Crc.Updates;
using Quamerio.Nas.Crc.Voice;

namespace Quamerio.Nas.Crc.Container;

/// <summary>
/// Binds each service the program resolves. Services are single instances; windows and view
/// models are created new each time (concrete types bind to themselves).
/// </summary>
public partial class Bindings : NinjectModule
{
    public override void Load()
    {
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
        Bind<IClientSessionFactory>().ToFactory();
        Bind<IProfileListDialogFactory>().ToFactory();
        Bind<DiscordRpc>().ToSelf().InSingletonScope();
        Bind<ILayoutManager>().To<Ui.Windows.LayoutManager.LayoutManager>().InSingletonScope();
        LoadSessionBindings();

        // Voice
        Bind<IPttManager>().To<PttManager>().InSingletonScope();
    }

    /// <summary>
    /// The session's services that need the display types; Bindings.2.cs binds them.
    /// </summary>
    partial void LoadSessionBindings();
}
