/*
 * A tearoff for one toolbar button, identified by its ButtonType and carrying an optional anchored
 * location.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

public class ButtonTearoff : TearoffBase
{
    public ButtonTearoff(ButtonType type, AnchoredLocation? location = null)
        : base(location)
    {
        Type = type;
    }

    public ButtonType Type { get; }
}
