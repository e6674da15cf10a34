/*
 * Adds 40 consecutive filter buttons as two pages of 20 that share grid slots, and shows one page
 * on each Populate, chosen by AltIsHeld.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

public class GeomapMenu : MenuBase
{
    public GeomapMenu(EramDisplayContext displayContext, IButtonFactory buttonFactory) : base(displayContext, buttonFactory)
    {
        // Depends on ButtonType.Filter1 through Filter1+39 being consecutive enum values.
        for (var i = 0; i < 40; i++)
        {
            // Index i and index i+20 map to the same slot; for example, 3 and 23 both land at (0,
            // 3).
            AddButton((ButtonType)((int)ButtonType.Filter1 + i), i / 10 % 2 == 0 ? 0 : 1, i % 10);
        }
    }

    public override void Populate()
    {
        base.Populate();
        var i = 0;
        foreach (var button in AllButtons)
        {
            // With Alt up, buttons 0–19 are visible and 20–39 are hidden. With Alt held, the XOR
            // flips this and shows 20–39. The counter i is each button's position in AllButtons.
            button.Root.Visibility = (!mDisplayContext.AltIsHeld ^ i >= 20) ? Components.Visibility.Visible : Components.Visibility.Hidden;
            i += 1;
        }
    }
}
