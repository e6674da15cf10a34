/*
 * Maps STARS command types to the prompt lines shown in the preview area, one line per array
 * element. SavePrefSetAs is the only command here with two lines. Any command not listed gets an
 * empty array, so callers that index [0] rely on the command being listed. The preview area joins
 * the first free-text character onto the single "F" prompt.
 */
using Quamerio.Nas.Messaging.Commands;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public static class StarsCommandTypeExtensions
{
    /// <summary>
    /// Gets the prompt description for each command.
    /// </summary>
    /// <param name="commandType">The command to get the prompt of.</param>
    public static string[] PromptLines(this StarsCommandType commandType)
    {
        return commandType switch
        {
            StarsCommandType.SavePrefSetAs => ["SAVE AS", "PREF SET NAME"],
            StarsCommandType.MinimumSeparation => ["MIN"],
            StarsCommandType.Maps => ["MAP"],
            StarsCommandType.IntensityControl => ["IC"],
            StarsCommandType.TargetControl => ["TC"],
            StarsCommandType.CharacterBrightness => ["LLL"],
            StarsCommandType.Altimeter => ["HD"],
            StarsCommandType.FreeText => ["F"],
            StarsCommandType.ReleaseRequestB => ["RR"],
            StarsCommandType.DisplayAtpa => ["DA"],
            StarsCommandType.VisualPath => ["VP"],
            StarsCommandType.Range => ["RANGE"],
            StarsCommandType.ConflictAlert => ["CA"],
            StarsCommandType.PrefSet => ["PREF"],
            StarsCommandType.RangeRingSpacing => ["RP"],
            StarsCommandType.Weather => ["WX"],
            StarsCommandType.ReverseDirection => ["RD"],
            _ => [],
        };
    }
}
