/*
 * Wraps one centred heading text, at least three characters wide, that shows displayValue. When
 * picked, it passes headingValue to pickAction. The displayed string, the picked string and the
 * integer Heading are separate inputs. Selection is the text's circumscription itself, so setting
 * IsSelected directly toggles the emphasis border.
 */
using System;
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.FdbMenuElements;

public class HeadingValuePickArea : Row
{
    private readonly Text mHeadingText;

    public bool IsSelected
    {
        get => mHeadingText.ShowCircumscription;
        set => mHeadingText.ShowCircumscription = value;
    }

    /// <summary>
    /// This number is not what the pick reports; the pick action receives the headingValue string.
    /// </summary>
    public int Heading { get; }

    public Point CursorRepositionLocation => mHeadingText.BorderArea.GetCenter();

    public HeadingValuePickArea(int heading, string headingValue, string displayValue, Action<string> pickAction, IStyleManager styles)
    {
        Heading = heading;

        mHeadingText = new Text(new EramTextFragment(displayValue, styles.FdbMenuCurrentValue, styles.FdbMenuCurrentValue))
        {
            CircumscriptionStyle = styles.FdbMenuEmphasisBackground,
            CircumscriptionCursorEmphasisStyle = styles.FdbMenuCursorSelectionEmphasis,
            ZIndex = .001,
            PickAction = b => pickAction(headingValue),
            MinWidth = new HorizontalMeasurement(3, styles.FdbMenuCurrentValue, 0),
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        Children.Add(mHeadingText);
    }
}
