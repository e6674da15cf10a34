/*
 * Makes menus generically by type, with a dedicated method for the altitude limits menu.
 */
using Ninject;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

public interface IMenuFactory
{
    T CreateMenu<T>() where T : MenuBase;

    AltitudeLimitsMenu CreateAltitudeLimitsMenu();
}
