/*
 * Opens the application's dialogs as modal windows. Each kind of dialog has its own static flag,
 * so a request for a dialog that is already open is ignored. Each Show method sets its flag,
 * builds the window through the dialog factory and awaits it against an owner window. The owner is
 * either passed in by the caller or is the session's primary display window. The flag is cleared
 * when the dialog closes. Because the flags are static, they are shared by every instance of this
 * service.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.Asdex;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Browser;
using Quamerio.Nas.Crc.Ui.Displays.Browser.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Stars;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Crc.Ui.ToolWindows.VoiceSwitch;

namespace Quamerio.Nas.Crc.Ui.Dialogs;

public class ClientSessionDialogService(IDialogFactory dialogFactory, ISessionManager sessionManager)
    : IClientSessionDialogService
{
    /// <summary>
    /// Each flag is set just before its dialog is opened and cleared once the awaited dialog
    /// returns.
    /// </summary>
    private static bool mHelpShown;
    private static bool mProfileSettingsShown;
    private static bool mDisplaySettingsShown;
    private static bool mGeneralSettingsShown;
    private static bool mConnectDialogShown;
    private static bool mSaveProfileAsShown;
    private static bool mShowAddDisplayWindowShown;
    private static bool mShowAddDisplayTabShown;
    private static bool mShowChangePositionShown;
    private static bool mAddTransceiverSetDialogShown;

    /// <summary>
    /// Declared async void, so callers cannot wait for the dialog to close. The flag is what
    /// prevents a second copy from opening.
    /// </summary>
    public async void ShowHelpDialog()
    {
        if (mHelpShown)
        {
            return;
        }

        mHelpShown = true;

        var dialog = dialogFactory.CreateHelpDialog();
        // The cast requires the primary display window to implement IDialogOwner. The ! only
        // silences the nullable warning.
        await ShowDialog(dialog, (IDialogOwner)sessionManager.CurrentSession.PrimaryDisplayWindow!);

        mHelpShown = false;
    }

    public async void ShowConnectDialog()
    {
        if (mConnectDialogShown)
        {
            return;
        }

        mConnectDialogShown = true;

        var dialog = dialogFactory.CreateConnectDialog();
        await ShowDialog(dialog, (IDialogOwner)sessionManager.CurrentSession.PrimaryDisplayWindow!);

        mConnectDialogShown = false;
    }

    /// <summary>
    /// Unlike most of its siblings, this returns a Task, so a caller can await the dialog closing.
    /// </summary>
    public async Task ShowGeneralSettingsDialog()
    {
        if (mGeneralSettingsShown)
        {
            return;
        }

        mGeneralSettingsShown = true;

        var dialog = dialogFactory.CreateGeneralSettingsDialog();
        await ShowDialog(dialog, (IDialogOwner)sessionManager.CurrentSession.PrimaryDisplayWindow!);

        mGeneralSettingsShown = false;
    }

    public async void ShowProfileSettingsDialog()
    {
        if (mProfileSettingsShown)
        {
            return;
        }

        mProfileSettingsShown = true;

        var dialog = dialogFactory.CreateProfileSettingsDialog();
        await ShowDialog(dialog, (IDialogOwner)sessionManager.CurrentSession.PrimaryDisplayWindow!);

        mProfileSettingsShown = false;
    }

    public async void ShowSaveProfileAsDialog()
    {
        if (mSaveProfileAsShown)
        {
            return;
        }

        mSaveProfileAsShown = true;

        var dialog = dialogFactory.CreateSaveProfileAsDialog();
        await ShowDialog(dialog, (IDialogOwner)sessionManager.CurrentSession.PrimaryDisplayWindow!);

        mSaveProfileAsShown = false;
    }

    /// <summary>
    /// One flag covers all displays, so only one display settings dialog can be open at a time,
    /// whichever display asked for it. The owner comes from the caller.
    /// </summary>
    public async void ShowDisplaySettingsDialog(IDisplayViewModel displayViewModel, IDialogOwner dialogOwner)
    {
        if (mDisplaySettingsShown)
        {
            return;
        }

        mDisplaySettingsShown = true;

        // The STARS and browser branches pass the view model's DisplayContext and cast the view
        // model to its concrete type, which throws if the two do not match. Any other settings
        // type throws NotSupportedException.
        Window dialog = displayViewModel.BaseSettings switch
        {
            AsdexDisplaySettings settings => dialogFactory.CreateAsdexDisplaySettingsDialog(settings),
            SaabSaidDisplaySettings settings => dialogFactory.CreateSaabSaidDisplaySettingsDialog(settings),
            EramDisplaySettings settings => dialogFactory.CreateEramDisplaySettingsDialog(settings),
            StarsDisplaySettings => dialogFactory.CreateStarsDisplaySettingsDialog(((StarsDisplayViewModel)displayViewModel).DisplayContext),
            TowerCabDisplaySettings settings => dialogFactory.CreateTowerCabDisplaySettingsDialog(settings),
            BrowserDisplaySettings => dialogFactory.CreateBrowserDisplaySettingsDialog(((BrowserDisplayViewModel)displayViewModel).DisplayContext),
            _ => throw new NotSupportedException("Unsupported display type.")
        };

        await ShowDialog(dialog, dialogOwner);

        mDisplaySettingsShown = false;
    }

    public async void ShowAddDisplayWindowDialog()
    {
        if (mShowAddDisplayWindowShown)
        {
            return;
        }

        mShowAddDisplayWindowShown = true;

        // Passes null, whereas ShowAddDisplayTabDialog passes the target DisplayWindowViewModel to
        // the same factory method.
        var dialog = dialogFactory.CreateAddDisplayDialog(null);
        await ShowDialog(dialog, (IDialogOwner)sessionManager.CurrentSession.PrimaryDisplayWindow!);

        mShowAddDisplayWindowShown = false;
    }

    /// <summary>
    /// Uses a separate flag from the window variant, so the two add-display dialogs can be open at
    /// the same time.
    /// </summary>
    public async void ShowAddDisplayTabDialog(DisplayWindowViewModel displayWindowViewModel, IDialogOwner dialogOwner)
    {
        if (mShowAddDisplayTabShown)
        {
            return;
        }

        mShowAddDisplayTabShown = true;

        var dialog = dialogFactory.CreateAddDisplayDialog(displayWindowViewModel);
        await ShowDialog(dialog, dialogOwner);

        mShowAddDisplayTabShown = false;
    }

    public async void ShowChangeActivePositionDialog(string facilityId, string currentPositionId, IDialogOwner dialogOwner)
    {
        if (mShowChangePositionShown)
        {
            return;
        }

        mShowChangePositionShown = true;

        var dialog = dialogFactory.CreateChangeActivePositionDialog(facilityId, currentPositionId);
        await ShowDialog(dialog, dialogOwner);

        mShowChangePositionShown = false;
    }

    public async void ShowAddTransceiverSetDialog(bool extendPrimaryFrequency, IDialogOwner dialogOwner)
    {
        if (mAddTransceiverSetDialogShown)
        {
            return;
        }

        mAddTransceiverSetDialogShown = true;

        var dialog = dialogFactory.CreateAddTransceiverSetDialog(extendPrimaryFrequency);
        // Keeps the dialog above all other windows, not only above its owner.
        dialog.Topmost = true;
        await ShowDialog(dialog, dialogOwner);

        mAddTransceiverSetDialogShown = false;
    }

    /// <summary>
    /// Casts the owner to Window, so every IDialogOwner passed in must be an Avalonia Window, or
    /// the cast throws InvalidCastException.
    /// </summary>
    private static async Task ShowDialog(Window dialog, IDialogOwner dialogOwner)
    {
        await dialog.ShowDialog((Window)dialogOwner);
    }
}
