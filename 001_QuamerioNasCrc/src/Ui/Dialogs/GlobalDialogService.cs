/*
 * Shows the application's message boxes, confirmations, profile dialogs and file pickers, and
 * hands each result back to the caller. Message boxes open over the given owner window, or over
 * the application's main window when no owner is passed. The Cancellable, Confirm and Suppressable
 * variants block their caller by running a nested UI dispatcher loop until the box closes, then
 * read the answer from the view model. The manage-ARTCCs dialog temporarily takes over as main
 * window, and the window it replaced is kept in a field until the dialog's Closed handler puts it
 * back.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using AvaloniaExtensions;
using Quamerio.Nas.Crc.Ui.Controls;
using Quamerio.Nas.Crc.Ui.Profiles;
using Quamerio.Nas.Crc.Ui.ViewModels;

namespace Quamerio.Nas.Crc.Ui.Dialogs;

public class GlobalDialogService(IDialogFactory dialogFactory) : IGlobalDialogService
{
    private readonly IDialogFactory mDialogFactory = dialogFactory;
    /// <summary>
    /// Holds the main window that was replaced while the manage-ARTCCs dialog is open; it is null
    /// at all other times.
    /// </summary>
    private Window mManageArtccMainWindow;

    /// <inheritdoc cref="IGlobalDialogService.ShowMessage"/>
    public void ShowMessage(string caption, string message, bool isError, IDialogOwner owner = null)
    {
        CrcMessageBox box = new(new CrcMessageBoxViewModel
        {
            Type = isError ? CrcMessageBoxType.Error : CrcMessageBoxType.Message,
            Caption = caption,
            Message = message
        });
        // The owner is cast to Window, so a non-null owner must be a Window. The returned task is
        // not awaited, so this method returns while the box is still open.
        Window mainWindow = (Window)owner ?? Avalonia.Application.Current?.MainWindow();
        box.ShowDialog(mainWindow);
    }

    /// <inheritdoc cref="IGlobalDialogService.ShowCancellableMessage" />
    public bool ShowCancellableMessage(string caption, string message, bool isError, IDialogOwner owner = null)
    {
        CrcMessageBoxViewModel vm = new()
        {
            Type = isError ? CrcMessageBoxType.Error : CrcMessageBoxType.Message,
            IsCancellable = true,
            Caption = caption,
            Message = message
        };
        CrcMessageBox box = new(vm);
        Window mainWindow = (Window)owner ?? Avalonia.Application.Current?.MainWindow();
        using CancellationTokenSource cancellationSource = new();

        // The continuation runs on the calling thread's synchronization context once the box
        // closes. Cancelling the token ends the nested loop below. This needs a current
        // synchronization context, so callers must be on the UI thread.
        box.ShowDialog(mainWindow).ContinueWith(t =>
        {
            cancellationSource.Cancel();
        }, TaskScheduler.FromCurrentSynchronizationContext());

        // Pumps UI messages on this thread until the token is cancelled, so the caller blocks
        // without freezing the UI.
        Dispatcher.UIThread.MainLoop(cancellationSource.Token);

        // Any close other than Ok, such as cancelling or closing the window, returns false.
        return vm.Result == CrcMessageBoxResult.Ok;
    }

    public bool Confirm(string prompt, bool defaultYes = false, IDialogOwner owner = null)
    {
        CrcMessageBoxViewModel vm = new()
        {
            Type = CrcMessageBoxType.Confirm,
            DefaultYes = defaultYes,
            Caption = "Confirm",
            Message = prompt
        };
        CrcMessageBox box = new(vm);
        Window mainWindow = (Window)owner ?? Avalonia.Application.Current?.MainWindow();
        using CancellationTokenSource cancellationSource = new();

        box.ShowDialog(mainWindow).ContinueWith(t =>
        {
            cancellationSource.Cancel();
        }, TaskScheduler.FromCurrentSynchronizationContext());

        Dispatcher.UIThread.MainLoop(cancellationSource.Token);
        // Only an explicit Yes returns true. For example, closing the box from its title bar
        // leaves Result not equal to Yes, so the method returns false.
        return vm.Result == CrcMessageBoxResult.Yes;
    }

    public bool SuppressableConfirm(string prompt, out bool suppressed, bool defaultYes = false, IDialogOwner owner = null)
    {
        CrcMessageBoxViewModel vm = new()
        {
            Type = CrcMessageBoxType.Confirm,
            IsSuppressable = true,
            DefaultYes = defaultYes,
            Caption = "Confirm",
            Message = prompt
        };
        CrcMessageBox box = new(vm);
        Window mainWindow = (Window)owner ?? Avalonia.Application.Current?.MainWindow();
        using CancellationTokenSource cancellationSource = new();

        box.ShowDialog(mainWindow).ContinueWith(t =>
        {
            cancellationSource.Cancel();
        }, TaskScheduler.FromCurrentSynchronizationContext());

        Dispatcher.UIThread.MainLoop(cancellationSource.Token);

        // The suppressed flag is reported separately from the answer, so a caller can record it
        // whether the user chose Yes or No.
        suppressed = vm.IsSuppressed;
        return vm.Result == CrcMessageBoxResult.Yes;
    }

    /// <inheritdoc cref="IGlobalDialogService.ShowNewProfileDialog" />
    public void ShowNewProfileDialog()
    {
        NewProfileDialog dialog = mDialogFactory.CreateNewProfileDialog();
        Window mainWindow = Avalonia.Application.Current?.MainWindow();
        dialog.ShowDialog(mainWindow);
    }

    /// <inheritdoc cref="IGlobalDialogService.ShowManageArtccsDialog" />
    public void ShowManageArtccsDialog()
    {
        ManageArtccsDialog dialog = mDialogFactory.CreateManageArtccsDialog();
        mManageArtccMainWindow = Avalonia.Application.Current?.MainWindow();
        dialog.Closed += ManageArtccsDialog_Closed;
        // Makes the dialog the main window while it is open. It is shown modelessly, so this
        // method returns at once.
        Avalonia.Application.Current?.MainWindow(dialog);
        dialog.Show();
    }

    /// <summary>
    /// Unsubscribes first so the handler can't stay attached to a closed dialog, then restores the
    /// saved window and clears the field.
    /// </summary>
    public void ManageArtccsDialog_Closed(object sender, System.EventArgs e)
    {
        ((ManageArtccsDialog)sender).Closed -= ManageArtccsDialog_Closed;
        // restore the main window
        Avalonia.Application.Current?.MainWindow(mManageArtccMainWindow);
        mManageArtccMainWindow = null;
    }

    public async Task<string> ShowImportProfileDialog(object sender)
    {
        TopLevel toplevel = TopLevel.GetTopLevel((Visual)sender);

        FilePickerFileType profileType = new("CRC Profile")
        {
            Patterns = new List<string>
            {
                "*.crcprofile"
            }
        };

        IReadOnlyList<IStorageFile> results = await toplevel.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = "Import Profile",
            AllowMultiple = false,
            FileTypeFilter = new List<FilePickerFileType>
            {
                profileType
            }
        });

        // Returns null when the picker is cancelled, and an empty string when the chosen file has
        // no local file-system path.
        if (results.Count > 0)
        {
            return results[0].TryGetLocalPath() ?? string.Empty;
        }
        return null;
    }

    public async Task<string> ShowExportProfileDialog(object sender, string profileName)
    {
        TopLevel toplevel = TopLevel.GetTopLevel((Visual)sender);

        FilePickerFileType profileType = new("CRC Profile")
        {
            Patterns = new List<string>
            {
                "*.crcprofile"
            }
        };

        // When no top level is found for the sender, or the user cancels the save picker, the
        // method returns null without showing a path.
        if (toplevel != null)
        {
            IStorageFile result = await toplevel.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = "Export Profile",
                DefaultExtension = ".crcprofile",
                SuggestedFileName = profileName + ".crcprofile"
            });

            if (result != null)
            {
                return result.TryGetLocalPath() ?? string.Empty;
            }
        }

        return null;
    }
}
