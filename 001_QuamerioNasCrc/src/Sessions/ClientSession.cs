using Avalonia.Controls;
using Serilog;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Windows;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Sessions;

/// <summary>
/// One working session on a profile: the ARTCC loaded for it, the position worked, its display
/// windows and the state of its connection as the connection events report it. The display windows
/// are opened and closed by the session's display part.
/// </summary>
public partial class ClientSession : IDisposable
{
    private readonly IArtccRepository mArtccRepository;
    private readonly IProfileRepository mProfileRepository;
    private readonly ILayoutManager mLayoutManager;
    private readonly ISessionManager mSessionManager;
    private readonly IGlobalDialogService mDialogService;
    private readonly GeneralSettings mGeneralSettings;

    private bool mIsStarted;
    private bool mIsEnding;
    private bool mIsDisposed;

    public ClientSession(Profile profile, IArtccRepository artccRepository, IProfileRepository profileRepository,
        ILayoutManager layoutManager, ISessionManager sessionManager, IGlobalDialogService dialogService,
        GeneralSettings generalSettings)
    {
        Profile = profile;
        mArtccRepository = artccRepository;
        mProfileRepository = profileRepository;
        mLayoutManager = layoutManager;
        mSessionManager = sessionManager;
        mDialogService = dialogService;
        mGeneralSettings = generalSettings;
    }

    public Profile Profile { get; }
    public Artcc Artcc { get; private set; } = null!;
    public Facility? PrimaryFacility { get; private set; }
    public Position? PrimaryPosition { get; private set; }
    public DisplaySettings PrimaryDisplaySettings { get; private set; } = null!;
    public DisplayType PrimaryDisplayType => PrimaryDisplaySettings.DisplayType;
    public Window? PrimaryDisplayWindow { get; private set; }
    public bool IsPrimaryPositionSet => PrimaryPosition != null;
    public bool IsConnected { get; private set; }
    public bool IsObserver { get; private set; }
    public bool IsServerSessionStarted { get; private set; }
    public bool IsServerSessionActive { get; private set; }

    /// <summary>
    /// Loads the profile's ARTCC, takes the primary facility from the profile's first display that has one and
    /// opens the profile's display windows.
    /// </summary>
    public async Task Start()
    {
        if (mIsStarted)
        {
            throw new InvalidSessionStateException("The session has already started.");
        }

        var displays = Profile.DisplayWindowSettings.SelectMany(w => w.DisplaySettings).ToList();
        PrimaryDisplaySettings = displays.OfType<FacilitySpecificDisplaySettings>().FirstOrDefault() ?? displays.FirstOrDefault()
                                 ?? throw new InvalidProfileException("The profile has no displays.");
        Artcc = await mArtccRepository.Load(Profile.ArtccId);
        if (PrimaryDisplaySettings is FacilitySpecificDisplaySettings facilitySettings)
        {
            PrimaryFacility = Artcc.FindFacility(facilitySettings.FacilityId)
                              ?? throw new InvalidProfileException($"Facility {facilitySettings.FacilityId} not found in {Artcc.Id}.");
            PrimaryPosition = PrimaryFacility.Positions.Find(p => p.Id == Profile.LastUsedPositionId);
        }

        mIsStarted = true;
        EventBus.Register(this);
        OpenToolWindows();
        OpenDisplayWindows();
        await mProfileRepository.SaveLastUsedAt(Profile.Id);
        Profile.LastUsedAt = DateTime.UtcNow;

        Log.Information("Started session for profile {ProfileName}", Profile.Name);
        EventBus.Publish(this, ClientSessionStarted.Instance);
    }

    /// <summary>
    /// Saves the profile with its window places, then closes the display windows. Display changes
    /// not yet saved are kept only if the user agrees when asked.
    /// </summary>
    public async Task End()
    {
        if (!mIsStarted || mIsEnding)
        {
            throw new InvalidSessionStateException("The session is not running.");
        }

        mIsEnding = true;
        mLayoutManager.UpdateAllWindowSettings();
        if (!Profile.HasUnsavedChanges || !mGeneralSettings.PromptToSaveProfileAfterDisplayChanges ||
            mDialogService.Confirm($"Save the changes to profile \"{Profile.Name}\"?", true))
        {
            mProfileRepository.Save(Profile);
        }

        await Disconnect();
        CloseDisplayWindows();
        EventBus.Unregister(this);

        Log.Information("Ended session for profile {ProfileName}", Profile.Name);
        EventBus.Publish(this, ClientSessionEnded.Instance);
    }

    /// <summary>
    /// Ends the session and returns to the profile list, unless the user declines when asked.
    /// </summary>
    public async Task RequestEnd()
    {
        if (mIsEnding)
        {
            return;
        }

        var prompt = IsConnected ? mGeneralSettings.PromptToConfirmExitWhileConnected : mGeneralSettings.PromptToConfirmExit;
        if (prompt && !mDialogService.Confirm($"Are you sure you want to close profile \"{Profile.Name}\"?"))
        {
            return;
        }

        await mSessionManager.EndSession(true);
    }

    public void SetPrimaryPosition(Position position)
    {
        PrimaryPosition = position;
    }

    /// <summary>
    /// Moves a display, or the primary position, from one position of the facility to another; the
    /// displays holding the old position follow the published change.
    /// </summary>
    public async Task ChangeActivePosition(string facilityId, Position currentPosition, Position newPosition)
    {
        var isPrimary = PrimaryPosition?.Id == currentPosition.Id;
        if (isPrimary)
        {
            PrimaryFacility = Artcc.FindFacility(facilityId) ?? PrimaryFacility;
            PrimaryPosition = newPosition;
            Profile.LastUsedPositionId = newPosition.Id;
            await MoveServerSession(facilityId, newPosition);
        }

        EventBus.Publish(this, new ActivePositionChanged(currentPosition, newPosition, isPrimary));
    }

    public void HandleEvent(Connected evt) => IsConnected = true;

    public void HandleEvent(Disconnected evt)
    {
        IsConnected = false;
        IsServerSessionStarted = false;
        IsServerSessionActive = false;
    }

    public void HandleEvent(ServerSessionStarted evt) => IsServerSessionStarted = true;

    public void HandleEvent(ServerSessionActivated evt) => IsServerSessionActive = true;

    public void HandleEvent(ServerSessionDeactivated evt) => IsServerSessionActive = false;

    public void HandleEvent(ServerSessionEnded evt)
    {
        IsServerSessionStarted = false;
        IsServerSessionActive = false;
    }

    partial void OpenToolWindows();

    partial void OpenDisplayWindows();

    partial void CloseDisplayWindows();

    public void Dispose()
    {
        if (mIsDisposed)
        {
            return;
        }

        mIsDisposed = true;
        mIsEnding = true;
        CloseDisplayWindows();
        EventBus.Unregister(this);
        GC.SuppressFinalize(this);
    }
}
