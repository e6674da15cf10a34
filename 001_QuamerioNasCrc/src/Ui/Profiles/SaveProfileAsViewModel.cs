/*
 * Backs the save-as dialog. ProfileName starts as the current session's profile name, and the save
 * command is enabled only while the name is not blank. When the command runs, it stamps that
 * profile with a new Guid id, the entered name and the current UTC time, saves it, shows a
 * notification, closes the view and publishes ProfileCreated.
 */
using PropertyChanged;
using System;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Windows;

namespace Quamerio.Nas.Crc.Ui.Profiles;

[AddINotifyPropertyChangedInterface]
public class SaveProfileAsViewModel : IViewCloser
{
    private readonly IProfileRepository mProfileRepository;
    private readonly ILayoutManager mLayoutManager;
    private readonly Profile mProfile;

    private string mProfileName = null!;
    private Action mCloseView = null!;
    private IRelayCommand mSaveProfileAsCommand = null!;

    public string ProfileName
    {
        get => mProfileName;
        set
        {
            // Ordinal comparison means only a real change, including a change of case alone,
            // triggers the command refresh.
            if (string.Equals(mProfileName, value, StringComparison.Ordinal))
            {
                return;
            }
            mProfileName = value;
            NotifyCanExecuteChanged();
        }
    }

    public Action CloseView
    {
        get => mCloseView;
        set
        {
            if (Equals(mCloseView, value))
            {
                return;
            }
            mCloseView = value;
        }
    }

    public IRelayCommand SaveProfileAsCommand
    {
        get => mSaveProfileAsCommand;
        set
        {
            if (Equals(mSaveProfileAsCommand, value))
            {
                return;
            }
            mSaveProfileAsCommand = value;
        }
    }

    public SaveProfileAsViewModel(
        IProfileRepository profileRepository,
        ISessionManager sessionManager,
        ILayoutManager layoutManager)
    {
        mProfileRepository = profileRepository;
        mProfile = sessionManager.CurrentSession.Profile;
        mLayoutManager = layoutManager;
        
        // The command must be created before ProfileName is assigned, because the setter calls
        // NotifyCanExecuteChanged on it. Reversing the two would dereference a null command.
        SaveProfileAsCommand = new RelayCommand(
            SaveProfileAs,
            () => !string.IsNullOrWhiteSpace(ProfileName));

        ProfileName = mProfile.Name;
    }

    private void SaveProfileAs()
    {
        // Repeats the CanExecute test, so an invocation with a blank name does nothing.
        if (string.IsNullOrWhiteSpace(ProfileName))
        {
            return;
        }

        // Make a new id & Save the new profile
        mProfile.Id = Guid.NewGuid().ToString();
        mProfile.Name = ProfileName;
        mProfile.LastUsedAt = DateTime.UtcNow;
        
        // Runs before Save, so whatever window settings it updates are in place when the profile
        // is written.
        mLayoutManager.UpdateAllWindowSettings();
        mProfileRepository.Save(mProfile);

        EventBus.Notify("New profile saved.");

        // CloseView may be unset, hence the null-conditional call. The view closes before
        // ProfileCreated is published.
        CloseView?.Invoke();
        EventBus.Publish(this, new ProfileCreated(mProfile, false));
    }

    private void NotifyCanExecuteChanged()
    {
        SaveProfileAsCommand.NotifyCanExecuteChanged();
    }
}
