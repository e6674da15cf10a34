/*
 * Each Render paints the display background from the situation display style. Trackball picks that
 * reach this view at situation-display precedence become scope picks at the matching geographic
 * point.
 */
using Avalonia.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Utils;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Eram.Input.IInputManager;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

/// <summary>
/// The situation display itself: its background colour, and picks of scope positions that no
/// other view took.
/// </summary>
public class ViewCanvas : ViewBase, IEramInputSink
{
    private readonly IInputManager mInputManager;

    public ViewCanvas(EramDisplayContext displayContext, IStyleManager styleManager, IInputManager inputManager)
        : base(displayContext, styleManager)
    {
        mInputManager = inputManager;
    }

    public override void Render() => Engine.BackgroundColor = mStyles.SituationDisplayBackground.BackgroundColor;

    public bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id)
    {
        // Other buttons and precedences return false, leaving the event to other sinks.
        if (precedence != PickPrecedenceManager.PickPrecedence.SituationDisplay || !e.Button.IsTbpOrTbe())
            return false;

        // The screen point is converted to a geo point; the flag is true only for the middle
        // button.
        mInputManager.HandleScopePicked(Engine.PointToGeoPoint(e.Location), e.Button == MouseButton.Middle);
        return true;
    }
}
