/*
 * Builds an ERAM menu for editing altitude limit blocks, shown either as one combined value or as
 * separate values for beacon targets and LDBs. The constructor assembles a column of three rows,
 * each a label plus a text input whose getter, validator and setter lambdas read and write the
 * shared display settings. Picking any label toggles between the combined row and the two split
 * rows, and Populate forces the split view when the stored target and LDB blocks differ.
 * Mouse-down first cancels every edit, then routes the click to the visible row's controls. Key
 * events go to the inputs in a fixed order and stop at the first that handles them.
 */
using Avalonia.Input;
using System.Text.RegularExpressions;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Utils;
using Visibility = Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Visibility;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

public partial class AltitudeLimitsMenu
{
  private EramDisplaySettings DisplaySettings => mDisplayContext.Settings;
  /// <summary>
  /// True when the stored blocks differ, because a single combined input could then show only one
  /// of them.
  /// </summary>
  private bool MustSplit => !DisplaySettings.AltitudeLimitsTargets.Equals(DisplaySettings.AltitudeLimitsLdbs);

  private readonly EramDisplayContext mDisplayContext;

  public Column Root { get; }

  private readonly Row mAltitudeLimitsRow = new()
  {
    VerticalAlignment = VerticalAlignment.Center,
    Gap = 3,
  };

  private readonly Row mBeaconTargetsRow = new()
  {
    VerticalAlignment = VerticalAlignment.Center,
    Gap = 3,
    Visibility = Visibility.Collapsed,
  };

  private readonly Row mLdbsRow = new()
  {
    VerticalAlignment = VerticalAlignment.Center,
    Gap = 3,
    Visibility = Visibility.Collapsed,
  };

  private readonly Text mAltitudeLimitsLabel;
  private readonly Text mBeaconTargetsLabel;
  private readonly Text mLdbsLabel;

  private readonly TextInput mAltitudeLimitsInput;
  private readonly TextInput mBeaconTargetsInput;
  private readonly TextInput mLdbsInput;

  /// <summary>
  /// Starts false to match the initial layout, where the combined row is visible and both split
  /// rows are collapsed.
  /// </summary>
  private bool mIsSplit = false;

  public AltitudeLimitsMenu(EramDisplayContext displayContext, IStyleManager styles)
  {
    mDisplayContext = displayContext;

    Root = new()
    {
      Border = new(BORDER_WIDTH, styles.AltitudeLimitsMenuBorder),
      Style = styles.AltitudeLimitsMenuBackground,
      Padding = new(5),
      Gap = 3,
    };

    Root.Children.Add(mAltitudeLimitsRow);
    mAltitudeLimitsLabel = new Text("ALTITUDE LIMITS", styles.AltitudeLimitsDisplayButtonLabel)
    {
      PickAction = _ => ToggleSplit(),
    };
    mAltitudeLimitsRow.Children.Add(mAltitudeLimitsLabel);
    // The combined input displays the targets block, and its setter passes isBoth so one entry
    // overwrites both settings.
    mAltitudeLimitsInput = new TextInput(
      INPUT_CHARS,
      styles.AltitudeLimitsSettingButtonText,
      styles.AltitudeLimitsSettingInputBorder,
      styles.AltitudeLimitsSettingInputError,
      () => GetAltitudeBlockString(false),
      ValidateAltitudeBlock,
      altitude => SetAltitudeBlock(altitude, false, true));
    mAltitudeLimitsRow.Children.Add(mAltitudeLimitsInput);

    Root.Children.Add(mBeaconTargetsRow);
    mBeaconTargetsLabel = new Text("TARGETS", styles.BeaconRadarTargetAltitudeLimitsLabel)
    {
      PickAction = _ => ToggleSplit(),
    };
    mBeaconTargetsRow.Children.Add(mBeaconTargetsLabel);
    // Shares the combined input's getter, since both show the targets block, but its setter writes
    // only the targets setting.
    mBeaconTargetsInput = new TextInput(
      INPUT_CHARS,
      styles.BeaconRadarTargetAltitudeLimitsSettingButtonText,
      styles.BeaconRadarTargetAltitudeLimitsSettingInputBorder,
      styles.BeaconRadarTargetAltitudeLimitsSettingInputError,
      () => GetAltitudeBlockString(false),
      ValidateAltitudeBlock,
      altitude => SetAltitudeBlock(altitude, false, false));
    mBeaconTargetsRow.Children.Add(mBeaconTargetsInput);

    Root.Children.Add(mLdbsRow);
    // Padding "LDBS" to INPUT_CHARS (7) makes it as wide as "TARGETS", so the two split rows line
    // up.
    mLdbsLabel = new Text("LDBS".PadRight(INPUT_CHARS), styles.LdbAltitudeLimitsLabel)
    {
      PickAction = _ => ToggleSplit(),
    };
    mLdbsRow.Children.Add(mLdbsLabel);
    mLdbsInput = new TextInput(
      INPUT_CHARS,
      styles.LdbAltitudeLimitsSettingButtonText,
      styles.LdbAltitudeLimitsSettingInputBorder,
      styles.LdbAltitudeLimitsSettingInputError,
      () => GetAltitudeBlockString(true),
      ValidateAltitudeBlock,
      altitude => SetAltitudeBlock(altitude, true, false));
    mLdbsRow.Children.Add(mLdbsInput);
  }

  /// <summary>
  /// Only ever switches into the split view; if already split, it stays split even when the two
  /// blocks are now equal.
  /// </summary>
  public void Populate()
  {
    if (MustSplit && !mIsSplit)
    {
      ToggleSplit();
    }
  }

  private void ToggleSplit()
  {
    mIsSplit = !mIsSplit;

    if (mIsSplit)
    {
      mAltitudeLimitsRow.Visibility = Visibility.Collapsed;
      mBeaconTargetsRow.Visibility = Visibility.Visible;
      mLdbsRow.Visibility = Visibility.Visible;
    }
    else
    {
      mAltitudeLimitsRow.Visibility = Visibility.Visible;
      mBeaconTargetsRow.Visibility = Visibility.Collapsed;
      mLdbsRow.Visibility = Visibility.Collapsed;
    }
  }

  private string GetAltitudeBlockString(bool isLdbs)
  {
    return isLdbs ? DisplaySettings.AltitudeLimitsLdbs.ToString() : DisplaySettings.AltitudeLimitsTargets.ToString();
  }

  /// <summary>
  /// Accepts one to three digits, a B, then one to three digits, with upper at least lower. For
  /// example, "050B230" and "100B100" pass, but "100B050" fails because 50 &lt; 100.
  /// </summary>
  private static bool ValidateAltitudeBlock(string altitude)
  {
    if (!RegexUtils.IsMatch(altitude, AltitudeBlockRegex(), out var match))
    {
      return false;
    }

    var lower = int.Parse(match.Groups[1].Value);
    var upper = int.Parse(match.Groups[2].Value);

    return upper >= lower;
  }

  /// <summary>
  /// Expects text that already passed ValidateAltitudeBlock, so the match result is used without
  /// checking for success.
  /// </summary>
  private void SetAltitudeBlock(string altitude, bool isLdbs, bool isBoth)
  {
    var match = AltitudeBlockRegex().Match(altitude);
    var lower = int.Parse(match.Groups[1].Value);
    var upper = int.Parse(match.Groups[2].Value);

    var block = new AltitudeBlock(lower, upper);

    // Flag cases: (false, true) writes both settings, (true, false) writes only the LDB setting,
    // and (false, false) writes only the targets setting.
    if (isLdbs || isBoth)
    {
      DisplaySettings.AltitudeLimitsLdbs = block;
    }

    if (!isLdbs)
    {
      DisplaySettings.AltitudeLimitsTargets = block;
    }
  }

  public bool HandleMouseDown(CRCMouseEventArgs e)
  {
    // Every pending edit is abandoned on any mouse-down, including a click that lands on an input.
    mAltitudeLimitsInput.CancelEdit();
    mLdbsInput.CancelEdit();
    mBeaconTargetsInput.CancelEdit();

    if (mIsSplit)
    {
      // While the blocks differ, the split labels ignore clicks so the view can't collapse to one
      // input that would hide a value.
      if (!MustSplit)
      {
        if (mBeaconTargetsLabel.HandleMouseDown(e) ||
          mLdbsLabel.HandleMouseDown(e))
        {
          return true;
        }
      }

      if (mBeaconTargetsInput.HandleMouseDown(e) ||
        mLdbsInput.HandleMouseDown(e))
      {
        return true;
      }
    }
    else
    {
      if (mAltitudeLimitsLabel.HandleMouseDown(e) ||
        mAltitudeLimitsInput.HandleMouseDown(e))
      {
        return true;
      }
    }

    // A click anywhere inside the menu's border counts as handled even when no child took it.
    return Root.BorderArea.Contains(e.Location);
  }

  public bool HandleKeyDown(KeyEventArgs e)
  {
    // Each input is tried regardless of whether its row is visible.
    if (mAltitudeLimitsInput.HandleKeyDown(e))
    {
      return true;
    }

    if (mBeaconTargetsInput.HandleKeyDown(e))
    {
      return true;
    }

    if (mLdbsInput.HandleKeyDown(e))
    {
      return true;
    }

    return false;
  }

  public bool HandleKeyPress(TextInputEventArgs e)
  {
    if (mAltitudeLimitsInput.HandleKeyPress(e))
    {
      return true;
    }

    if (mBeaconTargetsInput.HandleKeyPress(e))
    {
      return true;
    }

    if (mLdbsInput.HandleKeyPress(e))
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Group 1 captures the lower bound and group 2 the upper, both parsed as ints by the validator
  /// and the setter.
  /// </summary>
  [GeneratedRegex(@"^(\d{1,3})B(\d{1,3})$")]
  private static partial Regex AltitudeBlockRegex();

  private const int BORDER_WIDTH = 1;
  private const int INPUT_CHARS = 7;

  private const int Y_PADDING = 5;
  private const int X_PADDING = 3;
}
