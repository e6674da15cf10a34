/*
 * Creates the view model for each display kind, one method per kind: Eram, Stars, Asdex, SaabSaid,
 * TowerCab and Browser. Each method takes that kind's settings object. Ninject's factory
 * extension, imported here, can implement such an interface by resolving the return type and
 * passing the settings to its constructor by parameter name. Unlike IDialogFactory, the Stars and
 * Browser methods here take settings, not a display context.
 */
namespace Quamerio.Nas.Crc.Ui.Displays;

using Ninject.Extensions.Factory;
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

/// <summary>
/// Provides the ability to create new display view models.
/// </summary>
public interface IDisplayViewModelFactory
{
    public EramDisplayViewModel CreateEramDisplayViewModel(EramDisplaySettings displaySettings);
    public StarsDisplayViewModel CreateStarsDisplayViewModel(StarsDisplaySettings displaySettings);
    public AsdexDisplayViewModel CreateAsdexDisplayViewModel(AsdexDisplaySettings displaySettings);
    public SaabSaidDisplayViewModel CreateSaabSaidDisplayViewModel(SaabSaidDisplaySettings displaySettings);
    public TowerCabDisplayViewModel CreateTowerCabDisplayViewModel(TowerCabDisplaySettings displaySettings);
    public BrowserDisplayViewModel CreateBrowserDisplayViewModel(BrowserDisplaySettings displaySettings);
}
