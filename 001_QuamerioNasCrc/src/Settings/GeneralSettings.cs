/*
 * Holds application-wide preferences as plain properties that Json.NET reads and writes as a
 * whole. Load returns a fresh default instance when the file is missing and otherwise deserializes
 * it; Save creates the folder if needed and overwrites the file. Defaults come from the property
 * initializers, so properties absent from the file keep their defaults after loading.
 */
using Avalonia.Input;
using Newtonsoft.Json;
using Quamerio.Nas.Crc.Io;

namespace Quamerio.Nas.Crc.Settings;

/// <summary>
/// Settings that apply to every profile, kept as JSON in the install folder.
/// </summary>
public class GeneralSettings
{
    // Network
    public string UserId { get; set; } = "";
    public string Password { get; set; } = "";
    public bool RememberCredentials { get; set; }
    public string RealName { get; set; } = "";

    // General
    public bool EnableDiscordIntegration { get; set; } = true;
    public bool PromptToConfirmDisconnect { get; set; } = true;
    public bool PromptToConfirmExit { get; set; } = true;
    public bool PromptToConfirmExitWhileConnected { get; set; } = true;
    public bool PromptToSaveProfileAfterDisplayChanges { get; set; } = true;
    public bool PlayHandoffSounds { get; set; } = true;
    public bool PlayHandoffPointoutSounds { get; set; } = true;
    public bool PlayAtcChatSound { get; set; } = true;
    public bool TabKeyClosesMessagesWindow { get; set; }
    public bool TabKeyClosesMessagesArea { get; set; }
    public bool SlowTrackpadScroll { get; set; }
    public bool ReduceMouseWheelScroll { get; set; }
    /// <summary>
    /// None by default, so no key is bound until the user picks one.
    /// </summary>
    public PhysicalKey AircraftSelectKey { get; set; } = PhysicalKey.None;
    public double CatArrTimeshareInterval { get; set; } = 2000;

    // Displays
    public int ControllerListFontSize { get; set; } = 12;
    public int MessagesAreaFontSize { get; set; } = 12;
    public bool AtisCollapsed { get; set; }
    public bool ObserverCollapsed { get; set; }
    public bool InvertNumericKeypadEram { get; set; }
    public bool InvertNumericKeypadStars { get; set; }
    public bool InvertNumericKeypadAsdex { get; set; }
    public bool InvertNumericKeypadSaid { get; set; }
    public bool InvertNumericKeypadTowerCab { get; set; }

    // Voice
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public PttConfiguration Ptt0Configuration { get; set; } = PttConfiguration.Empty;
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public PttConfiguration Ptt1Configuration { get; set; } = PttConfiguration.Empty;
    public string? AudioApiName { get; set; }
    public string? MicrophoneDeviceId { get; set; }
    public string? HeadsetDeviceId { get; set; }
    public string? SpeakerDeviceId { get; set; }
    /// <summary>
    /// Percentages defaulting to 100; no range is enforced here.
    /// </summary>
    public int HeadsetGainPercent { get; set; } = 100;
    public int SpeakerGainPercent { get; set; } = 100;
    public bool DisableAudioEffects { get; set; }

    /// <summary>
    /// A missing file gives the defaults.
    /// </summary>
    public static async Task<GeneralSettings> Load()
    {
        // Only a missing file falls back to defaults; unreadable or invalid JSON throws from the
        // calls below.
        if (!File.Exists(PathProvider.GeneralSettingsFilePath))
        {
            return new GeneralSettings();
        }

        var json = await File.ReadAllTextAsync(PathProvider.GeneralSettingsFilePath);
        // Json.NET returns null for empty text or a literal null, which is reported as an error
        // rather than replaced with defaults.
        return JsonConvert.DeserializeObject<GeneralSettings>(json)
               ?? throw new JsonSerializationException("General settings file is empty.");
    }

    public void Save()
    {
        // The folder is created first because File.WriteAllText fails when it does not exist; an
        // existing folder is left as is.
        Directory.CreateDirectory(Path.GetDirectoryName(PathProvider.GeneralSettingsFilePath)!);
        File.WriteAllText(PathProvider.GeneralSettingsFilePath, JsonConvert.SerializeObject(this));
    }
}
