using System.Text.Json;
using Ninject;
using Quamerio.Nas.Crc.Container;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Data.Navigation;

namespace Quamerio.Nas.Tests.App;

/// <summary>
/// The one kernel the app tests share, on the stand-in server's ZQM data and nav data. Its services
/// register on the process-wide event bus, so a second kernel's would answer this one's session events.
/// </summary>
public static class AppKernel
{
    public static readonly string Folder = Directory.CreateTempSubdirectory("crc-app").FullName;
    public static readonly string ServerData;
    public static readonly StandardKernel Kernel;

    static AppKernel()
    {
        PathProvider.SetInstallPath(Folder);
        var root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs", "NasServer", "data")))
        {
            root = Path.GetDirectoryName(root)!;
        }

        ServerData = Path.Combine(root, "stubs", "NasServer", "data");
        Directory.CreateDirectory(PathProvider.ArtccsFolderPath);
        File.Copy(Path.Combine(ServerData, "artccs", "ZQM.json"), PathProvider.GetArtccDataFilePath("ZQM"));
        JsonSerializer.Deserialize<NavDataSet>(File.ReadAllText(Path.Combine(ServerData, "navdata.json")), JsonSerializerOptions.Web)!
            .Save(PathProvider.NavDataFilePath).Wait();
        Kernel = new StandardKernel(new Bindings());
        Kernel.Get<INavDataRepository>().Initialize(PathProvider.NavDataFilePath).Wait();
    }

    public static ISessionManager Sessions => Kernel.Get<ISessionManager>();
}
