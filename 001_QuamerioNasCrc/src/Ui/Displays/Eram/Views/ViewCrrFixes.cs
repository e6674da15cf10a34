/*
 * Each Render clears the recorded label rectangles. When CRR FIX display is on, it then draws
 * every CRR group's label centred on its location, in the group's colour, and records each
 * rectangle under its label text. Picks are tested against the rectangles from the last Render, so
 * with the setting off no label can be picked. A hit hands the label to the input manager.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Eram.CrrGroups;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Eram.Input.IInputManager;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

/// <summary>
/// The CRR group location labels on the situation display, shown while CRR FIX is on; picking a
/// label starts a message for that group.
/// </summary>
public class ViewCrrFixes : ViewBase, IEramInputSink
{
    private readonly ICrrGroupRepository mCrrGroupRepository;
    private readonly IInputManager mInputManager;
    /// <summary>
    /// Keyed by label text; two groups with the same label keep only the later rectangle.
    /// </summary>
    private readonly Dictionary<string, Rectangle> mLabelBounds = [];

    public ViewCrrFixes(EramDisplayContext displayContext, IStyleManager styleManager, ICrrGroupRepository crrGroupRepository, IInputManager inputManager)
        : base(displayContext, styleManager)
    {
        mCrrGroupRepository = crrGroupRepository;
        mInputManager = inputManager;
    }

    public override void Render()
    {
        mLabelBounds.Clear();
        if (!DisplaySettings.ShowCrrFix)
            return;

        var zIndex = DisplayPrecedenceManager.DisplayPrecedence.SdlgLabels.GetZIndex(DisplaySettings);
        foreach (var group in mCrrGroupRepository.GetAll())
        {
            var style = mStyles.SdlgLabelOnDisplay(group.Color);
            var location = Engine.GeoPointToPoint(group.Location);
            var size = Engine.MeasureText(group.Label, FontType.EramText, style.FontSize);
            // Shifts by half the measured size to centre the text: a 40×12 label at (100,200) is
            // drawn from (80,194).
            location.Offset(-size.Width / 2, -size.Height / 2);
            Engine.RenderText(group.Label, style.ForegroundColor, location, zIndex, FontType.EramText, style.FontSize);
            mLabelBounds[group.Label] = new Rectangle(location, size);
        }
    }

    public bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id)
    {
        if (precedence != PickPrecedenceManager.PickPrecedence.CrrSituationDisplayLocationGroupLabels || !e.Button.IsTbpOrTbe())
            return false;

        // A miss yields the default pair, whose Key is null. With overlapping labels, the first in
        // dictionary enumeration order wins.
        var label = mLabelBounds.FirstOrDefault(l => l.Value.Contains(e.Location)).Key;
        if (label == null)
            return false;

        mInputManager.HandleCrrGroupSelected(label);
        return true;
    }
}
