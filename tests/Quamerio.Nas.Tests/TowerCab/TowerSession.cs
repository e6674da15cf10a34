using System.Runtime.Loader;
using System.Text.Json;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Ninject;
using Ninject.Extensions.Factory;
using Quamerio.Nas.Crc.Container;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Data.Navigation;
using Quamerio.Nas.Tests.App;

namespace Quamerio.Nas.Tests.TowerCab;

/// <summary>
/// Each tower cab and browser test starts a session on a profile whose window holds a QMR tower cab
/// display.
/// </summary>
internal static class TowerSession
{
    internal static readonly string Folder;
    internal static readonly StandardKernel Kernel;
    internal static readonly string DataFolder;

    /// <summary>
    /// The app tests' kernel, but in the display tests' load context a kernel of its own, with the
    /// factory module named since Ninject's extension search loads it in the default context.
    /// </summary>
    static TowerSession()
    {
        if (AssemblyLoadContext.GetLoadContext(typeof(TowerSession).Assembly) == AssemblyLoadContext.Default)
        {
            (Folder, DataFolder, Kernel) = (AppKernel.Folder, AppKernel.ServerData, AppKernel.Kernel);
            return;
        }

        Folder = Directory.CreateTempSubdirectory("crc-tower").FullName;
        PathProvider.SetInstallPath(Folder);
        DataFolder = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(DataFolder, "stubs", "NasServer", "data")))
        {
            DataFolder = Path.GetDirectoryName(DataFolder)!;
        }

        DataFolder = Path.Combine(DataFolder, "stubs", "NasServer", "data");
        Directory.CreateDirectory(PathProvider.ArtccsFolderPath);
        File.Copy(Path.Combine(DataFolder, "artccs", "ZQM.json"), PathProvider.GetArtccDataFilePath("ZQM"));
        Kernel = new StandardKernel(new NinjectSettings { LoadExtensions = false }, new FuncModule(), new Bindings());
    }

    internal static ISessionManager Sessions => Kernel.Get<ISessionManager>();

    internal static async Task<DisplayWindowViewModel> Start(params DisplaySettings[] more)
    {
        PathProvider.SetInstallPath(Folder);
        Directory.CreateDirectory(PathProvider.ProfilesFolderPath);
        var window = new DisplayWindowSettings();
        window.DisplaySettings.Add(new TowerCabDisplaySettings { FacilityId = "QMR" });
        window.DisplaySettings.AddRange(more);
        // Beside the engine tests' 400 px window at the top left of the screen.
        window.WindowSettings.Bounds = new Quamerio.Nas.Crc.Ui.Windows.LayoutManager.Rect(420, 0, 200, 200);
        var profile = new Profile { Name = "T", ArtccId = "ZQM" };
        profile.DisplayWindowSettings.Add(window);
        await Sessions.StartSession(profile);
        Dispatcher.UIThread.RunJobs();
        return Sessions.CurrentSession.DisplayWindows[0].ViewModel;
    }

    /// <summary>
    /// Starts a session on a profile whose one window, beside the engine tests' and the tower cab tests'
    /// windows at the top of the screen, holds the given display; its airport comes from the nav data, and
    /// the tool windows stay hidden, since they would open over the engine tests' window. Returns the
    /// display once the engine that `engine` reads from it is up.
    /// </summary>
    internal static async Task<T> StartDisplay<T>(DisplaySettings display, Func<T, object?> engine)
    {
        PathProvider.SetInstallPath(Folder);
        Directory.CreateDirectory(PathProvider.ProfilesFolderPath);
        await JsonSerializer.Deserialize<NavDataSet>(File.ReadAllText(Path.Combine(DataFolder, "navdata.json")), JsonSerializerOptions.Web)!
            .Save(PathProvider.NavDataFilePath);
        await Kernel.Get<INavDataRepository>().Initialize(PathProvider.NavDataFilePath);
        var window = new DisplayWindowSettings();
        window.DisplaySettings.Add(display);
        window.WindowSettings.Bounds = new Quamerio.Nas.Crc.Ui.Windows.LayoutManager.Rect(640, 0, 600, 400);
        var profile = new Profile { Name = "D", ArtccId = "ZQM" };
        profile.DisplayWindowSettings.Add(window);
        profile.AllToolWindowSettings.ToList().ForEach(t => t.WindowSettings.IsVisible = false);
        await Sessions.StartSession(profile);
        var vm = (T)Sessions.CurrentSession.DisplayWindows[0].ViewModel.Displays[0];
        for (var i = 0; i < 200 && engine(vm) == null; i++)
        {
            await Task.Delay(50);
        }

        return vm;
    }

    /// <summary>
    /// Ends the session, saving the profile, and returns the profile as saved.
    /// </summary>
    internal static async Task<Profile> EndAndLoad()
    {
        var id = Sessions.CurrentSession.Profile.Id;
        await Sessions.EndSession(false);
        return (await Kernel.Get<IProfileRepository>().LoadAll()).Single(p => p.Id == id);
    }

    internal static void ClickSave(Window dialog)
    {
        dialog.GetLogicalDescendants().OfType<Button>().Single(b => (b.Content as string) == "Save")
            .RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }
}
