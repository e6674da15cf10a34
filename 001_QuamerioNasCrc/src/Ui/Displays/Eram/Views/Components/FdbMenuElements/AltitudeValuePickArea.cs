/*
 * Builds one row for an altitude value: a three-digit value text, and an absolutely positioned
 * text showing a single suffix letter. Picking the value text calls pickAction with the value and
 * false. Picking the suffix text calls it with the same value and true. Both texts share one
 * style, chosen from the selection and RVSM flags. The suffix text's circumscription and
 * visibility are controlled separately from the value text's.
 */
using System;
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.FdbMenuElements;

public class AltitudeValuePickArea : Row
{
    private readonly Text mAltitudeValue;
    private readonly Text mInterimAltitudeValue;

    /// <summary>
    /// The point at the centre of the value text's border area, not the suffix's.
    /// </summary>
    public Point CursorRepositionLocation => mAltitudeValue.BorderArea.GetCenter();

    public bool InterimAltitudeValueIsVisible
    {
        get => mInterimAltitudeValue.Visibility == Visibility.Visible;
        set => mInterimAltitudeValue.Visibility = value ? Visibility.Visible : Visibility.Hidden;
    }

    public AltitudeValuePickArea(int value, bool isSelected, bool isInterim, bool isLocalInterim, bool isProcedure, bool inRvsm, Action<int, bool> pickAction, IStyleManager styles)
    {
        // The invalid style applies only when the value is unselected, outside RVSM and at least
        // 290. For example, 310 unselected with inRvsm false is invalid, while 280, or 310 with
        // inRvsm true, uses the current-value style.
        var s = !isSelected && (!inRvsm && value >= 290) ? styles.FdbMenuInvalid : styles.FdbMenuCurrentValue;

        // The "D3" format pads to three digits, so 50 shows as "050".
        mAltitudeValue = new Text(new TextElements.EramTextFragment(value.ToString("D3"), s, styles.FdbMenuCurrentValue))
        {
            CircumscriptionStyle = styles.FdbMenuEmphasisBackground,
            ShowCircumscription = isSelected,
            CircumscriptionCursorEmphasisStyle = styles.FdbMenuCursorSelectionEmphasis,
            ZIndex = .001,
            PickAction = _ => pickAction(value, false)
        };
        // The suffix is circumscribed only when the value is selected and at least one of the
        // interim, local-interim or procedure flags is set.
        mInterimAltitudeValue = new Text(new TextElements.EramTextFragment(GetInterimAltitudeValue(isSelected, isLocalInterim, isProcedure), s, styles.FdbMenuCurrentValue))
        {
            Position = Position.Absolute,
            CircumscriptionStyle = styles.FdbMenuEmphasisBackground,
            CircumscriptionCursorEmphasisStyle = styles.FdbMenuCursorSelectionEmphasis,
            ShowCircumscription = isSelected && (isInterim || isLocalInterim || isProcedure),
            PickAction = _ => pickAction(value, true)
        };
        Children.Add(mAltitudeValue);
        Children.Add(mInterimAltitudeValue);
    }

    /// <summary>
    /// The order of checks sets precedence. An unselected value always gets T, local beats
    /// procedure, and a selected value with neither flag falls back to T. The letter follows four
    /// spaces.
    /// </summary>
    private static string GetInterimAltitudeValue(bool isSelected, bool isLocalInterim, bool isProcedure)
    {
        // Valid options: L (locally-entered display), P (procedure entered), T (tracker-entered)
        if (!isSelected)
            return "    T";
        if (isLocalInterim)
            return "    L";
        if (isProcedure)
            return "    P";
        return "    T";
    }
}
