/*
 * Turns a ButtonType into a concrete toolbar button by choosing which method of an injected
 * sub-factory to call; it builds nothing itself. Create tests the enum range predicates from
 * ButtonTypeExtensions before its explicit switch, so membership in a range wins over any arm
 * listed later. Types that match neither a range nor an arm become toggle buttons.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

public class ButtonFactory : IButtonFactory
{
    /// <summary>
    /// Set once in the constructor and shared by every Create call, so each button comes from this
    /// one sub-factory.
    /// </summary>
    private readonly IButtonSubFactory mSubFactory; //Yes, I created a Sub-Factory... work with me

    public ButtonFactory(IButtonSubFactory subFactory)
    {
        mSubFactory = subFactory;
    }

    /// <summary>
    /// Only menu buttons receive isSecondRow, and VectorLength is the one call that passes no type.
    /// The tearoff, which may be null, is handed unchanged to whichever sub-factory method is
    /// chosen.
    /// </summary>
    public ButtonBase Create(ButtonType type, int subLevel, bool isSecondRow = false, TearoffBase? tearoff = null)
    {
        // Brightness, brightness modifier and font size types all share the increment/decrement
        // button. Because this check runs first, a type in one of these ranges never reaches the
        // switch, even if an arm for it were added below.
        if (type.IsBrightness() || type.IsBrightnessModifier() || type.IsFontSize())
        {
            return mSubFactory.CreateIncDecButton(type, subLevel, tearoff);
        }

        // Covers Filter1 through Filter40, checked before the switch so none of them falls to the
        // toggle default.
        if (type.IsMapFilter())
        {
            return mSubFactory.CreateMapFilterButton(type, subLevel, tearoff);
        }

        // The default arm means a new ButtonType with no arm here becomes a toggle button without
        // any error. NexradStrata, NexradIntensity, AudioVolume, CursorSize, CursorSpeed,
        // HistoryFilter and FdbLeaderLength reach increment/decrement buttons by name rather than
        // by range, and the four override types become press-and-hold buttons.
        return type switch
        {
            ButtonType.AnnotationMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.AtcToolsMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.BrightnessMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.CheckListsMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.CategoryMenus => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.CursorMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.DbFieldsMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.DeleteTearoff => mSubFactory.CreateCommandButton(type, subLevel, tearoff),
            ButtonType.FontSizeMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.GeomapMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.PrefsetMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.RadarFilterMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.SdSettingMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.ViewsMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.WeatherMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.NexradStrata => mSubFactory.CreateIncDecButton(type, subLevel, tearoff),
            ButtonType.NexradIntensity => mSubFactory.CreateIncDecButton(type, subLevel, tearoff),
            ButtonType.AudioVolume => mSubFactory.CreateIncDecButton(type, subLevel, tearoff),
            ButtonType.CursorSize => mSubFactory.CreateIncDecButton(type, subLevel, tearoff),
            ButtonType.CursorSpeed => mSubFactory.CreateIncDecButton(type, subLevel, tearoff),
            ButtonType.MapBrightnessMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.CpdlcBrightnessMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.HistoryFilter => mSubFactory.CreateIncDecButton(type, subLevel, tearoff),
            ButtonType.VriOverride => mSubFactory.CreatePressHoldButton(type, subLevel, tearoff),
            ButtonType.BeaconCodeDisplayOverride => mSubFactory.CreatePressHoldButton(type, subLevel, tearoff),
            ButtonType.SpeedDisplayOverride => mSubFactory.CreatePressHoldButton(type, subLevel, tearoff),
            ButtonType.DelayFormatOverride => mSubFactory.CreatePressHoldButton(type, subLevel, tearoff),
            ButtonType.FdbLeaderLength => mSubFactory.CreateIncDecButton(type, subLevel, tearoff),
            ButtonType.ToolbarControlMenu => mSubFactory.CreateMenuButton(type, subLevel, isSecondRow, tearoff),
            ButtonType.VectorLength => mSubFactory.CreateVectorLengthButton(subLevel, tearoff),
            _ => mSubFactory.CreateToggleButton(type, subLevel, tearoff)
        };
    }
}
