/*
 * Has one creation method per button class, each taking a sub-level and an optional tearoff that
 * defaults to null. Six of the seven also take the ButtonType; CreateVectorLengthButton takes
 * none. CreateMenuButton alone takes isSecondRow, and there it has no default, so callers must
 * always pass it.
 */
using Ninject;
using Ninject.Parameters;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

public interface IButtonSubFactory
{
    CommandButton CreateCommandButton(ButtonType type, int subLevel, TearoffBase tearoff = null);
    IncDecButton CreateIncDecButton(ButtonType type, int subLevel, TearoffBase tearoff = null);
    MenuButton CreateMenuButton(ButtonType type, int subLevel, bool isSecondRow, TearoffBase tearoff = null);
    PressHoldButton CreatePressHoldButton(ButtonType type, int subLevel, TearoffBase tearoff = null);
    ToggleButton CreateToggleButton(ButtonType type, int subLevel, TearoffBase tearoff = null);
    MapFilterButton CreateMapFilterButton(ButtonType type, int subLevel, TearoffBase tearoff = null);
    VectorLengthButton CreateVectorLengthButton(int subLevel, TearoffBase tearoff = null);
}
