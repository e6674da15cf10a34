/*
 * Wraps a hardware STARS keyboard reader, turning its special-key press and release events into
 * messages on the application event bus and logging its errors through Serilog. The constructor
 * creates the reader and attaches all three handlers, and Dispose releases the reader at most
 * once.
 */
using System;
using Quamerio.Nas.Crc.Events;
using Metacraft.VcsHardware;
using Serilog.Extensions.Logging;
using System.Threading;
using Microsoft.Extensions.Logging;

namespace Quamerio.Nas.Crc.Ui.Hardware;

public sealed class VcsStarsKeyboardReader : IVcsStarsKeyboardReader, IDisposable
{
  /// <summary>
  /// 0 until Dispose first runs, then 1; an int so Interlocked.Exchange can set it atomically.
  /// </summary>
  private int mIsDisposed;
  private readonly StarsKeyboardReader mReader;
  public bool IsKeyboardPresent => mReader.IsKeyboardPresent;
  public VcsStarsKeyboardReader()
  {
    mReader = new StarsKeyboardReader(new SerilogLoggerFactory(Serilog.Log.Logger).CreateLogger<StarsKeyboardReader>());
    mReader.SpecialKeyPressed += Reader_SpecialKeyPressed;
    mReader.SpecialKeyReleased += Reader_SpecialKeyReleased;
    mReader.ErrorOccurred += Reader_ErrorOccurred;
  }

  private void Reader_SpecialKeyPressed(object sender, StarsSpecialKeyEventArgs e)
  {
    EventBus.Publish(this, new StarsHardwareKeyPressed(e.Key));
  }

  private void Reader_SpecialKeyReleased(object sender, StarsSpecialKeyEventArgs e)
  {
    EventBus.Publish(this, new StarsHardwareKeyReleased(e.Key));
  }

  private void Reader_ErrorOccurred(object sender, Exception ex)
  {
    Serilog.Log.Error(ex, "VCS STARS keyboard error");
  }

  public void Dispose()
  {
    // The exchange returns the old value, so a repeated or concurrent Dispose call sees 1 and
    // leaves without disposing the reader twice.
    if(Interlocked.Exchange(ref mIsDisposed, 1) != 0) return;

    mReader.Dispose();
  }
}
