/*
 * Builds the preview-area text block on each frame from the input manager's state and draws it at
 * the configured anchored position. The first part is either the input error, the readout lines,
 * or a single empty line. The current command's prompt lines and its tokenized parameters follow,
 * each fragment ending its own line. The block is measured before it is placed, because the anchor
 * helper needs the text size to work out the render location.
 */
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Input;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

/// <summary>
/// Displays the preview area.
/// </summary>
public class DisplayElementPreviewArea : IDisplayElement
{
    /// <summary>
    /// Passed as the line spacing to every TextBlock this element builds.
    /// </summary>
    private const int LINE_SPACING = 8;

    private readonly double mZCoord;
    private readonly StarsDisplayContext mDisplayContext;
    private readonly IInputManager mInputManager;
    private PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;

    public DisplayElementPreviewArea(StarsDisplayContext displayContext, IInputManager inputManager)
    {
        // Stored negated and used as the depth for all text drawn by this element.
        mZCoord = -StarsDisplay.Z_DEPTH_LISTS;
        mDisplayContext = displayContext;
        mInputManager = inputManager;
    }

    public void Render()
    {
        var block = new TextBlock(LINE_SPACING);
        var color = RenderUtils.ApplyColorBrightness(StarsDisplay.ColorListText, CurrentPrefSet.BrightnessFdb);
        // An error takes priority over the readout, so readout lines appear only when Error is
        // null or empty. With neither, one empty line is added so the prompt still sits below a
        // first line.
        if (!string.IsNullOrEmpty(mInputManager.Error))
        {
            block.AddFragment(new(mInputManager.Error, color, addNewLineToEnd: true));
        }
        else if (mInputManager.ReadoutArea.Count > 0)
        {
            foreach (var line in mInputManager.ReadoutArea)
            {
                block.AddFragment(new(line, color, addNewLineToEnd: true));
            }
        }
        else
        {
            block.AddFragment(new(string.Empty, color, addNewLineToEnd: true));
        }

        if (mInputManager.CurrentCommand is not null)
        {
            // For free text, the first parameter character is joined onto the prompt line. For
            // example, "F" with parameters "ABC DEF" gives a line "FA", then one line per token
            // that Tokenize yields for "BC DEF".
            if (mInputManager.CurrentCommand == Messaging.Commands.StarsCommandType.FreeText)
            {
                // Indexing [0] is valid because PromptLines maps FreeText to the single line "F".
                var prompt = mInputManager.CurrentCommand.Value.PromptLines()[0];
                var rest = mInputManager.ParameterString;
                var bright = false;
                if (!string.IsNullOrEmpty(rest))
                {
                    prompt += rest[..1];
                    rest = rest[1..];
                    bright = true;
                }

                block.AddFragment(new(prompt, color, addNewLineToEnd: true));

                if (!string.IsNullOrEmpty(rest))
                {
                    foreach (var arg in rest.Tokenize())
                    {
                        block.AddFragment(new(arg, color, addNewLineToEnd: true));
                    }
                }
            }
            else
            {
                foreach (var line in mInputManager.CurrentCommand.Value.PromptLines())
                {
                    block.AddFragment(new(line, color, addNewLineToEnd: true));
                }

                // A null parameter string falls back to an empty collection, so only the prompt
                // lines are shown.
                foreach (var arg in mInputManager.ParameterString?.Tokenize() ?? [])
                {
                    block.AddFragment(new(arg, color, addNewLineToEnd: true));
                }
            }
        }

        if (block.Fragments.Count == 0 || CurrentPrefSet.BrightnessFdb <= 0)
        {
            return;
        }

        // Measuring with the same char size that RenderText uses keeps the computed location
        // consistent with the drawn text.
        var textDims = mDisplayContext.Engine.MeasureText(block, FontType.Stars, CurrentPrefSet.CharSizeDataBlocks);
        var location = AnchoredDisplayElementHelper.GetRenderLocation(CurrentPrefSet.PreviewAreaLocation, textDims, mDisplayContext);

        mDisplayContext.Engine.RenderText(block, location, mZCoord, FontType.Stars, CurrentPrefSet.CharSizeDataBlocks);
    }
}
