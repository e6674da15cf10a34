/*
 * Shows and steps one numeric display setting, picked by the button's type: a brightness, a
 * brightness modifier, a font size, leader length, history count, NEXRAD levels or cursor size.
 * Populate reads the current value from DisplaySettings into the label. A pick goes to HandlePick,
 * which runs IncDec once, or hands it to the auto-repeat manager for brightness and
 * brightness-modifier types. IncDec reads through GetValue, checks GetMax or GetMin, writes
 * through SetValue and then publishes events so styles and the display refresh. GetValue,
 * SetValue, GetMax, GetMin and GetStepSize each branch on the same type tests, so a new adjustable
 * type needs a case in each of them.
 */
using System;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

public class IncDecButton : ButtonBase
{
    /// <summary>
    /// Repeats a step while a mouse button is held; used only for types where IsAutoRepeat returns
    /// true.
    /// </summary>
    private readonly IAutoRepeatManager mAutoRepeatManager;

    public IncDecButton(ButtonType type, int subLevel, TearoffBase tearoff, IStyleManager styles, EramDisplayContext displayContext,
        IAutoRepeatManager autoRepeatManager)
        : base(type, subLevel, tearoff, styles.IncDecButtonPickArea, styles.IncDecButtonPickAreaBorder, styles, displayContext)
    {
        mAutoRepeatManager = autoRepeatManager;
    }

    /// <summary>
    /// The bool is true for an enter pick, which HandlePick and IncDec treat as an increment, and
    /// false for a select pick, which is a decrement.
    /// </summary>
    protected override Action<bool> PickAction => HandlePick;
    public override void Populate()
    {
        base.Populate();

        // Stays null for types with no readable setting; the value goes on the second label line
        // and the first line is passed null.
        string? label;
        if (Type.IsBrightness())
        {
            label = DisplaySettings.Bcgs[Type.ToBcg()].ToString();
        }
        else if (Type.IsBrightnessModifier())
        {
            label = DisplaySettings.BcgModifiers[Type.ToBcgModifier()].ToModifierString();
        }
        else if (Type.IsFontSize())
        {
            var size = DisplaySettings.FontSizes[Type.ToFontSize()];
            // These two font sizes can go negative (their GetMin is -2), so they use the modifier
            // format; other font sizes print the plain number.
            if (Type == ButtonType.Fdb4thLineFontSize || Type == ButtonType.FdbPortalFontSize)
            {
                label = size.ToModifierString();
            }
            else
            {
                label = size.ToString();
            }
        }
        else
        {
            switch (Type)
            {
                case ButtonType.NexradIntensity:
                    label = GetNexradLevelsLabel();
                    break;
                case ButtonType.CursorSize:
                    label = DisplaySettings.CursorSize.ToString();
                    break;
                case ButtonType.HistoryFilter:
                    label = DisplaySettings.HistoryCount.ToString();
                    break;
                case ButtonType.FdbLeaderLength:
                    label = DisplaySettings.LeaderLength.ToString();
                    break;
                default:
                    label = null;
                    break;
            }
        }

        PopulateLabel(null, label);
    }

    /// <summary>
    /// Shows which levels are on: 3 gives "123", 2 gives "23", 1 gives "3", and 0 or any other
    /// value gives "OFF".
    /// </summary>
    private string? GetNexradLevelsLabel() =>
        DisplaySettings.NexradLevels switch
        {
            3 => "123",
            2 => "23",
            1 => "3",
            _ => "OFF"
        };

    private void HandlePick(bool isEnter)
    {
        if (IsAutoRepeat())
        {
            // Passes the step to repeat, with the middle mouse button for an enter pick and the
            // left button for a select pick.
            mAutoRepeatManager.StartAutoRepeat(() => IncDec(isEnter), isEnter ? Avalonia.Input.MouseButton.Middle : Avalonia.Input.MouseButton.Left);
        }
        else
        {
            IncDec(isEnter);
        }
    }

    private void IncDec(bool increment)
    {
        // Types for which GetValue returns null ignore the pick.
        if (GetValue() is not { } value) return;

        int stepSize = GetStepSize();
        if (increment)
        {
            // At the upper bound the step is refused: the cursor changes to the invalid-enter form
            // and a cancel is published without the event scope, so a held auto-repeat stops at
            // the limit.
            if (value >= GetMax())
            {
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidEnter), EventScope);
                EventBus.Publish(this, AutoRepeatCanceled.Instance);

                return;
            }
            // Example: a brightness type other than background has a max of 100 and a step of 2,
            // so 98 goes to 100 and the next increment is refused.
            SetValue(value + stepSize);
        }
        else
        {
            // Same refusal at the lower bound, with the invalid-select cursor; NexradBrightness,
            // for example, will not go below a value of 30.
            if (value <= GetMin())
            {
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelect), EventScope);
                EventBus.Publish(this, AutoRepeatCanceled.Instance);

                return;
            }
            SetValue(value - stepSize);
        }

        // Only styling settings (brightness, modifiers, fonts) ask for a style recalculation;
        // every accepted step then requests a redraw.
        if (Type.IsBrightness() || Type.IsBrightnessModifier() || Type.IsFontSize())
        {
            EventBus.Publish(this, StylesCalculationRequested.Instance, EventScope);
        }
        EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
    }

    /// <summary>
    /// Only brightness and brightness-modifier types auto-repeat; every other type returns false.
    /// </summary>
    private bool IsAutoRepeat()
    {
        if (Type.IsBrightness()) return true;
        if (Type.IsBrightnessModifier()) return true;
        switch (Type)
        {
            default:
                return false;
        }
    }

    /// <summary>
    /// Reads the same setting that Populate shows, as an int, or returns null when the type has no
    /// adjustable value.
    /// </summary>
    private int? GetValue()
    {
        if (Type.IsBrightness()) return DisplaySettings.Bcgs[Type.ToBcg()];
        if (Type.IsBrightnessModifier()) return DisplaySettings.BcgModifiers[Type.ToBcgModifier()];
        if (Type.IsFontSize()) return DisplaySettings.FontSizes[Type.ToFontSize()];
        switch (Type)
        {
            case ButtonType.FdbLeaderLength:
                return DisplaySettings.LeaderLength;
            case ButtonType.HistoryFilter:
                return DisplaySettings.HistoryCount;
            case ButtonType.NexradIntensity:
                return DisplaySettings.NexradLevels;
            case ButtonType.CursorSize:
                return DisplaySettings.CursorSize;
            default:
                return null;
        }
    }

    /// <summary>
    /// Writes with no range check; IncDec checks the bounds before it calls this.
    /// </summary>
    private void SetValue(int newValue)
    {
        if (Type.IsBrightness())
        {
            DisplaySettings.Bcgs[Type.ToBcg()] = newValue;
            return;
        }
        if (Type.IsBrightnessModifier())
        {
            DisplaySettings.BcgModifiers[Type.ToBcgModifier()] = newValue;
            return;
        }
        if (Type.IsFontSize())
        {
            DisplaySettings.FontSizes[Type.ToFontSize()] = newValue;
            return;
        }
        switch (Type)
        {
            case ButtonType.FdbLeaderLength:
                DisplaySettings.LeaderLength = newValue;
                break;
            case ButtonType.HistoryFilter:
                DisplaySettings.HistoryCount = newValue;
                break;
            case ButtonType.NexradIntensity:
                DisplaySettings.NexradLevels = newValue;
                break;
            case ButtonType.CursorSize:
                DisplaySettings.CursorSize = newValue;
                // A cursor size change also requests the scope cursor form, so the cursor is asked
                // for again after the size changes.
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.Scope), EventScope);
                break;
        }
    }

    /// <summary>
    /// Upper bounds per type: brightness types stop at 100, or 60 for the background; types not
    /// listed get 0.
    /// </summary>
    private int GetMax()
    {
        if (Type.IsBrightness())
        {
            return Type == ButtonType.BackgroundBrightness ? 60 : 100;
        }
        switch (Type)
        {
            case ButtonType.DwellBrightness:
                return 20;
            case ButtonType.FdbPortalBrightness:
                return 10;
            case ButtonType.SelectLdbBrightness:
                return 20;
            case ButtonType.FdbLeaderLength:
                return 3;
            case ButtonType.HistoryFilter:
                return 5;
            case ButtonType.LdbFontSize:
                return 5;
            case ButtonType.OutageFontSize:
                return 3;
            case ButtonType.RdbFontSize:
                return 3;
            case ButtonType.ToolbarFontSize:
                return 2;
            case ButtonType.FdbFontSize:
                return 5;
            case ButtonType.NexradIntensity:
                return 3;
            case ButtonType.CursorSize:
                return 5;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Lower bounds per type; types not listed use 0, and the negative minimums belong to
    /// modifier-style settings.
    /// </summary>
    private int GetMin()
    {
        switch (Type)
        {
            case ButtonType.NexradBrightness:
                return 30;
            case ButtonType.FdbPortalBrightness:
                return -10;
            case ButtonType.FdbLine4Brightness:
                return -20;
            case ButtonType.Fdb4thLineFontSize:
                return -2;
            case ButtonType.FdbPortalFontSize:
                return -2;
            case ButtonType.LdbFontSize:
                return 1;
            case ButtonType.OutageFontSize:
                return 1;
            case ButtonType.RdbFontSize:
                return 1;
            case ButtonType.ToolbarFontSize:
                return 1;
            case ButtonType.FdbFontSize:
                return 1;
            case ButtonType.CursorSize:
                return 1;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Brightness types move by 2 per pick and all other types by 1.
    /// </summary>
    private int GetStepSize()
    {
        if (Type.IsBrightness()) return 2;
        switch (Type)
        {
            default:
                return 1;
        }
    }
}
