/*
 * A toolbar button that publishes an EramCommandButtonPressed event carrying its type when it is
 * picked, and on each Populate picks active or normal styles for its pick area and border. Only
 * DeleteTearoff can show as active, following the display context's DeletingTearoffs flag.
 */
using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

public class CommandButton : ButtonBase
{
    public CommandButton(ButtonType type, int subLevel, TearoffBase? tearoff,
        IStyleManager styles,
        EramDisplayContext displayContext)
        : base(type, subLevel, tearoff, styles.CommandButtonPickAreaWithEmphasis,
            styles.CommandButtonPickAreaBorder, styles, displayContext)
    {
    }

    /// <summary>
    /// The pick's bool argument is ignored; every pick publishes the same event in the button's
    /// EventScope.
    /// </summary>
    protected override Action<bool> PickAction =>
        (_) => { EventBus.Publish(this, new EramCommandButtonPressed(Type), EventScope); };

    public override void Populate()
    {
        // Runs first so the styles set below replace any that the base applies.
        base.Populate();
        if (IsActive())
        {
            mPickArea.Border.Style = mStyles.CommandButtonActiveOutline;
            mPickArea.Style = mStyles.CommandButtonPickAreaWithEmphasisActive;
        }
        else
        {
            mPickArea.Border.Style = mStyles.CommandButtonPickAreaBorder;
            mPickArea.Style = mStyles.CommandButtonPickAreaWithEmphasis;
        }
    }

    private bool IsActive()
    {
        return Type switch
        {
            ButtonType.DeleteTearoff =>
                mDisplayContext.DeletingTearoffs,
            _ => false
        };
    }
}
