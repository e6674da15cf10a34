using System;
using System.Collections.Generic;
using System.Linq;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

/// <summary>
/// Base class for all ERAM menus. A menu is a set of buttons that appear in the toolbar area.
/// </summary>
public abstract class MenuBase : IDisposable
{
    /// <summary>
    /// A simple struct to hold the button along with its row and column for the menu.
    /// </summary>
    /// <param name="Row">The row offset (vertical, relative to menu root) of the button.</param>
    /// <param name="Column">The column offset (horizontal, relative to menu root) of the button.</param>
    /// <param name="Button">The button.</param>
    public sealed record ButtonLocation(int Row, int Column, ButtonBase Button);

    /// <summary>
    /// Ordered in the sequence buttons are added; Populate and Dispose walk it in that order.
    /// </summary>
    public List<ButtonLocation> Buttons { get; }

    public IEnumerable<ButtonBase> AllButtons => Buttons.Select(b => b.Button);
    private readonly IButtonFactory mButtonFactory;

    protected readonly EramDisplayContext mDisplayContext;
    protected bool mIsDisposed;

    protected MenuBase(EramDisplayContext displayContext, IButtonFactory buttonFactory)
    {
        mButtonFactory = buttonFactory;
        mDisplayContext = displayContext;
        Buttons = [];
    }

    protected EramDisplaySettings DisplaySettings => mDisplayContext.Settings;

    /// <summary>
    /// Passed to every button this menu creates; subclasses override it to place their buttons at
    /// another level.
    /// </summary>
    protected virtual int SubLevel => 1;

    /// <summary>
    /// Populates the menu with all required components.
    /// </summary>
    public virtual void Populate()
    {
        // Each button picks its own control pick area style here, so this must run again after the
        // tearoff list changes.
        Buttons.ForEach(b => b.Button.Populate());
    }

    /// <summary>
    /// Adds a button to the menu at the specified row and column.
    /// </summary>
    /// <param name="type">The type of button to add.</param>
    /// <param name="row">The row (vertical, offset from root) in which the button should appear.</param>
    /// <param name="column">The column (horizontal, offset from root) in which the button should appear.</param>
    protected void AddButton(ButtonType type, int row, int column)
    {
        // Only row 0 passes false for the third factory argument; any button placed on row 1 or
        // below passes true.
        var button = mButtonFactory.Create(type, SubLevel, row != 0, null);
        Buttons.Add(new ButtonLocation(row, column, button));
    }

    #region IDisposable

    /// <summary>
    /// Only buttons that implement IDisposable are disposed; the flag makes repeated calls a no-op.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
            return;
        if (disposing)
            AllButtons.OfType<IDisposable>().ToList().ForEach(b => b.Dispose());
        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
