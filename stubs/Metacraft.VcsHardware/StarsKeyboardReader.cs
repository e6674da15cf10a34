// Stands in for the VCS hardware library's STARS keyboard reader. No device is ever attached here, so it
// reports no keyboard and raises no key events; it starts in its constructor and stops on Dispose.
using Microsoft.Extensions.Logging;

namespace Metacraft.VcsHardware;

public class StarsKeyboardReader : IDisposable
{
    private readonly ILogger<StarsKeyboardReader> mLogger;
    private bool mIsDisposed;

    public event EventHandler<StarsSpecialKeyEventArgs>? SpecialKeyPressed;
    public event EventHandler<StarsSpecialKeyEventArgs>? SpecialKeyReleased;
    public event EventHandler<Exception>? ErrorOccurred;

    public bool IsKeyboardPresent => false;

    public StarsKeyboardReader(ILogger<StarsKeyboardReader> logger)
    {
        mLogger = logger;
        mLogger.LogInformation("No VCS STARS keyboard attached");
    }

    public void Dispose()
    {
        if (mIsDisposed)
        {
            return;
        }

        mIsDisposed = true;
    }
}

public class StarsSpecialKeyEventArgs : EventArgs
{
    public StarsSpecialKey Key { get; }

    public StarsSpecialKeyEventArgs(StarsSpecialKey key)
    {
        Key = key;
    }
}
