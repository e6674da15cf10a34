/*
 * Draws up to five alerts from the alert repository as stacked text blocks at the alert-message
 * location in the current preference set, then frames them with a red border. Each alert becomes
 * one text block whose measured size, plus padding, feeds a running box size that is used only for
 * the border. The repository is read twice per render: once for the alerts to draw and once to
 * decide whether any border is needed.
 */
using System.Drawing;
using System.Linq;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.SafetyLogic;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

/// <summary>
/// An element that draws the current alert messages for an ASDE-X display.
/// </summary>
public class WindowElementAlertMessage : WindowElementListBase
{
    /// <summary>
    /// Creates a new <see cref="WindowElementAlertMessage"/>.
    /// </summary>
    /// <param name="displayContext"></param>
    /// <param name="window"></param>
    /// <param name="safetyLogicAlertsRepository"></param>
    /// <param name="windowManager"></param>
    /// <param name="inputManager"></param>
    public WindowElementAlertMessage(AsdexDisplayContext displayContext, AsdexWindow window, IAsdexAlertRepository safetyLogicAlertsRepository,
        IAsdexWindowManager windowManager, Input.IInputManager inputManager) : base(displayContext, window, inputManager, windowManager)
    {
        mSafetyLogicAlertsRepository = safetyLogicAlertsRepository;
        mInputManager = inputManager;
    }

    /// <inheritdoc />
    public override void Render()
    {
        // Text color is the fixed green scaled by the lists brightness preference of the active
        // preference set.
        Color color = RenderUtils.ApplyColorBrightness(sColorText, CurrentPrefSet.ListsBrightness);

        Point location = CurrentPrefSet.AlertMessageLocation.GetLocation(mWindowManager.DisplaySize);
        Point currentLocation = location;

        // Width starts at zero and grows to the widest block; height starts with one padding above
        // and one below the stack.
        Size finalSize = new() { Height = PADDING * 2 };

        currentLocation.X += PADDING;
        currentLocation.Y += PADDING;

        // Only the first five alerts in repository order are drawn; any beyond that are neither
        // rendered nor counted in the border size.
        foreach (var alert in mSafetyLogicAlertsRepository.GetAll().Take(5))
        {
            List<TextFragment> fragments = [];
            foreach (var messageLine in alert.MessageLines)
            {
                fragments.Add(new TextFragment(messageLine, color, addNewLineToEnd: true));
            }

            TextBlock fullBlock = new(fragments, LINE_SPACING);

            var size = Engine.MeasureText(fullBlock, FontType.Asdex, CHAR_SIZE);
            // Each block gets padding above and below, e.g. a measured 40x10 block becomes 14 tall
            // and widens the box to at least 44.
            size.Height += PADDING * 2;

            finalSize.Width = Math.Max(size.Width + PADDING * 2, finalSize.Width);
            finalSize.Height += size.Height;

            Engine.RenderText(fullBlock, currentLocation, mZCoord, FontType.Asdex, CHAR_SIZE);

            currentLocation.Y += size.Height;
        }

        // Takes back the starting padding: two blocks of 14 give 4 + 28 - 4 = 28, so the border
        // height is the sum of the blocks' padded heights.
        finalSize.Height -= PADDING * 2;

        //Only draw the border if there is something to show
        if (mSafetyLogicAlertsRepository.GetAll().Any())
        {
            Engine.RenderQuad(new RectangleF(location: location, size: finalSize), mZCoord, default, sColorBorder, PADDING);
        }
    }

    private static readonly Color sColorText = Color.FromArgb(0, 248, 0);
    private static readonly Color sColorBorder = Color.Red;

    private const int LINE_SPACING = 2;
    private const int CHAR_SIZE = 2;
    private const int PADDING = 2;

    private readonly IAsdexAlertRepository mSafetyLogicAlertsRepository;
}
