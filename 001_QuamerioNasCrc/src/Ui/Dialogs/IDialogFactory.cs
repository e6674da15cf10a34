/*
 * Creates dialog instances, each method returning one dialog type built from the arguments given.
 * Ninject's factory extension, imported here, can implement such an interface by resolving the
 * return type and passing the arguments to its constructor by parameter name. The creators without
 * parameters need nothing from the caller, so whatever those dialogs depend on must come from the
 * container.
 */
namespace Quamerio.Nas.Crc.Ui.Dialogs;

using Ninject.Extensions.Factory;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Browser;
using Quamerio.Nas.Crc.Ui.Displays.Browser.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Stars;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Crc.Ui.Profiles;
using Quamerio.Nas.Crc.Ui.ToolWindows.VoiceSwitch;

public interface IDialogFactory
{
    public NewProfileDialog CreateNewProfileDialog();
    public ManageArtccsDialog CreateManageArtccsDialog();

    public AddDisplayDialog CreateAddDisplayDialog(DisplayWindowViewModel displayWindowViewModel);

    // Client session
    public HelpDialog CreateHelpDialog();
    public ConnectDialog CreateConnectDialog();
    public GeneralSettingsDialog CreateGeneralSettingsDialog();
    public ProfileSettingsDialog CreateProfileSettingsDialog();

    // Display settings
    public AsdexDisplaySettingsDialog CreateAsdexDisplaySettingsDialog(AsdexDisplaySettings displaySettings);
    public SaabSaidDisplaySettingsDialog CreateSaabSaidDisplaySettingsDialog(SaabSaidDisplaySettings displaySettings);
    public EramDisplaySettingsDialog CreateEramDisplaySettingsDialog(EramDisplaySettings displaySettings);
    /// <summary>
    /// Takes a StarsDisplayContext rather than settings, just as the Browser creator below takes a
    /// BrowserDisplayContext; the other display settings dialogs take their settings objects.
    /// </summary>
    public StarsDisplaySettingsDialog CreateStarsDisplaySettingsDialog(StarsDisplayContext displayContext);
    public TowerCabDisplaySettingsDialog CreateTowerCabDisplaySettingsDialog(TowerCabDisplaySettings displaySettings);
    public BrowserDisplaySettingsDialog CreateBrowserDisplaySettingsDialog(BrowserDisplayContext displayContext);

    public SaveProfileAsDialog CreateSaveProfileAsDialog();
    /// <summary>
    /// currentPositionId is nullable, so the dialog can be created when there is no current
    /// position.
    /// </summary>
    public ChangeActivePositionDialog CreateChangeActivePositionDialog(string facilityId, string? currentPositionId);

    public AddTransceiverSetDialog CreateAddTransceiverSetDialog(bool extendPrimaryFrequency);
}
