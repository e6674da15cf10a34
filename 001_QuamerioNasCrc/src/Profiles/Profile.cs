using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.ToolWindows;
using Quamerio.Nas.Crc.Ui.ToolWindows.ControllerList;
using Quamerio.Nas.Crc.Ui.ToolWindows.FlightPlanEditor;
using Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;
using Quamerio.Nas.Crc.Ui.ToolWindows.VoiceSwitch;

namespace Quamerio.Nas.Crc.Profiles;

/// <summary>
/// Saved controller profile serialized with Newtonsoft.Json; members marked JsonIgnore are not
/// stored.
/// </summary>
public class Profile
{
    public const int CURRENT_VERSION = 1;

    public string Id { get; set; } = Guid.NewGuid().ToString();
    /// <summary>
    /// A stored profile without a version reads as 0 rather than CURRENT_VERSION, which keeps older
    /// files distinguishable for upgrading.
    /// </summary>
    [DefaultValue(0)][JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int Version { get; set; } = CURRENT_VERSION;

    public string Name { get; set; } = "";

    /// <summary>
    /// A default profile is selected first in the profile list.
    /// </summary>
    public bool IsDefault { get; set; }

    public DateTime? LastUsedAt { get; set; }
    /// <summary>
    /// Compared against "Live" to decide whether presence is shown.
    /// </summary>
    public string? LastUsedEnvironment { get; set; }
    public string? LastUsedPositionId { get; set; }

    public PositionRole Role { get; set; }

    public NetworkRating NetworkRating { get; set; } = NetworkRating.Student1;

    public string ArtccId { get; init; } = "";
    /// <summary>
    /// Get-only collections are filled in place by the deserializer rather than replaced.
    /// </summary>
    public List<DisplayWindowSettings> DisplayWindowSettings { get; } = new List<DisplayWindowSettings>();
    public ControllerListSettings ControllerListSettings { get; } = new ControllerListSettings();
    public FlightPlanEditorSettings FlightPlanEditorSettings { get; } = new FlightPlanEditorSettings();
    public MessagesAreaSettings MessagesAreaSettings { get; } = new MessagesAreaSettings();
    public VoiceSwitchSettings VoiceSwitchSettings { get; } = new VoiceSwitchSettings();

    public List<ProfileBookmark> Bookmarks { get; } = new List<ProfileBookmark>();

    public List<int> SelectedBeaconCodes { get; set; } = [];

    public List<string> SecondaryVoiceSwitchPositionIds { get; set; } = [];

    public string ControllerInfo { get; set; } = "";

    /// <summary>
    /// Built fresh on each call; the array is new, but its items are the profile's own settings
    /// objects.
    /// </summary>
    [JsonIgnore]
    public ToolWindowSettings[] AllToolWindowSettings
    {
        get
        {
            return [
                ControllerListSettings,
                FlightPlanEditorSettings,
                MessagesAreaSettings,
                VoiceSwitchSettings
            ];
        }
    }

    /// <summary>
    /// Runtime flag only, so it always starts false after loading.
    /// </summary>
    [JsonIgnore]
    public bool HasUnsavedChanges { get; set; }
}

public class ProfileBookmark
{
    public ProfileBookmark(int index, string selectedDisplayWindowId)
    {
        Index = index;
        SelectedDisplayWindowId = selectedDisplayWindowId;
    }

    public int Index { get; }
    public string SelectedDisplayWindowId { get; set; }
}
