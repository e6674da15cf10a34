/*
 * Confirm, SuppressableConfirm and ShowCancellableMessage return their answer as a bool
 * synchronously, each with an optional owner. The profile import and export dialogs instead return
 * a Task whose string result is nullable.
 */
namespace Quamerio.Nas.Crc.Ui.Dialogs;

using System.Threading.Tasks;

/// <summary>
/// Provides methods to show dialogs at a global scope, usually for simple messages.
/// </summary>
public interface IGlobalDialogService
{
    public void ShowMessage(string caption, string message, bool isError, IDialogOwner? owner = null);
    public bool ShowCancellableMessage(string caption, string message, bool isError, IDialogOwner? owner = null);
    public bool Confirm(string prompt, bool defaultYes = false, IDialogOwner? owner = null);
    /// <summary>
    /// The out parameter reports a second flag alongside the bool result.
    /// </summary>
    public bool SuppressableConfirm(string prompt, out bool suppressed, bool defaultYes = false, IDialogOwner? owner = null);
    public void ShowNewProfileDialog();
    public void ShowManageArtccsDialog();
    public Task<string?> ShowImportProfileDialog(object sender);
    public Task<string?> ShowExportProfileDialog(object sender, string profileName);
}
