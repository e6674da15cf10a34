using Avalonia.Input;
using Avalonia.Threading;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

/// <summary>
/// Runs a pick's action once, then again every interval after a first delay, until the held
/// button is released, another button or key is pressed, or a view cancels the repeat.
/// </summary>
public class AutoRepeatManager : IAutoRepeatManager, IDisposable
{
    private static readonly TimeSpan sInitialDelay = TimeSpan.FromMilliseconds(500);
    private static readonly TimeSpan sInterval = TimeSpan.FromMilliseconds(100);

    private readonly DispatcherTimer mTimer = new();
    private Action? mAction;
    private MouseButton mHeldButton;

    public AutoRepeatManager()
    {
        mTimer.Tick += Timer_Tick;
        EventBus.Register(this);
    }

    public void HandleEvent(AutoRepeatCanceled _) => Stop();

    public void HandleKeyDown(KeyEventArgs e) => Stop();

    public void HandleMouseDown() => Stop();

    public void HandleMouseUp(CRCMouseEventArgs e)
    {
        if (e.Button == mHeldButton)
            Stop();
    }

    public void StartAutoRepeat(Action action, MouseButton heldButton)
    {
        Stop();
        mAction = action;
        mHeldButton = heldButton;
        action();
        mTimer.Interval = sInitialDelay;
        mTimer.Start();
    }

    private void Timer_Tick(object? sender, EventArgs e)
    {
        mTimer.Interval = sInterval;
        mAction?.Invoke();
    }

    private void Stop()
    {
        mTimer.Stop();
        mAction = null;
    }

    public void Dispose()
    {
        Stop();
        EventBus.Unregister(this);
        GC.SuppressFinalize(this);
    }
}
