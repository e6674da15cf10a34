using System.ComponentModel;
using System.Runtime.CompilerServices;
using Quamerio.Nas.Crc.Profiles;

namespace Quamerio.Nas.Crc.Ui.Profiles;

/// <summary>
/// Profile ViewModel.
/// </summary>
public class ProfileViewModel : INotifyPropertyChanged
{
    private string name;
    private string newName;
    private bool inRenameMode;

    /// <summary>
    /// Initializes a new instance of the <see cref="ProfileViewModel"/> class.
    /// </summary>
    /// <param name="profile">Profile represented by this ViewModel.</param>
    public ProfileViewModel(Profile profile)
    {
        // Assigned first because the next two lines read Profile.Name.
        Profile = profile;

        // Both start from the profile's name; neither setter writes back to Profile.
        Name = Profile.Name;
        NewName = Profile.Name;
    }

    /// <inheritdoc/>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Gets the profile.
    /// </summary>
    public Profile Profile { get; }

    /// <inheritdoc cref="Profile.Name"/>
    public string Name
    {
        get => name;
        set
        {
            // Ordinal comparison, so a case-only edit such as "abc" to "Abc" still counts as a
            // change; two nulls compare equal.
            if (string.Equals(name, value, StringComparison.Ordinal))
            {
                return;
            }

            name = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the name to display during renaming.
    /// </summary>
    public string NewName
    {
        get => newName;
        set
        {
            if (string.Equals(newName, value, StringComparison.Ordinal))
            {
                return;
            }

            newName = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this profile is currently in rename mode.
    /// </summary>
    public bool InRenameMode
    {
        get => inRenameMode;
        set
        {
            if (inRenameMode == value)
            {
                return;
            }

            inRenameMode = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Raises the <see cref="PropertyChanged"/> event.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
