/*
 * Base for ERAM display views: it stores the display context and style manager it is given, and
 * Engine, DisplaySettings and EventScope read through to the context on each access.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

/// <summary>
/// A view of the display that reaches the engine, settings and styles through the display context.
/// </summary>
public abstract class ViewBase : IView
{
    protected readonly EramDisplayContext mDisplayContext;
    protected readonly IStyleManager mStyles;

    protected ViewBase(EramDisplayContext displayContext, IStyleManager styleManager)
    {
        mDisplayContext = displayContext;
        mStyles = styleManager;
    }

    protected DisplayEngine Engine => mDisplayContext.Engine;

    protected EramDisplaySettings DisplaySettings => mDisplayContext.Settings;

    protected int EventScope => mDisplayContext.EventScope;

    /// <summary>
    /// Initialize, Render and WindowActivated do nothing by default, so a subclass overrides only
    /// those it needs.
    /// </summary>
    public virtual Task Initialize() => Task.CompletedTask;

    public virtual void Render()
    {
    }

    public virtual void WindowActivated()
    {
    }
}
