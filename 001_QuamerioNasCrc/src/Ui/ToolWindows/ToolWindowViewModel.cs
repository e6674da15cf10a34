/*
 * Abstract base view model for tool windows that adds overridable minimum sizes and passes all
 * injected services unchanged to the window view model base.
 */
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Windows;

namespace Quamerio.Nas.Crc.Ui.ToolWindows;

public abstract class ToolWindowViewModel : WindowViewModel
{
    /// <summary>
    /// Both minimums default to 50, and derived windows can override either one to change it.
    /// </summary>
    public virtual double MinWidth { get; } = 50;
    public virtual double MinHeight { get; } = 50;

    /// <summary>
    /// Only derived classes can construct it, and it does no setup beyond the base constructor.
    /// </summary>
    protected ToolWindowViewModel(ISessionManager sessionManager, GeneralSettings generalSettings,
                                  IGlobalDialogService globalDialogService,
                                  IClientSessionDialogService clientSessionDialogService, ICommandBus commandBus,
                                  INetworkClient networkClient, IProfileRepository profileRepository,
                                  ILayoutManager layoutManager) : base(sessionManager, generalSettings, globalDialogService, clientSessionDialogService,
        commandBus, networkClient, profileRepository, layoutManager)
    {
    }
}
