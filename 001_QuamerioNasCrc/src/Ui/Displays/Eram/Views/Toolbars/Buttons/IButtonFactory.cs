/*
 * Single entry point that makes a toolbar button from its type and sub-level.
 */
using Ninject;
using Ninject.Parameters;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

public interface IButtonFactory
{
    ButtonBase Create(ButtonType type, int subLevel, bool isSecondRow = false, TearoffBase tearoff = null);
}
