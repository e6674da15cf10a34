/*
 * Opens the dialogs used during a client session. ShowGeneralSettingsDialog is the only one that
 * returns a Task; the others return nothing. The methods tied to a display, a position or a
 * transceiver set also take an IDialogOwner.
 */
namespace Quamerio.Nas.Crc.Ui.Dialogs;

using System.Threading.Tasks;
using Quamerio.Nas.Crc.Ui.Displays;

public interface IClientSessionDialogService
{
    public void ShowHelpDialog();
    public void ShowConnectDialog();
    public Task ShowGeneralSettingsDialog();
    public void ShowProfileSettingsDialog();
    public void ShowSaveProfileAsDialog();

    public void ShowDisplaySettingsDialog(IDisplayViewModel displayViewModel, IDialogOwner dialogOwner);
    public void ShowAddDisplayWindowDialog();
    public void ShowAddDisplayTabDialog(DisplayWindowViewModel displayWindowViewModel, IDialogOwner dialogOwner);
    public void ShowChangeActivePositionDialog(string facilityId, string? currentPositionId, IDialogOwner dialogOwner);
    public void ShowAddTransceiverSetDialog(bool extendPrimaryFrequency, IDialogOwner dialogOwner);
}
