/*
 * Presents the saved profiles as a bindable list and turns user commands into repository and
 * session actions. Initialize loads every profile from the repository into Profiles and picks a
 * starting selection. Each create, copy, import, rename or delete first goes through the
 * repository and then updates the in-memory list, so the two stay in step. The view model
 * registers with the event bus when it is built, so HandleEvent can add profiles created
 * elsewhere, and Dispose unregisters it. Exceptions from export and import are logged and shown to
 * the user as a message.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Dialogs;
using PropertyChanged;

namespace Quamerio.Nas.Crc.Ui.Profiles
{
    /// <summary>
    /// The attribute comes from the PropertyChanged library, which adds change notification to
    /// properties at build time; SelectedProfile also raises its own event through
    /// OnPropertyChanged.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class ProfileListViewModel : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Makes Dispose idempotent, so EventBus.Unregister runs at most once.
        /// </summary>
        private bool mIsDisposed = false;

        private readonly IProfileRepository mProfileRepository;
        private readonly IGlobalDialogService mDialogService;
        private readonly ISessionManager mSessionManager;

        public event PropertyChangedEventHandler? PropertyChanged;

        public string Title { get; }
        /// <summary>
        /// Mirrors the repository's profiles; each command changes the repository first and then
        /// adds or removes the matching entry here.
        /// </summary>
        public ObservableCollection<ProfileViewModel> Profiles { get; } = new();

        public ProfileViewModel? SelectedProfile
        {
            get => _SelectedProfile;
            set
            {
                // Uses the static object.Equals, so null on either side is handled and setting the
                // same value raises no PropertyChanged event.
                if (Equals(_SelectedProfile, value))
                {
                    return;
                }

                _SelectedProfile = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedProfile)));
            }
        }
        private ProfileViewModel? _SelectedProfile = null;

        public IAsyncCommand InitializeCommand { get; }
        public IRelayCommand ShowNewProfileDialogCommand { get; }
        public IRelayCommand ShowManageArtccsDialogCommand { get; }
        public IAsyncCommand<ProfileViewModel> StartClientSessionCommand { get; }
        public IRelayCommand<ProfileViewModel> ToggleRenameModeCommand { get; }
        public IRelayCommand<ProfileViewModel> CancelRenameModeCommand { get; }
        public IRelayCommand<ProfileViewModel> RenameProfileCommand { get; }
        public IAsyncCommand<ProfileViewModel> CopyProfileCommand { get; }
        public IRelayCommand<object> ExportProfileCommand { get; }
        public IAsyncCommand<object> ImportProfileCommand { get; }
        public IRelayCommand<ProfileViewModel> DeleteProfileCommand { get; }
        public IAsyncCommand LaunchSelectedProfileCommand { get; }
        public IRelayCommand RenameSelectedProfileCommand { get; }
        public IRelayCommand DeleteSelectedProfileCommand { get; }

        public ProfileListViewModel(IProfileRepository profileRepository, IGlobalDialogService dialogService, ISessionManager sessionManager)
        {
            mProfileRepository = profileRepository;
            mDialogService = dialogService;
            mSessionManager = sessionManager;

            Title = "CRC Profiles";
            InitializeCommand = new AsyncCommand(Initialize);
            ShowNewProfileDialogCommand = new RelayCommand(mDialogService.ShowNewProfileDialog);
            ShowManageArtccsDialogCommand = new RelayCommand(mDialogService.ShowManageArtccsDialog);
            // The command receives the row's view model but starts the session with the underlying
            // Profile.
            StartClientSessionCommand = new AsyncCommand<ProfileViewModel>((pvm) => StartClientSession(pvm.Profile));
            ToggleRenameModeCommand = new RelayCommand<ProfileViewModel>(ToggleRenameMode);
            CancelRenameModeCommand = new RelayCommand<ProfileViewModel>(CancelRenameMode);
            // The can-execute predicate keeps rename disabled while the draft name is empty or
            // only whitespace, such as "  ".
            RenameProfileCommand = new RelayCommand<ProfileViewModel>(RenameProfile, pvm => !string.IsNullOrWhiteSpace(pvm.NewName));
            CopyProfileCommand = new AsyncCommand<ProfileViewModel>(CopyProfile);
            ExportProfileCommand = new RelayCommand<object>(ExportProfile);
            ImportProfileCommand = new AsyncCommand<object>(ImportProfile);
            DeleteProfileCommand = new RelayCommand<ProfileViewModel>(DeleteProfile);
            LaunchSelectedProfileCommand = new AsyncCommand(LaunchSelectedProfile);
            RenameSelectedProfileCommand = new RelayCommand(RenameSelectedProfile);
            DeleteSelectedProfileCommand = new RelayCommand(DeleteSelectedProfile);
            // From this point the bus can deliver ProfileCreated events to HandleEvent until
            // Dispose unregisters this instance.
            EventBus.Register(this);
        }

        [SuppressMessage("Style", "VSTHRD100:Avoid async void methods", Justification = "Event receiver")]
        public async void HandleEvent(ProfileCreated evt)
        {
            Profiles.Add(new ProfileViewModel(evt.Profile));
            if (evt.Launch)
            {
                // First cannot fail to match here, because the profile with this Id was added just
                // above.
                SelectedProfile = Profiles.First(p => p.Profile.Id == evt.Profile.Id);
                await StartClientSession(evt.Profile);
            }

            UpdateJumpList();
        }

        private async Task Initialize()
        {
            // Profiles are appended in the order LoadAll returns them.
            var profiles = await mProfileRepository.LoadAll();
            foreach (var p in profiles)
            {
                Profiles.Add(new ProfileViewModel(p));
            }

            // Picks the default profile used most recently: with two defaults last used at T1 <
            // T2, the one at T2 is selected.
            SelectedProfile = Profiles
                .Where(p => p.Profile.IsDefault)
                .OrderByDescending(p => p.Profile.LastUsedAt)
                .FirstOrDefault();
            
            // When there is no default the first loaded profile is used; an empty list leaves the
            // selection null.
            if (SelectedProfile == null && Profiles.Any())
            {
                SelectedProfile = Profiles[0];
            }

            UpdateJumpList();
        }

        public void UpdateJumpList()
        {

        }

        [SuppressMessage("Style", "VSTHRD200:Use \"Async\" suffix for async methods", Justification = "Command handler")]
        private async Task StartClientSession(Profile profile)
        {
            await mSessionManager.StartSession(profile);
            UpdateJumpList();
        }

        private void ToggleRenameMode(ProfileViewModel profile)
        {
            // Pressing toggle on a row that is already being edited discards the draft instead of
            // reopening the editor.
            if (profile.InRenameMode) { CancelRenameMode(profile); return; }
            EnterRenameMode(profile);
        }

        private void EnterRenameMode(ProfileViewModel profile)
        {
            // Takes every row out of rename mode, so at most one row is ever in rename mode.
            foreach (ProfileViewModel p in Profiles)
            {
                p.InRenameMode = false;
                profile.NewName = "";
            }

            // Seeds the editor with the current name so the user starts from the existing text.
            profile.NewName = profile.Name;
            profile.InRenameMode = true;
        }

        private void CancelRenameMode(ProfileViewModel profile)
        {
            profile.NewName = "";
            profile.InRenameMode = false;
        }

        private void RenameProfile(ProfileViewModel profile)
        {
            // Repeats the can-execute check, because RenameSelectedProfile and direct calls do not
            // go through the command predicate.
            if (string.IsNullOrWhiteSpace(profile.NewName)) { return; }
            // Updates both the view model and the domain Profile before persisting, so the UI and
            // the repository agree on the new name.
            profile.Name = profile.NewName;
            profile.Profile.Name = profile.Name;
            mProfileRepository.Rename(profile.Profile.Id, profile.Name);
            profile.InRenameMode = false;
            // Tells other subscribers on the bus that a profile name has changed.
            EventBus.Publish(this, ProfileRenamed.Instance);
            UpdateJumpList();
        }

        private async Task CopyProfile(ProfileViewModel profile)
        {
            // The repository creates the copy; it is appended at the end and the selection does
            // not change.
            Profile p = await mProfileRepository.Copy(profile.Profile);
            Profiles.Add(new ProfileViewModel(p));
            UpdateJumpList();
        }

        private async void ExportProfile(object? sender)
        {
            // Exports the current selection; the command parameter is only passed on to the save
            // dialog as its owner.
            ProfileViewModel profile = SelectedProfile!;
            if (profile == null) { return; }
            string? path = await mDialogService.ShowExportProfileDialog(sender, profile.Name);
            // A null path means the user cancelled the dialog.
            if (path == null) { return; }

            try
            {
                mProfileRepository.Export(profile.Profile, path);
                FileInfo finfo = new FileInfo(path);
                // FileInfo.Name reduces the path to the file name, so "C:\x\a.json" is shown as
                // "a.json".
                mDialogService.ShowMessage("Success", $"Exported profile to {finfo.Name}", false);
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "Failed to export profile");
                mDialogService.ShowMessage("Error", $"Failed to export profile", isError: true);
            }
        }

        private async Task ImportProfile(object? sender)
        {
            string? path = await mDialogService.ShowImportProfileDialog(sender);
            // A null path means the user cancelled; otherwise any failure during import is caught,
            // and its message is added to the error text.
            if (path == null) { return; }

            try
            {
                Profile profile = await mProfileRepository.Import(path);
                Profiles.Add(new ProfileViewModel(profile));
                UpdateJumpList();
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "Failed to import profile");
                mDialogService.ShowMessage("Error", $"Failed to import profile: {e.Message}", isError: true);
            }
        }

        private void DeleteProfile(ProfileViewModel profile)
        {
            // Nothing is changed unless the user confirms.
            if (!mDialogService.Confirm($"Are you sure you want to delete profile \"{profile.Name}\"?")) { return; }
            // The selection is cleared before the row is removed, so SelectedProfile never refers
            // to a row that is no longer in the list.
            if (profile == SelectedProfile) { SelectedProfile = null; }
            // The repository delete runs before the list removal, so if it throws, the row stays
            // listed.
            mProfileRepository.Delete(profile.Profile);
            Profiles.Remove(profile);
            UpdateJumpList();
        }

        private async Task LaunchSelectedProfile()
        {
            // With no selection only the jump list update runs.
            if (SelectedProfile != null)
            {
                await StartClientSession(SelectedProfile.Profile);
            }
            UpdateJumpList();
        }

        private void RenameSelectedProfile()
        {
            if (SelectedProfile != null)
            {
                EnterRenameMode(SelectedProfile);
            }
            UpdateJumpList();
        }

        private void DeleteSelectedProfile()
        {
            if (SelectedProfile != null)
            {
                DeleteProfile(SelectedProfile);
            }
            UpdateJumpList();
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The ?. operator skips the call when nobody has subscribed.
            PropertyChanged?.Invoke(this, eventArgs);
        }

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            if (!mIsDisposed)
            {
                // Unregisters only on an explicit Dispose; in both cases the instance is marked as
                // disposed so later calls do nothing.
                if (disposing)
                {
                    EventBus.Unregister(this);
                }

                mIsDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
