/*
 * Runs the ARTCC-management and profile view models against the real ArtccRepository,
 * ArtccInstaller and ProfileRepository. They work in a per-test temp install folder and use a
 * local HTTP server that serves files from stubs/NasServer/data. Dialogs and Sessions are small
 * test classes: Dialogs records messages and prompts and returns a settable answer and path, and
 * Sessions records started profiles. InstallAndOpenList installs ZQM, saves the given profiles and
 * opens a ProfileListViewModel. Each test reads results back through the repository or the folder
 * on disk.
 */
using System.Net;
using System.Net.Sockets;
using System.Windows.Input;
using Newtonsoft.Json;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Crc.Ui.Profiles;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Tests.App;

[Collection("App")]
public class ProfileTests : IDisposable
{
    private readonly string mFolder = Directory.CreateTempSubdirectory("crc-profiles").FullName;
    private readonly HttpListener mServer = new();
    private readonly Dialogs mDialogs = new();
    /// <summary>
    /// One repository instance is shared by the installer and the profile repository, so an install
    /// is seen by profile loading and importing.
    /// </summary>
    private readonly ArtccRepository mArtccRepository;
    private readonly ArtccInstaller mInstaller;
    private readonly ProfileRepository mProfiles;

    private class Configuration(string url) : INasConfigurationProvider
    {
        public int GetNavDataSerial() => 0;
        public string GetNavDataUrl() => "";
        public Task Initialize() => Task.CompletedTask;
        public void OverrideServerUrl(string serverUrl) { }
        public string GetDataApiBaseUrl() => url + "api";
        public string GetMetarUrl() => "";
        public string GetAliasesUrl(string artccId) => $"{url}aliases/{artccId}.txt";
        public string GetVideoMapUrl(string artccId, string videoMapId) => $"{url}video-maps/{artccId}/{videoMapId}.geojson";
        public string GetTowerCabImageUrl(string artccId, string airportId, bool highRes) => "";
        public int GetAircraftSpecsSerial() => 0;
        public string GetAircraftSpecsUrl() => "";
        public int GetAircraftCwtSerial() => 0;
        public string GetAircraftCwtUrl() => "";
        public IEnumerable<NasEnvironment> GetEnvironments() => [];
    }

    /// <summary>
    /// Confirm records the prompt and returns Answer, so tests can both check the wording and
    /// choose yes or no. SuppressableConfirm returns Answer without recording.
    /// ShowCancellableMessage always returns false.
    /// </summary>
    private class Dialogs : IGlobalDialogService
    {
        public List<string> Messages { get; } = [];
        public bool Answer { get; set; } = true;
        public string? Path { get; set; }
        public void ShowMessage(string caption, string message, bool isError, IDialogOwner? owner = null) => Messages.Add(message);
        public bool ShowCancellableMessage(string caption, string message, bool isError, IDialogOwner? owner = null) => false;
        public bool Confirm(string prompt, bool defaultYes = false, IDialogOwner? owner = null) { Messages.Add(prompt); return Answer; }
        public bool SuppressableConfirm(string prompt, out bool suppressed, bool defaultYes = false, IDialogOwner? owner = null) { suppressed = false; return Answer; }
        public void ShowNewProfileDialog() { }
        public void ShowManageArtccsDialog() { }
        /// <summary>
        /// Both file dialogs return Path, so export and import use the same file.
        /// </summary>
        public Task<string?> ShowImportProfileDialog(object sender) => Task.FromResult(Path);
        public Task<string?> ShowExportProfileDialog(object sender, string profileName) => Task.FromResult(Path);
    }

    /// <summary>
    /// StartSession records each profile it is given. CurrentSession is settable so a test can
    /// supply a session.
    /// </summary>
    private class Sessions : ISessionManager
    {
        public List<Profile> Started { get; } = [];
        public ClientSession? CurrentSession { get; set; }
        public bool IsSessionStarted => false;
        public void Run() { }
        public Task Run(string profileId) => Task.CompletedTask;
        public Task RunViaIpc(string profileId) => Task.CompletedTask;
        public Task StartSession(Profile profile) { Started.Add(profile); return Task.CompletedTask; }
        public Task EndSession(bool switchProfile) => Task.CompletedTask;
        public Task RequestEndSession() => Task.CompletedTask;
        public SectorSpec GetEramSector() => null!;
    }

    public ProfileTests()
    {
        // Set first, because every path built afterwards depends on the install folder.
        PathProvider.SetInstallPath(mFolder);
        // The server has to be listening before the configuration is built, since all URLs derive
        // from its address.
        var configuration = new Configuration(Serve());
        var downloader = new Downloader();
        mArtccRepository = new ArtccRepository(configuration, downloader);
        mInstaller = new ArtccInstaller(configuration, new VideoMapUpdater(configuration, downloader), downloader, mArtccRepository);
        mProfiles = new ProfileRepository(mArtccRepository, new PrefSetRepository(mArtccRepository));
    }

    [Fact]
    public async Task ManageArtccs_ListsServerArtccs_InstallsAndUninstallsOne()
    {
        await mArtccRepository.Initialize();
        var vm = new ManageArtccsViewModel(mArtccRepository, mInstaller, mDialogs, _ => { }, () => { });
        await vm.InitializeCommand.ExecuteAsync(null!);
        // The served summaries hold exactly one ARTCC, ZQM, and it starts uninstalled in the empty
        // folder.
        var zqm = Assert.Single(vm.SortedArtccs);
        Assert.Equal("Not installed", zqm.Status);

        await vm.InstallArtccCommand.ExecuteAsync(zqm);
        Assert.True(mArtccRepository.IsInstalled("ZQM"));
        Assert.Equal("Installed", zqm.Status);

        await vm.UninstallArtccCommand.ExecuteAsync(zqm);
        Assert.False(mArtccRepository.IsInstalled("ZQM"));
        Assert.Equal("Not installed", zqm.Status);
    }

    [Fact]
    public async Task NewProfile_NeedsName_IsSavedUnderProfilesFolder_ListedAndLaunched()
    {
        var (list, sessions) = await InstallAndOpenList();
        using var vm = new NewProfileViewModel(mDialogs, mArtccRepository, mProfiles);
        await vm.InitializeCommand.ExecuteAsync(null!);
        // The facility and display-type handlers run in the order a user would follow. Even then,
        // creation stays disabled until a name is given.
        vm.SelectedFacility = vm.Facilities.First(f => f.Facility.Id == "ZQM");
        ((ICommand)vm.HandleFacilitySelectedCommand).Execute(null);
        ((ICommand)vm.HandleDisplayTypeSelectedCommand).Execute(null);
        Assert.False(vm.CreateProfileCommand.CanExecute(null));

        vm.Name = "Mine";
        Assert.True(vm.CreateProfileCommand.CanExecute(null));
        vm.CreateProfileCommand.Execute(null);

        var listed = Assert.Single(list.Profiles);
        Assert.Equal("Mine", listed.Name);
        Assert.True(File.Exists(PathProvider.GetProfilePath(listed.Profile.Id)));
        // Creating the profile both saves it and starts a session with that same profile.
        Assert.Equal(listed.Profile, Assert.Single(sessions.Started));
        list.Dispose();
    }

    [Fact]
    public async Task ProfileList_RenamesCopiesExportsImportsAndDeletes()
    {
        var (list, _) = await InstallAndOpenList(SaveProfile("A"));
        var a = list.Profiles[0];

        list.ToggleRenameModeCommand.Execute(a);
        a.NewName = " ";
        // A name of only whitespace is rejected.
        Assert.False(list.RenameProfileCommand.CanExecute(a));
        a.NewName = "B";
        list.RenameProfileCommand.Execute(a);
        // Waits 200 ms before reading from disk, so a save that completes after Execute returns is
        // seen.
        await Task.Delay(200);
        Assert.Equal("B", (await mProfiles.LoadAll()).Single().Name);

        await list.CopyProfileCommand.ExecuteAsync(a);
        // The copy gets " - Copy" appended. LoadAll returns the profiles sorted by name.
        Assert.Equal(["B", "B - Copy"], (await mProfiles.LoadAll()).Select(p => p.Name));

        mDialogs.Path = Path.Combine(mFolder, "exported.json");
        list.SelectedProfile = a;
        list.ExportProfileCommand.Execute(null!);
        await Task.Delay(200);
        // The confirmation names only the file, not its folder.
        Assert.Contains("Exported profile to exported.json", mDialogs.Messages);
        // Import reads the file just exported, giving a third profile in the list and a third file
        // in the folder.
        await list.ImportProfileCommand.ExecuteAsync(null!);
        Assert.Equal(3, list.Profiles.Count);
        Assert.Equal(3, Directory.GetFiles(PathProvider.ProfilesFolderPath).Length);

        mDialogs.Answer = false;
        // Answer false declines the confirmation, so nothing is removed.
        list.DeleteProfileCommand.Execute(a);
        Assert.Equal(3, list.Profiles.Count);
        mDialogs.Answer = true;
        list.DeleteProfileCommand.Execute(a);
        Assert.DoesNotContain(a, list.Profiles);
        Assert.False(File.Exists(PathProvider.GetProfilePath(a.Profile.Id)));
        Assert.Contains("Are you sure you want to delete profile \"B\"?", mDialogs.Messages);
        list.Dispose();
    }

    [Fact]
    public async Task Import_RejectsProfilesOfUninstalledArtccAndUnreadableFiles_WritingNothing()
    {
        // No profiles are saved here, so the profiles folder starts empty.
        var (list, _) = await InstallAndOpenList();
        mDialogs.Path = Path.Combine(mFolder, "other.json");
        File.WriteAllText(mDialogs.Path, JsonConvert.SerializeObject(new Profile { Name = "X", ArtccId = "ZXX" }));
        await list.ImportProfileCommand.ExecuteAsync(null!);
        // ZXX is not installed, so the import is refused with this message.
        Assert.Contains("Failed to import profile: ZXX ARTCC data must be installed before importing this profile.", mDialogs.Messages);

        File.WriteAllText(mDialogs.Path, "null");
        // A file holding "null" makes Import throw rather than report. Neither attempt writes a
        // file.
        await Assert.ThrowsAsync<JsonSerializationException>(() => mProfiles.Import(mDialogs.Path));
        Assert.Empty(Directory.GetFiles(PathProvider.ProfilesFolderPath));
        list.Dispose();
    }

    [Fact]
    public async Task LoadAll_SkipsUnreadableFilesAndProfilesOfUninstalledArtccs_SortsByName()
    {
        // Saved as "b" then "a" to show that the result is sorted, not in save order.
        await InstallAndOpenList(SaveProfile("b"), SaveProfile("a"));
        mProfiles.Save(new Profile { Name = "c", ArtccId = "ZXX" });
        File.WriteAllText(Path.Combine(PathProvider.ProfilesFolderPath, "bad.json"), "{");

        // The ZXX profile and the unparsable bad.json are both left out without an error.
        Assert.Equal(["a", "b"], (await mProfiles.LoadAll()).Select(p => p.Name));
    }

    [Fact]
    public async Task ProfileSettings_EditsOfTheSessionProfileAreSaved()
    {
        var (list, sessions) = await InstallAndOpenList(SaveProfile("A"));
        var profile = list.Profiles[0].Profile;
        // Setting CurrentSession makes the settings view model edit this session's profile.
        sessions.CurrentSession = new ClientSession(profile, mArtccRepository, mProfiles, null!, sessions, mDialogs, new GeneralSettings());
        var vm = new ProfileSettingsViewModel(sessions, null!);
        vm.Profile.Name = "B";
        vm.Profile.ControllerInfo = "INFO A";
        vm.ControllerListCompactView = true;
        // Closing applies the compact-view choice to the profile. The explicit Save then writes it
        // so LoadAll can read the edits back.
        await vm.OnClosedCommand.ExecuteAsync(null!);
        mProfiles.Save(sessions.CurrentSession.Profile);

        var saved = (await mProfiles.LoadAll()).Single();
        Assert.Equal(("B", "INFO A", true), (saved.Name, saved.ControllerInfo, saved.ControllerListSettings.CompactView));
        list.Dispose();
    }

    /// <summary>
    /// Builds a ZQM profile without writing it; InstallAndOpenList saves it.
    /// </summary>
    private Profile SaveProfile(string name) => new() { Name = name, ArtccId = "ZQM" };

    private async Task<(ProfileListViewModel, Sessions)> InstallAndOpenList(params Profile[] profiles)
    {
        // The repository is initialized before the install so it knows the server's ARTCC list.
        await mArtccRepository.Initialize();
        await mInstaller.Install("ZQM", _ => { }, CancellationToken.None);
        foreach (var p in profiles)
        {
            mProfiles.Save(p);
            // Checks that profiles are stored as Profiles/<Id>.json under the install folder.
            Assert.Equal(Path.Combine(mFolder, "Profiles", p.Id + ".json"), PathProvider.GetProfilePath(p.Id));
        }

        var sessions = new Sessions();
        var list = new ProfileListViewModel(mProfiles, mDialogs, sessions);
        // The list loads the saved profiles from disk during initialization.
        await list.InitializeCommand.ExecuteAsync(null!);
        return (list, sessions);
    }

    private string Serve()
    {
        var data = AppContext.BaseDirectory;
        // Climbs up from the test binary folder until the stub server data folder is found.
        while (!Directory.Exists(Path.Combine(data, "stubs", "NasServer", "data")))
        {
            data = Path.GetDirectoryName(data)!;
        }

        data = Path.Combine(data, "stubs", "NasServer", "data");
        // Port 0 picks a free port, which is released again for HttpListener.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        var url = $"http://127.0.0.1:{port}/";
        mServer.Prefixes.Add(url);
        mServer.Start();
        _ = Task.Run(async () =>
        {
            while (mServer.IsListening)
            {
                var context = await mServer.GetContextAsync();
                var path = context.Request.Url!.AbsolutePath.TrimStart('/');
                // "api/artcc-summaries" maps to artcc-summaries.json, and a path containing
                // "api/artccs/ZQM" maps to artccs/ZQM.json. Other paths, such as
                // "video-maps/ZQM/x.geojson", are served as they are.
                path = path == "api/artcc-summaries" ? "artcc-summaries.json" : path.Replace("api/artccs/ZQM", "artccs/ZQM.json");
                var file = Path.Combine(data, path);
                var body = File.Exists(file) ? await File.ReadAllBytesAsync(file) : [];
                // A missing file gives 404 with an empty body.
                context.Response.StatusCode = File.Exists(file) ? 200 : 404;
                context.Response.ContentLength64 = body.Length;
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
        return url;
    }

    public void Dispose()
    {
        // The server is closed before the temp folder is deleted with all its contents.
        mServer.Close();
        Directory.Delete(mFolder, true);
    }
}
