/*
 * Gives each tower cab element its display context, a settings shortcut, an optional async
 * Initialize hook and a Render contract. Dispose(bool) here only marks the element disposed.
 * Subclasses that hold engine resources override it, release them when disposing is true, and then
 * call this base.
 */
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;

/// <summary>
/// Common part of the tower cab elements: the display context and disposal.
/// </summary>
public abstract class BaseDisplayElement : IDisposable
{
    protected readonly TowerCabDisplayContext mDisplayContext;
    protected bool mIsDisposed;

    protected BaseDisplayElement(TowerCabDisplayContext displayContext)
    {
        mDisplayContext = displayContext;
    }

    protected TowerCabDisplaySettings DisplaySettings => mDisplayContext.Settings;

    public virtual Task Initialize() => Task.CompletedTask;

    public abstract void Render();

    protected virtual void Dispose(bool disposing)
    {
        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
