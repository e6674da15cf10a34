/*
 * Holds the state of one display command: its lines of input elements, the icon, temp-data,
 * preset, window or location it has selected or slewed, and flags naming which actions process it.
 * The cursor and entry text are worked out on demand from the nested element lists, and the first
 * CommandEntry marked active sets the cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;

public partial class SaabSaidCommand
{
    /// <summary>
    /// Outer list is the lines and each inner list holds that line's elements, so entries are found
    /// by flattening both in order.
    /// </summary>
    private readonly List<List<ICommandElement>> mCommandLines;
    private readonly string[] mCachedEntries;

    public SaabSaidCommandType Type { get; }

    public bool DcbUnlocked { get; }

    public MouseCaptureType MouseCapture { get; }

    public CursorTypeOverride CursorType { get; }

    public SaabSaidCommandType PreviousCommand { get; set; }

    public ISelectableIcon? SelectedIcon { get; set; }
    public bool ProcessOnEnter { get; }
    public bool ProcessOnIconSlew { get; }

    public ITempDataObject? SelectedTempData { get; set; }

    public string? SelectedPrefSet { get; set; }

    public bool ProcessOnTempDataSlew { get; }

    public SaabSaidTempDataPresetDto? SelectedTempDataPreset { get; set; }

    public bool ProcessOnTempDataPresetSlew { get; }

    public DisplayLocation? SlewedLocation { get; set; }
    public SaabSaidWindow? SlewedWindow { get; set; }

    public StoredSetting? StoredSetting { get; }
    public bool ProcessOnCoastListSlew { get; }

    public bool ProcessOnDisplaySlew { get; }

    public bool ProcessOnWindowSlew { get; }

    public bool TransferSelectedData { get; }

    /// <summary>
    /// Item1 of the active entry's cursor tuple is the line, and 0 is used when no entry is active.
    /// </summary>
    public int CursorLine => ActiveEntry?.GetCursorPosition().Item1 ?? 0;

    public int CursorColumn => ActiveEntry?.GetCursorPosition().Item2 ?? 0;

    public bool ShowCursor => ActiveEntry != null;

    /// <summary>
    /// Throws when there is no CommandEntry, since First has no default.
    /// </summary>
    public string FirstEntry => mCommandLines.SelectMany(e => e).OfType<CommandEntry>().First().ToString().Trim();

    /// <summary>
    /// Cached entries are returned whenever set; otherwise each entry's text is trimmed, so " ABC "
    /// yields "ABC".
    /// </summary>
    public IEnumerable<string> Entries => mCachedEntries ?? mCommandLines.SelectMany(e => e).OfType<CommandEntry>().Select(e => e.ToString().Trim());

    public bool HasMultipleEntries => mCommandLines.SelectMany(e => e).OfType<CommandEntry>().Count() > 1;

    private CommandEntry? ActiveEntry => mCommandLines.SelectMany(e => e).OfType<CommandEntry>().FirstOrDefault(e => e.IsActive);
}
