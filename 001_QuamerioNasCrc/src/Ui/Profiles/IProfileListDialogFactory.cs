/*
 * One method returns a ProfileListDialog and takes no arguments.
 */
namespace Quamerio.Nas.Crc.Ui.Profiles;

public interface IProfileListDialogFactory
{
    ProfileListDialog CreateProfileListDialog();
}
