/*
 * Lays out five weather buttons at sub level 2, two in row 0 and three in row 1.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

public class WeatherMenu : MenuBase
{
    protected override int SubLevel => 2;

    public WeatherMenu(EramDisplayContext displayContext, IButtonFactory buttonFactory)
        : base(displayContext, buttonFactory)
    {
        // Row 0 is filled before row 1, so the Buttons list follows row order rather than column
        // order.
        AddButton(ButtonType.NexradStrata, 0, 0);
        AddButton(ButtonType.NexradIntensity, 0, 1);

        AddButton(ButtonType.LowIntensityWeather, 1, 0);
        AddButton(ButtonType.MediumIntensityWeather, 1, 1);
        AddButton(ButtonType.HighIntensityWeather, 1, 2);
    }
}
