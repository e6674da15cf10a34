using Quamerio.Nas.Common;
using System;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.MenuElements;

/// <summary>
/// The style is never stored apart from Style, so each call replaces whatever style the base
/// constructor set.
/// </summary>
public class MenuColorIncDecPickArea : MenuIncDecPickArea
{
    private readonly Func<CrrColor, Styles.Style> mStyleFunction;

    public void SetSelectedColor(CrrColor color)
    {
        Style = mStyleFunction.Invoke(color);
    }
}
