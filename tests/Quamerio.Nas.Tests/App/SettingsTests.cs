/*
 * Checks where files are placed and how general settings round-trip. Each test uses a fresh
 * temporary install folder: the constructor points the path provider at a new temp subdirectory,
 * and Dispose deletes it recursively.
 */
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Settings;

namespace Quamerio.Nas.Tests.App;

[Collection("App")]
public class SettingsTests : IDisposable
{
    private readonly string mFolder = Directory.CreateTempSubdirectory("crc-settings").FullName;

    public SettingsTests()
    {
        PathProvider.SetInstallPath(mFolder);
    }

    [Fact]
    public void PathProvider_KeepsUserFilesUnderInstallPathAndDownloadsUnderData()
    {
        // User profiles sit directly under the install path, while video maps and navigation data
        // sit under its Data folder.
        Assert.Equal(Path.Combine(mFolder, "Profiles", "p1.json"), PathProvider.GetProfilePath("p1"));
        Assert.Equal(Path.Combine(mFolder, "Data", "VideoMaps", "ZQM", "m1.geojson"), PathProvider.GetVideoMapPath("ZQM", "m1"));
        Assert.Equal(Path.Combine(mFolder, "Data", "NavData.dat"), PathProvider.NavDataFilePath);
    }

    [Fact]
    public async Task GeneralSettings_SavedValuesLoadBack_AndMissingFileGivesDefaults()
    {
        // No settings file exists yet in the new folder, so Load returns defaults, in which
        // Discord integration is on.
        Assert.True((await GeneralSettings.Load()).EnableDiscordIntegration);

        var settings = new GeneralSettings
        {
            EnableDiscordIntegration = false,
            Ptt0Configuration = PttConfiguration.CreateKeyboard(42),
        };
        // Save is synchronous and Load is awaited; the values checked below survive the round trip
        // through disk.
        settings.Save();
        var loaded = await GeneralSettings.Load();

        Assert.False(loaded.EnableDiscordIntegration);
        Assert.Equal(PttConfiguration.CreateKeyboard(42), loaded.Ptt0Configuration);
    }

    public void Dispose()
    {
        Directory.Delete(mFolder, true);
    }
}
